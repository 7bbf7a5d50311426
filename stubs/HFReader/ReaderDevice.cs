// Stand-in HF reader: the reader's logic, one request frame in, its reply frames out, on kept tag state.
using HF_ReaderLib;

namespace HFReaderStub
{
    /// <summary>
    /// Answers the frames the library builds (DD 33 EF, length, antenna, command, flag, [UID],
    /// arguments, CRC) with frames in the form the library parses. The reply preamble is given by
    /// the link: the serial client reads DD 33 EF, the network client DD 11 EF.
    /// Status bytes: 59 done, 41 CRC error, 90 not supported, 94 no tag, 95 failed, 96 several tags,
    /// 97 locked, 99 wrong password.
    /// </summary>
    public sealed class ReaderDevice
    {
        public const byte Ok = 0x59, CrcError = 0x41, NotSupported = 0x90, NoTag = 0x94, Failed = 0x95,
            ManyTags = 0x96, Locked = 0x97, BadPassword = 0x99;

        public static readonly byte[] SerialPreamble = { 0xDD, 0x33, 0xEF };
        public static readonly byte[] TcpPreamble = { 0xDD, 0x11, 0xEF };

        private readonly object _gate = new();

        public List<Tag> Tags { get; }

        /// <summary>
        /// Reader identity as GetInformation reports it: year (2 bytes), month, power, hardware and
        /// firmware version (nibbles), serial number (2 bytes), other.
        /// </summary>
        public byte[] MadeIn = { 0x20, 0x24, 0x06 };
        public byte Power = 0x15;
        public byte HardwareVersion = 0x21;
        public byte FirmwareVersion = 0x13;
        public byte[] SerialNumber = { 0x00, 0x01 };
        public byte Other = 0x00;

        /// <summary>
        /// Reader settings by type: 00 LED, 01 buzzer, 51.. antenna enables (FF on), 30 AFI
        /// screening, 31 AFI value, 42 baud rate code, 70 RF power.
        /// </summary>
        public readonly SortedDictionary<byte, byte> Settings = new()
        {
            [0x00] = 0x01, [0x01] = 0x01,
            [0x51] = 0xFF, [0x52] = 0xFF, [0x53] = 0xFF, [0x54] = 0xFF,
            [0x30] = 0x00, [0x31] = 0x07, [0x42] = 0xFF, [0x70] = 0x99,
        };

        private static readonly byte[] BaudCodes = { 0xFF, 0x38, 0x96, 0x6E, 0x67 };

        public ReaderDevice(IEnumerable<Tag> tags)
        {
            Tags = tags.ToList();
        }

        /// <summary>
        /// Checks the frame's CRC with the library's routine and answers it.
        /// </summary>
        public List<byte[]> Handle(byte[] frame, byte[] preamble)
        {
            lock (_gate)
            {
                byte ant = frame[4], cmd = frame[5];
                if (!CrcMatches(frame))
                    return new List<byte[]> { Status(preamble, ant, cmd, CrcError) };
                try
                {
                    return Dispatch(frame, preamble, ant, cmd);
                }
                catch (IndexOutOfRangeException)
                {
                    // A frame too short for its command's fields.
                    return new List<byte[]> { Status(preamble, ant, cmd, Failed) };
                }
            }
        }

