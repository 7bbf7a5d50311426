/*
 * Describes a card reader by name, type string and ReadCardType enum value.
 */
using DALLALIN.RMS.Models.Enums;

namespace DALLALIN.RMS.Models.ViewModels.Configs
{
    public class ReadCardMachine
    {
        public string ReaderName { get; set; }
        public string ReaderType { get; set; }
        public ReadCardType ReadCardType { get; set; }
    }
}
