/*
 * Pairs one terminal entity with its local POS configuration in one result.
 */
using DALLALIN.RMS.Models.Entitys;

namespace DALLALIN.RMS.Models.ResponseModel.System;

public class BindTerminalResultVModel
{
    public BiTerminalInfo Terminal { get; set; }

    public PosLocalConfigInfo PosLocalConfig { get; set; }

}
