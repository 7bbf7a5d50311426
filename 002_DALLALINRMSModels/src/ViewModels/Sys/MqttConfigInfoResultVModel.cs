/*
 * MQTT connection settings: host, port, and optional user name and password, all with lowercase
 * property names.
 */
namespace DALLALIN.RMS.Models.ViewModels.Sys
{
    public class MqttConfigInfoResultVModel
    {
        public string? host { get; set; }

        public int port { get; set; }

        public string? userName { get; set; }

        public string? password { get; set; }
    }
}
