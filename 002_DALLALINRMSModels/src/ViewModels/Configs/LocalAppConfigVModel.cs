/*
 * Holds the local app's API URL and MQTT host strings.
 */
namespace DALLALIN.RMS.Models.ViewModels.Configs
{
    public class LocalAppConfigVModel
    {
        public string ApiUrl { get; set; }
        public string MqttHost { get; set; }
    }
}