        private List<byte[]> Dispatch(byte[] frame, byte[] preamble, byte ant, byte cmd)
        {
            List<byte[]> replies = new();
            switch (cmd)
            {
                case 0x00:
                    replies.Add(Build(preamble, new byte[] { ant, cmd, Ok, 0x00, 0x00 }
                        .Concat(MadeIn).Append((byte)Settings.Keys.Count(k => k >= 0x51 && k <= 0x5C))
                        .Append(Power).Append(HardwareVersion).Append(FirmwareVersion)
                        .Concat(SerialNumber).Append(Other).ToArray()));
                    return replies;
                case 0x01:
                    return InventoryReplies(preamble, ant, cmd, t => true, t => new byte[0]);
                case 0x51:
                    byte afi = frame[6];
                    return InventoryReplies(preamble, ant, cmd, t => afi == 0 || t.Afi == afi, t => new byte[0]);
                case 0x50:
                    int bi = frame[7], bl = frame[8];
                    return InventoryReplies(preamble, ant, cmd, t => bi + bl <= t.Blocks.Length,
                        t => t.Blocks.Skip(bi).Take(bl).SelectMany(b => b).ToArray());
                case 0xF9:
                    foreach (KeyValuePair<byte, byte> s in Settings)
                        replies.Add(Build(preamble, new byte[] { ant, cmd, Ok, s.Key, s.Value }));
                    replies.Add(Status(preamble, ant, cmd, Ok));
                    return replies;
                case 0xFA:
                    replies.Add(Status(preamble, ant, cmd, SetSetting(frame[7], frame[8])));
                    return replies;
            }

            // Tag commands: byte 6 is 01 when the 8-byte UID follows, 00 when not addressed.
            bool addressed = frame[6] == 0x01;
            int p = addressed ? 15 : 7;
            byte[] args = frame.Skip(p).Take(frame.Length - 2 - p).ToArray();
            byte miss = NoTag;
            Tag tag = addressed ? Addressed(frame.Skip(7).Take(8).ToArray(), ant) : NotAddressed(ant, out miss);
            if (tag == null)
            {
                replies.Add(Status(preamble, ant, cmd, miss));
                return replies;
            }
            switch (cmd)
            {
                case 0x23:
                    {
                        byte status = BlockRange(tag, args, out int start, out int count);
                        if (status != Ok)
                        {
                            replies.Add(Status(preamble, ant, cmd, status));
                            return replies;
                        }
                        // Count, the block size, then each block's lock byte and data.
                        List<byte> body = new() { ant, cmd, (byte)count, (byte)tag.BlockSize };
                        for (int i = start; i < start + count; i++)
                        {
                            body.Add(tag.BlockLocked[i] ? (byte)0x01 : (byte)0x00);
                            body.AddRange(tag.Blocks[i]);
                        }
                        replies.Add(Build(preamble, body.ToArray()));
                        return replies;
                    }
                case 0x2C:
                    {
                        byte status = BlockRange(tag, args, out int start, out int count);
                        if (status != Ok)
                        {
                            replies.Add(Status(preamble, ant, cmd, status));
                            return replies;
                        }
                        List<byte> body = new() { ant, cmd, (byte)count };
                        for (int i = start; i < start + count; i++)
                            body.Add(tag.BlockLocked[i] ? (byte)0x01 : (byte)0x00);
                        replies.Add(Build(preamble, body.ToArray()));
                        return replies;
                    }
                case 0x2B:
                    replies.Add(Build(preamble, new byte[] { ant, cmd, tag.Dsfid }.Concat(tag.Uid)
                        .Concat(new byte[] { tag.Afi, (byte)(tag.Blocks.Length - 1), (byte)(tag.BlockSize - 1), tag.IcRef }).ToArray()));
                    return replies;
            }
            replies.Add(Status(preamble, ant, cmd, TagCommand(tag, cmd, addressed, args)));
            return replies;
        }

