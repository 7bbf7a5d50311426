/*
 * Tests the failure returns of HF_readerlib. -8 comes back when nothing answers over TCP or
 * serial, -9 when a frame arrives with a damaged CRC, and -3 when the addressed tag or every tag
 * is absent. A nested proxy sits between the library and the test rig and breaks the CRC of each
 * frame the library sends.
 */
using System.Net;
using System.Net.Sockets;
using HF_ReaderLib;
using HF_ReaderLib.Entity;
using static HFReaderLib.Tests.Rig;

namespace HFReaderLib.Tests
{
    /// <summary>
    /// What the library does when the reader is silent, a frame is damaged or the tag is absent.
    /// </summary>
    public class ErrorPathTests
    {
        [Fact]
        public void No_answer_over_TCP_times_out()
        {
            using TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            HF_readerlib r = new HF_readerlib();
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint; the
            // connection is accepted but never answered.
            Assert.Equal(0, r.TcpConnection("127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port.ToString()));
            using TcpClient accepted = silent.AcceptTcpClient();
            // The short timeout of 300 keeps the test quick. A timeout gives -8 and leaves the out
            // value null.
            Assert.Equal(-8, r.GetInformation(out HardwareInfo info, 300));
            Assert.Null(info);
            Assert.Equal(-8, r.Inventory(0, out List<TagInfoEntity> tags, 300));
            Assert.Null(tags);
            r.TcpClose();
        }

        [Fact]
        public void No_answer_over_serial_times_out()
        {
            using PtyPair pty = new PtyPair();
            HF_readerlib r = new HF_readerlib();
            Assert.Equal(0, r.OpenPort(pty.AppEnd, 115200));
            Assert.Equal(-8, r.GetInformation(out HardwareInfo info, 300));
            Assert.Null(info);
            Assert.Equal(-8, r.Inventory(0, out List<TagInfoEntity> tags, 300));
            Assert.Null(tags);
            r.ClosePort();
        }

        [Fact]
        public void Frame_with_a_bad_CRC_is_refused_and_changes_nothing()
        {
            using Rig rig = new Rig("tcp", Tag1);
            using CorruptingProxy proxy = new CorruptingProxy(rig.Host.Port);
            HF_readerlib r = new HF_readerlib();
            // The library talks to the proxy, never to the rig's host directly, so every request
            // it sends arrives corrupted.
            Assert.Equal(0, r.TcpConnection("127.0.0.1", proxy.Port.ToString()));
            // The reader answers CRC error (41), which the library reports as -9.
            Assert.Equal(-9, r.WriteMultBlock(Uid1, 0, 1, new[] { "00", "00", "00", "00" }));
            Assert.Equal(-9, r.Inventory(0, out List<TagInfoEntity> tags));
            // A refused frame still yields an empty list, unlike the timeout case where the list
            // stays null.
            Assert.Empty(tags);
            r.TcpClose();
            // Reading through the rig after the proxy is closed shows block 0 unchanged, proving
            // the refused write did nothing.
            Assert.Equal(new[] { "0031323334" }, rig.Read(Uid1, 0, 1));
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Unknown_uid_or_empty_field_gives_no_tag(string link)
        {
            const string unknown = "E0040150FFFFFFFF";
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            string[] data = null;
            Assert.Equal(-3, r.ReadMultBlock(unknown, 0, 1, ref data));
            Assert.Equal(-3, r.WriteMultBlock(unknown, 0, 1, new[] { "00", "00", "00", "00" }));
            Assert.Equal(-3, r.GetBySystemInfo(unknown, out TagSystemInfo info));
            Assert.Null(info);
            Assert.Equal(-3, r.AlarmEAS(unknown, out EASStatus eas));
            // Once Uid1, the only tag, is told to stay quiet it no longer answers, so the
            // inventory and field-wide EAS check below see an empty field.
            Assert.Equal(0, r.StayQuiet(Uid1));
            Assert.Equal(-3, r.Inventory(0, out List<TagInfoEntity> tags));
            Assert.Empty(tags);
            Assert.Equal(-3, r.AlarmEAS(out eas));
            // With no tag answering, the EAS status is EASStatus.Null rather than a real state.
            Assert.Equal(EASStatus.Null, eas);
        }

        /// <summary>
        /// Passes the library's frames on to the reader with the last CRC byte flipped.
        /// </summary>
        private sealed class CorruptingProxy : IDisposable
        {
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<TcpClient> _open = new();

            public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

            public CorruptingProxy(int readerPort)
            {
                _listener.Start();
                Task.Run(async () =>
                {
                    TcpClient app = await _listener.AcceptTcpClientAsync();
                    TcpClient reader = new TcpClient();
                    await reader.ConnectAsync(IPAddress.Loopback, readerPort);
                    // Dispose runs on the test thread while this task may still be adding clients,
                    // so both sides take the lock.
                    lock (_open)
                        _open.AddRange(new[] { app, reader });
                    // Replies from the reader are copied back unchanged; only frames going to the
                    // reader are altered.
                    _ = reader.GetStream().CopyToAsync(app.GetStream());
                    NetworkStream from = app.GetStream();
                    List<byte> pending = new();
                    byte[] buf = new byte[1024];
                    int n;
                    while ((n = await from.ReadAsync(buf)) > 0)
                    {
                        pending.AddRange(buf.Take(n));
                        // Byte 3 of a frame is its total length, so at least four bytes are needed
                        // to know how much to wait for. For example, a frame starting DD 33 EF 09
                        // is cut off once nine bytes are buffered, and any surplus stays for the
                        // next frame.
                        while (pending.Count >= 4 && pending.Count >= pending[3])
                        {
                            byte[] frame = pending.Take(pending[3]).ToArray();
                            pending.RemoveRange(0, frame.Length);
                            // XOR with FF inverts every bit of the last CRC byte, so the checksum
                            // can never match.
                            frame[^1] ^= 0xFF;
                            await reader.GetStream().WriteAsync(frame);
                        }
                    }
                });
            }

            public void Dispose()
            {
                // Stopping the listener and disposing both clients ends the read loop and the copy
                // task.
                _listener.Stop();
                lock (_open)
                    _open.ForEach(c => c.Dispose());
            }
        }
    }
}
