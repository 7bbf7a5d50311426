/*
 * Tests the reader over each link the rig offers. They cover opening and closing, decoding
 * hardware information, writing settings and reading them back, reopening a serial port, reporting
 * traffic through a listener, CRC filling and the texts for result codes. Each Theory runs once
 * per entry of Rig.Links, and the link string decides whether TCP or serial properties are
 * checked.
 */
using System.IO.Ports;
using HF_ReaderLib;
using HF_ReaderLib.Entity;
using static HFReaderLib.Tests.Rig;

namespace HFReaderLib.Tests
{
    /// <summary>
    /// The reader itself: link, hardware information, settings, traffic reports, result texts.
    /// </summary>
    public class ReaderTests
    {
        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Link_opens_and_closes(string link)
        {
            using Rig rig = new Rig(link, Tag1);
            HF_readerlib r = rig.Reader;
            // A "tcp" link is checked through TcpIsConnection; any other link is checked through
            // the serial port's IsOpen.
            Assert.True(link == "tcp" ? r.TcpIsConnection : r.Com.IsOpen);
            Assert.Equal(0, link == "tcp" ? r.TcpClose() : r.ClosePort());
            Assert.False(link == "tcp" ? r.TcpIsConnection : r.Com.IsOpen);
            // With no link open every job gives -1.
            Assert.Equal(-1, r.Inventory(0, out List<TagInfoEntity> tags, 300));
            Assert.Null(tags);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void GetInformation_decodes_the_reader_identity(string link)
        {
            using Rig rig = new Rig(link);
            Assert.Equal(0, rig.Reader.GetInformation(out HardwareInfo info));
            Assert.Equal("2024年06月", info.ManufactureDate);
            Assert.Equal(4, info.ChannelNo);
            Assert.Equal("1.5W", info.Power);
            Assert.Equal("2.1", info.HardwareVersion);
            Assert.Equal("1.3", info.FirmwareVersion);
            Assert.Equal("0001", info.SerialNumber);
            Assert.Equal("L", info.Other);
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Set_Info_is_read_back_by_Get_Info(string link)
        {
            using Rig rig = new Rig(link);
            HF_readerlib r = rig.Reader;
            // These four settings are read back together by the Get_Info call below.
            Assert.Equal(0, r.Set_Info(0x70, 0x85));
            Assert.Equal(0, r.Set_Info(0x42, 0x38));
            Assert.Equal(0, r.Set_Info(0x52, 0x00));
            Assert.Equal(0, r.Set_Info(0x31, 0x0A));
            // A setting the reader does not have is refused as unsupported.
            Assert.Equal(-2, r.Set_Info(0x77, 0x01));

            List<bool> antennas = null;
            bool afiScreening = false;
            string afi = null, power = null;
            int baud = 0;
            // Every output is passed by ref and starts empty, so the asserts show Get_Info fills
            // each one.
            Assert.Equal(0, r.Get_Info(ref antennas, ref afiScreening, ref afi, ref baud, ref power));
            Assert.Equal(new[] { true, false, true, true }, antennas);
            Assert.Equal("0A", afi);
            Assert.Equal(38400, baud);
            Assert.Equal("8.5", power);
            Assert.False(afiScreening);

            // A second call reports the same four antennas, and the AFI screening switch anew.
            Assert.Equal(0, r.Set_Info(0x30, 0x01));
            Assert.Equal(0, r.Get_Info(ref antennas, ref afiScreening, ref afi, ref baud, ref power));
            Assert.Equal(new[] { true, false, true, true }, antennas);
            Assert.True(afiScreening);
        }

        [Fact]
        public void OpenPort_again_closes_the_port_it_replaces()
        {
            using PtyPair pty = new PtyPair();
            HF_readerlib r = new HF_readerlib();
            Assert.Equal(0, r.OpenPort(pty.AppEnd, 115200));
            // The first SerialPort object is kept so the test can check that the second OpenPort
            // closed it.
            SerialPort first = r.Com;
            Assert.Equal(0, r.OpenPort(pty.AppEnd, 115200));
            Assert.False(first.IsOpen);
            Assert.True(r.Com.IsOpen);
            r.ClosePort();
        }

        [Theory, MemberData(nameof(Links), MemberType = typeof(Rig))]
        public void Listener_reports_each_frame_sent_and_received(string link)
        {
            Recorder recorder = new Recorder();
            using Rig rig = new Rig(link, recorder, Tag1, Tag2);
            // Two tags are in the field, and only the traffic is checked, so the tag list is
            // discarded.
            Assert.Equal(0, rig.Reader.Inventory(0, out _));

            string sent = Assert.Single(recorder.Sent);
            // The request's byte 3 is 09, the frame length, the same field the corrupting proxy
            // uses to split frames.
            Assert.StartsWith("DD 33 EF 09 00 01 00 ", sent);
            // One request brings three reply frames for two tags. Only the first and last are
            // checked.
            Assert.Equal(3, recorder.Received.Count);
            Assert.StartsWith(rig.ReplyPreamble + " 13 01 01 ", recorder.Received[0]);
            // The last reply carries 59, the code ResultAnalysed(0) names as success.
            Assert.StartsWith(rig.ReplyPreamble + " 0C 00 01 59 ", recorder.Received[2]);
        }

        [Fact]
        public void ReturnCRCData_fills_the_CRC_and_ResultAnalysed_names_the_codes()
        {
            // CRC-16 (poly 8408, init FFFF) of "123456789" is 6F91, low byte first.
            byte[] frame = HF_readerlib.ReturnCRCData("31 32 33 34 35 36 37 38 39 00 00", out string hex);
            // The two trailing zero bytes of the input are placeholders that get replaced by the
            // CRC. The hex text keeps a space after every byte, including the last.
            Assert.Equal(new byte[] { 0x91, 0x6F }, frame[^2..]);
            Assert.Equal("31 32 33 34 35 36 37 38 39 91 6F ", hex);

            HF_readerlib r = new HF_readerlib();
            Assert.Equal("[0x59] 操作成功！", r.ResultAnalysed(0));
            Assert.Equal("[0x94] 场内无标签！", r.ResultAnalysed(-3));
            Assert.Equal("[0x97] 标签已被锁！", r.ResultAnalysed(-4));
            Assert.Equal("[0x99] 密码验证错误！", r.ResultAnalysed(-6));
            // -8, the timeout code, has no status byte and gets only the general failure text.
            Assert.Equal("操作失败！", r.ResultAnalysed(-8));
        }

        /// <summary>
        /// The string overloads record spaced hex text, which is the form the StartsWith asserts
        /// expect. The byte[] overloads record unspaced text from Convert.ToHexString.
        /// </summary>
        private sealed class Recorder : HF_ReaderLib_Listener
        {
            public readonly List<string> Sent = new();
            public readonly List<string> Received = new();

            public void OnSendProtocol(string sendProtocol) => Sent.Add(sendProtocol);
            public void OnSendProtocol(byte[] sendProtocol) => Sent.Add(Convert.ToHexString(sendProtocol));
            public void OnReceiveProtocol(string receiveProtocol) => Received.Add(receiveProtocol);
            public void OnReceiveProtocol(byte[] receiveProtocol) => Received.Add(Convert.ToHexString(receiveProtocol));
        }
    }
}
