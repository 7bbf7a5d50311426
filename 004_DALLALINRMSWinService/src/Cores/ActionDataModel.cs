/*
 * Carries an action's name and data string together with shop key, version, format, timestamp and
 * sign fields, and has no behavior.
 */
using System;
using System.Runtime.CompilerServices;

namespace DALLALIN.RMS.WinService.Cores
{
    public class ActionDataModel
    {
        public string shop_key { get; set; }
        public string name { get; set; }
        public string data { get; set; }
        public string version { get; set; }
        public string format { get; set; }
        public DateTime timestamp { get; set; }
        public string sign { get; set; }
    }

}
