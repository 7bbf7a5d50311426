/*
 * Keeps a process-wide record of session ids that have been marked. The constructor rejects a
 * blank id, SaveSession marks the id, and CheckExists reports whether it was marked. All instances
 * share the static dictionary and lock, and no code shown removes entries.
 */
using DALLALIN.RMS.Common.Exceptions;
using System.Collections.Generic;

namespace DALLALIN.RMS.WinService.Cores.ApiBiz
{
    public class WebApiOrderDishSession
    {
        private string _sessionId = string.Empty;

        public WebApiOrderDishSession(string sessionId)
        {
            _sessionId = sessionId;
            if (string.IsNullOrWhiteSpace(_sessionId))
            {
                throw new MessageException("请输入会话ID！");
            }
        }

        public bool CheckExists()
        {
            lock (locker)
            {
                return _dic.ContainsKey(_sessionId);
            }
        }

        public void SaveSession()
        {
            lock (locker)
            {
                _dic[_sessionId] = true;
            }
        }

        static Dictionary<string, bool> _dic = new Dictionary<string, bool>();

        static object locker = new object();
    }
}
