/*
 * Builds the fixtures for the reader tests. Rig starts a ReaderHost around a ReaderDevice that
 * holds the given tags, opens an HF_readerlib link to it over TCP or a pty pair, and tears both
 * down in Dispose. PtyPair runs socat to create two linked pseudo-terminals, whose paths appear as
 * symlinks in a fresh temp directory.
 */
using System.ComponentModel;
using System.Diagnostics;
using HF_ReaderLib;
using HFReaderStub;

namespace HFReaderLib.Tests
{
    /// <summary>
    /// A library reader connected to a fresh stand-in reader, over TCP on 127.0.0.1 or over a
    /// socat pty pair.
    /// </summary>
    internal sealed class Rig : IDisposable
    {
        public const string Uid1 = "E004015012345678";
        public const string Uid2 = "E0040150ABCDEF01";
        /// <summary>
        /// A tag spec is the UID followed by colon-separated key=value fields, which Tag.Parse
        /// reads. Tag1 has 28 blocks, antenna 1, AFI 07 and block 0 preset; Tag2 sits on antenna 2
        /// and has no block data given.
        /// </summary>
        public const string Tag1 = Uid1 + ":afi=07:dsfid=00:blocks=28:ant=1:b0=31323334";
        public const string Tag2 = Uid2 + ":afi=00:dsfid=00:blocks=28:ant=2";

        /// <summary>
        /// Each theory that uses Links runs once per link type.
        /// </summary>
        public static readonly TheoryData<string> Links = new() { "tcp", "serial" };

        public readonly string Link;
        public readonly HF_readerlib Reader = new HF_readerlib();
        public readonly ReaderHost Host;
        private readonly PtyPair _pty;

        public Rig(string link, params string[] tags) : this(link, null, tags)
        {
        }

        public Rig(string link, HF_ReaderLib_Listener listener, params string[] tags)
        {
            Link = link;
            Host = new ReaderHost(new ReaderDevice(tags.Select(Tag.Parse)));
            // The tags-only constructor passes null here.
            Reader.listeners = listener;
            if (link == "tcp")
            {
                // Port 0 picks a free port, which Host.Port reports for the connect.
                Host.StartTcp(0);
                Assert.Equal(0, Reader.TcpConnection("127.0.0.1", Host.Port.ToString()));
            }
            else
            {
                _pty = new PtyPair();
                Host.StartSerial(_pty.DeviceEnd);
                // Asserting the open here fails the test at setup if the link cannot be made.
                Assert.Equal(0, Reader.OpenPort(_pty.AppEnd, 115200));
            }
        }

        /// <summary>
        /// The preamble the reader's replies carry on this link.
        /// </summary>
        public string ReplyPreamble => Link == "tcp" ? "DD 11 EF" : "DD 33 EF";

        public string[] Read(string uid, int index, int count)
        {
            string[] data = null;
            // Read asserts success, so tests use it only where the read must work.
            Assert.Equal(0, Reader.ReadMultBlock(uid, index, count, ref data));
            return data;
        }

        public void Dispose()
        {
            if (Link == "tcp")
                Reader.TcpClose();
            else
                Reader.ClosePort();
            // The library link is closed before the host stops, and the pty pair is removed last;
            // _pty is null on a TCP link.
            Host.Dispose();
            _pty?.Dispose();
        }
    }

    /// <summary>
    /// Two linked pseudo-terminals from socat: the library opens AppEnd, the stand-in DeviceEnd.
    /// </summary>
    internal sealed class PtyPair : IDisposable
    {
        private readonly string _dir = Directory.CreateTempSubdirectory("hfpty").FullName;
        private readonly Process _socat;

        public string AppEnd => Path.Combine(_dir, "app");
        public string DeviceEnd => Path.Combine(_dir, "dev");

        public PtyPair()
        {
            ProcessStartInfo start = new ProcessStartInfo("socat")
            {
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            // raw and echo=0 keep the pseudo-terminals from altering or echoing the binary frames,
            // and link= names the symlink that each side opens.
            start.ArgumentList.Add($"pty,raw,echo=0,link={AppEnd}");
            start.ArgumentList.Add($"pty,raw,echo=0,link={DeviceEnd}");
            try
            {
                _socat = Process.Start(start);
            }
            catch (Win32Exception ex)
            {
                // Process.Start throws Win32Exception when the executable cannot be found.
                throw new InvalidOperationException("serial tests need socat (apt-get install -y socat)", ex);
            }
            Stopwatch waited = Stopwatch.StartNew();
            // socat creates the symlinks only after it starts, so the constructor polls every 10
            // ms for up to 5 s. If socat exits or the time runs out, it throws with socat's
            // stderr.
            while (!(File.Exists(AppEnd) && File.Exists(DeviceEnd)))
            {
                if (waited.ElapsedMilliseconds > 5000 || _socat.HasExited)
                {
                    if (!_socat.HasExited)
                        _socat.Kill();
                    throw new InvalidOperationException("socat made no pty pair: " + _socat.StandardError.ReadToEnd());
                }
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            // socat is killed if it is still running and is waited for; only then is the directory
            // holding the links deleted.
            if (!_socat.HasExited)
                _socat.Kill();
            _socat.WaitForExit();
            _socat.Dispose();
            Directory.Delete(_dir, true);
        }
    }
}
