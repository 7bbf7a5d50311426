/*
 * Names network quality from worst to best: Error is 0, Poor is 1 and Good is 2.
 */
namespace DALLALIN.RMS.Models.Enums.System;

public enum NetStatus
{
    Error,
    Poor,
    Good
}