        /// <summary>
        /// Commands answered by a status frame alone; returns the status.
        /// </summary>
        private byte TagCommand(Tag tag, byte cmd, bool addressed, byte[] args)
        {
            switch (cmd)
            {
                case 0x02:
                    if (!addressed)
                        return Failed;
                    tag.Mode = TagMode.Quiet;
                    return Ok;
                case 0x25:
                    if (!addressed)
                        return Failed;
                    foreach (Tag other in Tags.Where(t => t.Mode == TagMode.Selected))
                        other.Mode = TagMode.Ready;
                    tag.Mode = TagMode.Selected;
                    return Ok;
                case 0x26:
                    tag.Mode = TagMode.Ready;
                    return Ok;
                case 0x22:
                    {
                        byte status = BlockRange(tag, args, out int start, out int count);
                        if (status != Ok)
                            return status;
                        if (tag.BlockLocked.Skip(start).Take(count).Any(l => l))
                            return Locked;
                        for (int i = start; i < start + count; i++)
                            tag.BlockLocked[i] = true;
                        return Ok;
                    }
                case 0x24:
                    {
                        byte status = BlockRange(tag, args, out int start, out int count);
                        if (status != Ok)
                            return status;
                        // The tag's block size, then exactly count blocks of data.
                        if (args[2] != tag.BlockSize || args.Length - 3 != count * tag.BlockSize)
                            return Failed;
                        if (tag.BlockLocked.Skip(start).Take(count).Any(l => l))
                            return Locked;
                        for (int i = 0; i < count; i++)
                            tag.Blocks[start + i] = args.Skip(3 + tag.BlockSize * i).Take(tag.BlockSize).ToArray();
                        return Ok;
                    }
                case 0x27:
                    {
                        // AFI value last; with a password: 10, password (4), AFI.
                        byte status = Authorise(tag, args, 1, tag.AfiProtected);
                        if (status != Ok)
                            return status;
                        if (tag.AfiLocked)
                            return Locked;
                        tag.Afi = args[args.Length - 1];
                        return Ok;
                    }
                case 0x28:
                    {
                        byte status = Authorise(tag, args, 0, tag.AfiProtected);
                        if (status != Ok)
                            return status;
                        if (tag.AfiLocked)
                            return Locked;
                        tag.AfiLocked = true;
                        return Ok;
                    }
                case 0x29:
                    if (args.Length != 1)
                        return Failed;
                    if (tag.DsfidLocked)
                        return Locked;
                    tag.Dsfid = args[0];
                    return Ok;
                case 0x2A:
                    if (tag.DsfidLocked)
                        return Locked;
                    tag.DsfidLocked = true;
                    return Ok;
                case 0xA2:
                case 0xA3:
                case 0xA4:
                    {
                        byte status = Authorise(tag, args, 0, tag.EasProtected);
                        if (status != Ok)
                            return status;
                        if (tag.EasLocked)
                            return Locked;
                        if (cmd == 0xA4)
                            tag.EasLocked = true;
                        else
                            tag.Eas = cmd == 0xA2;
                        return Ok;
                    }
                case 0xA5:
                    // The alarm answer carries the EAS state: 59 set, 95 cleared, 97 locked.
                    return tag.EasLocked ? Locked : tag.Eas ? Ok : Failed;
                case 0xA6:
                    {
                        // 10, password (4), mode: bit 4 of the mode picks AFI, otherwise EAS.
                        if (args.Length != 6)
                            return Failed;
                        byte status = Authorise(tag, args.Take(5).ToArray(), 0, true);
                        if (status != Ok)
                            return status;
                        if ((args[5] & 0x10) != 0)
                            tag.AfiProtected = true;
                        else
                            tag.EasProtected = true;
                        return Ok;
                    }
                case 0xB4:
                    {
                        // Password id, old password (4), new password (4).
                        if (args.Length != 9 || !tag.Passwords.ContainsKey(args[0]))
                            return Failed;
                        if (tag.PasswordLocked.Contains(args[0]))
                            return Locked;
                        if (!tag.Passwords[args[0]].SequenceEqual(args.Skip(1).Take(4)))
                            return BadPassword;
                        tag.Passwords[args[0]] = args.Skip(5).Take(4).ToArray();
                        return Ok;
                    }
                case 0xB5:
                    {
                        // Password id, password (4).
                        if (args.Length != 5 || !tag.Passwords.ContainsKey(args[0]))
                            return Failed;
                        if (!tag.Passwords[args[0]].SequenceEqual(args.Skip(1)))
                            return BadPassword;
                        if (tag.PasswordLocked.Contains(args[0]))
                            return Locked;
                        tag.PasswordLocked.Add(args[0]);
                        return Ok;
                    }
                default:
                    return NotSupported;
            }
        }

