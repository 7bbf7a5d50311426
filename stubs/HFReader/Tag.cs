// Stand-in HF reader: the state of one ISO 15693 tag in the stand-in reader's field.
namespace HFReaderStub
{
    /// <summary>
    /// Tag states as ISO 15693 names them: a quiet tag ignores inventories and non-addressed
    /// commands; a selected tag takes the non-addressed commands.
    /// </summary>
    public enum TagMode
    {
        Ready,
        Quiet,
        Selected,
    }

    /// <summary>
    /// One tag: UID, DSFID, AFI, blocks with their lock bits, EAS, passwords and their locks.
    /// </summary>
    public sealed class Tag
    {
        /// <summary>
        /// Password identifiers the tag knows (read, write, privacy, destroy, EAS/AFI).
        /// </summary>
        public static readonly byte[] PasswordIds = { 0x01, 0x02, 0x04, 0x08, 0x10 };

        public byte[] Uid = new byte[8];
        public byte Dsfid;
        public bool DsfidLocked;
        public byte Afi;
        public bool AfiLocked;
        public byte[][] Blocks;
        public int BlockSize = 4;
        public bool[] BlockLocked;
        public bool Eas;
        public bool EasLocked;
        public bool EasProtected;
        public bool AfiProtected;
        public byte Antenna = 1;
        public byte Type = 0x01;
        public byte IcRef = 0x01;
        public TagMode Mode = TagMode.Ready;
        public readonly Dictionary<byte, byte[]> Passwords = new();
        public readonly HashSet<byte> PasswordLocked = new();

        public string UidHex => Convert.ToHexString(Uid);

        /// <summary>
        /// Reads a tag from "UID[:key=value...]", e.g. "E004015012345678:afi=07:blocks=28:b0=31323334".
        /// </summary>
        public static Tag Parse(string spec)
        {
            string[] parts = spec.Trim().Split(':', StringSplitOptions.RemoveEmptyEntries);
            byte[] uid = Convert.FromHexString(parts[0]);
            if (uid.Length != 8)
                throw new FormatException("UID must be 8 bytes (16 hex digits): " + parts[0]);
            Tag tag = new Tag { Uid = uid };
            int blocks = 28;
            Dictionary<int, byte[]> data = new();
            foreach (string part in parts.Skip(1))
            {
                string[] kv = part.Split('=', 2);
                string key = kv[0].Trim().ToLowerInvariant();
                string value = kv.Length > 1 ? kv[1].Trim() : "";
                switch (key)
                {
                    case "afi": tag.Afi = Convert.ToByte(value, 16); break;
                    case "dsfid": tag.Dsfid = Convert.ToByte(value, 16); break;
                    case "blocks": blocks = int.Parse(value); break;
                    case "bsize": tag.BlockSize = int.Parse(value); break;
                    case "ant": tag.Antenna = byte.Parse(value); break;
                    case "ic": tag.IcRef = Convert.ToByte(value, 16); break;
                    case "type": tag.Type = Convert.ToByte(value, 16); break;
                    case "eas": tag.Eas = value == "1"; break;
                    case "pwd": tag.Passwords[0x10] = FourBytes(value); break;
                    default:
                        if (key.Length > 1 && key[0] == 'b' && int.TryParse(key.Substring(1), out int n))
                        {
                            data[n] = Convert.FromHexString(value);
                            break;
                        }
                        throw new FormatException("unknown tag key: " + key);
                }
            }
            tag.Blocks = new byte[blocks][];
            tag.BlockLocked = new bool[blocks];
            for (int i = 0; i < blocks; i++)
                tag.Blocks[i] = data.TryGetValue(i, out byte[] b) ? b : new byte[tag.BlockSize];
            if (tag.Blocks.Any(b => b.Length != tag.BlockSize))
                throw new FormatException($"blocks must be {tag.BlockSize} bytes ({2 * tag.BlockSize} hex digits)");
            foreach (byte id in PasswordIds)
                if (!tag.Passwords.ContainsKey(id))
                    tag.Passwords[id] = new byte[4];
            return tag;
        }

        /// <summary>
        /// Reads the tags of a data file: one spec a line, '#' starts a comment.
        /// </summary>
        public static List<Tag> ReadFile(string path)
        {
            return File.ReadAllLines(path)
                .Select(l => l.Split('#')[0].Trim())
                .Where(l => l.Length > 0)
                .Select(Parse)
                .ToList();
        }

        private static byte[] FourBytes(string hex)
        {
            byte[] b = Convert.FromHexString(hex);
            if (b.Length != 4)
                throw new FormatException("expected 4 bytes (8 hex digits): " + hex);
            return b;
        }
    }
}
