/*
 * Exercises the static message bus MsgEvent and the shared Newtonsoft settings. The bus keeps
 * listeners by event name across tests, so each test uses its own event names.
 */
using DALLALIN.RMS.Common.EventsManager;
using DALLALIN.RMS.Common.Json;
using Newtonsoft.Json;

namespace Common.Tests
{
    public class EventAndJsonTests
    {
        [Fact]
        public async Task Send_reaches_listeners_until_removed_and_a_failing_one_does_not_stop_others()
        {
            var got = new List<object>();
            Func<object, MsgEventArgs, Task> ok = (s, e) => { got.Add(e.Data); return Task.CompletedTask; };
            Action<object, MsgEventArgs> bad = (s, e) => throw new InvalidOperationException();
            MsgEvent.Receive("T_EVT", bad);
            MsgEvent.Receive("T_EVT", ok);
            MsgEvent.Receive("T_EVT", ok);
            await MsgEvent.Send("T_EVT", 1);
            MsgEvent.RemoveListener("T_EVT", ok);
            await MsgEvent.Send("T_EVT", 2);
            // The throwing listener runs first, yet ok still runs, and ok fires once although it
            // was registered twice, so got holds a single 1. After RemoveListener, the second Send
            // adds nothing.
            Assert.Equal(new object[] { 1 }, got);
        }

        [Fact]
        public async Task Listener_registered_with_an_id_is_removed_only_for_that_id()
        {
            var got = new List<string>();
            Func<object, MsgEventArgs, Task> Handler(string who) => (s, e) => { got.Add(who); return Task.CompletedTask; };
            var a = Handler("a");
            MsgEvent.Receive("T_EVT_ID", a, "comp1");
            MsgEvent.Receive("T_EVT_ID", a, "comp2", false);
            MsgEvent.Receive("T_EVT_ID", Handler("b"), "comp1");
            await MsgEvent.Send("T_EVT_ID");
            MsgEvent.RemoveListener("T_EVT_ID", a, "comp2");
            await MsgEvent.Send("T_EVT_ID");
            // a is registered under two ids but fires once on the first Send, and after its comp2
            // removal it stops firing, while b under comp1 keeps firing: a, b, then b.
            Assert.Equal(new[] { "a", "b", "b" }, got);
        }

        private class Sample { public DateTime At { get; set; } public Sample Self { get; set; } }

        [Fact]
        public void Default_setting_formats_dates_and_ignores_loops()
        {
            var settings = new JsonSerializerSettings();
            DefaultJsonSetting.SetDefaultSetting(settings);
            var s = new Sample { At = new DateTime(2024, 1, 2, 3, 4, 5) };
            // Under its default loop handling Newtonsoft throws on a self-reference, so the
            // default setting must skip Self instead; it also writes the date as yyyy-MM-dd
            // HH:mm:ss.
            s.Self = s;
            var json = JsonConvert.SerializeObject(s, settings);
            Assert.Equal("{\"At\":\"2024-01-02 03:04:05\"}", json);
        }
    }
}