        /// <summary>
        /// A command for EAS or AFI either comes bare (plain argument count) or with 10 and the
        /// EAS/AFI password in front; a protected field takes only the second form.
        /// </summary>
        private static byte Authorise(Tag tag, byte[] args, int plainCount, bool isProtected)
        {
            if (args.Length == plainCount)
                return isProtected ? BadPassword : Ok;
            if (args.Length != plainCount + 5 || args[0] != 0x10)
                return Failed;
            return tag.Passwords[0x10].SequenceEqual(args.Skip(1).Take(4)) ? Ok : BadPassword;
        }

        private static byte BlockRange(Tag tag, byte[] args, out int start, out int count)
        {
            start = args[0];
            count = args[1];
            return count > 0 && start + count <= tag.Blocks.Length ? Ok : Failed;
        }

        private byte SetSetting(byte type, byte value)
        {
            if (!Settings.ContainsKey(type))
                return NotSupported;
            if (type >= 0x51 && type <= 0x5C)
                value = value == 0x00 ? (byte)0x00 : (byte)0xFF;
            else if (type == 0x42 && !BaudCodes.Contains(value))
                return Failed;
            else if ((type == 0x00 || type == 0x01 || type == 0x30) && value > 1)
                return Failed;
            Settings[type] = value;
            return Ok;
        }

        private static bool Sees(Tag tag, byte ant) => ant == 0x00 || ant == 0xFF || tag.Antenna == ant;

        private Tag Addressed(byte[] uid, byte ant)
        {
            return Tags.FirstOrDefault(t => Sees(t, ant) && t.Uid.SequenceEqual(uid));
        }

        /// <summary>
        /// A non-addressed command goes to the selected tag, or else to the one ready tag in the
        /// field; none gives 94, several give 96.
        /// </summary>
        private Tag NotAddressed(byte ant, out byte miss)
        {
            miss = NoTag;
            List<Tag> seen = Tags.Where(t => Sees(t, ant)).ToList();
            Tag selected = seen.FirstOrDefault(t => t.Mode == TagMode.Selected);
            if (selected != null)
                return selected;
            List<Tag> ready = seen.Where(t => t.Mode == TagMode.Ready).ToList();
            if (ready.Count == 1)
                return ready[0];
            if (ready.Count > 1)
                miss = ManyTags;
            return null;
        }

        /// <summary>
        /// One 19-byte record per answering tag (antenna, command, 59, type, DSFID, UID, then any
        /// block data), closed by a 12-byte status frame: 59 with the tag count, or 94.
        /// </summary>
        private List<byte[]> InventoryReplies(byte[] preamble, byte ant, byte cmd, Func<Tag, bool> answers, Func<Tag, byte[]> extra)
        {
            List<byte[]> replies = new();
            foreach (Tag tag in Tags.Where(t => t.Mode != TagMode.Quiet && Sees(t, ant) && answers(t)))
            {
                replies.Add(Build(preamble, new byte[] { tag.Antenna, cmd, Ok, tag.Type, tag.Dsfid }
                    .Concat(tag.Uid).Concat(extra(tag)).ToArray()));
            }
            byte[] end = Status(preamble, ant, cmd, replies.Count > 0 ? Ok : NoTag);
            end[7] = (byte)replies.Count;
            replies.Add(WithCrc(end));
            return replies;
        }

        /// <summary>
        /// A 12-byte status frame: antenna, command, status and three spare bytes.
        /// </summary>
        public static byte[] Status(byte[] preamble, byte ant, byte cmd, byte status)
        {
            return Build(preamble, new byte[] { ant, cmd, status, 0x00, 0x00, 0x00 });
        }

        /// <summary>
        /// Preamble, total length, body, CRC.
        /// </summary>
        public static byte[] Build(byte[] preamble, byte[] body)
        {
            byte[] frame = preamble.Append((byte)(preamble.Length + 1 + body.Length + 2))
                .Concat(body).Concat(new byte[2]).ToArray();
            return WithCrc(frame);
        }

        private static byte[] WithCrc(byte[] frame)
        {
            return HF_readerlib.ReturnCRCData(Convert.ToHexString(frame), out _);
        }

        public static bool CrcMatches(byte[] frame)
        {
            byte[] expected = WithCrc(frame);
            return expected[^2] == frame[^2] && expected[^1] == frame[^1];
        }
    }
}
