// Stand-in HF reader: command line that loads the tags and serves them over TCP or a serial line.
namespace HFReaderStub
{
    public static class Program
    {
        private const string Usage =
            "usage: HFReaderStub (--tcp PORT | --serial DEVICE [--baud N]) [--tags FILE] [--tag UID[:key=value...]]...";

        public static int Main(string[] args)
        {
            int tcpPort = -1;
            string serialPort = null;
            int baud = 115200;
            List<Tag> tags = new();
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "--tcp": tcpPort = int.Parse(args[++i]); break;
                        case "--serial": serialPort = args[++i]; break;
                        case "--baud": baud = int.Parse(args[++i]); break;
                        case "--tags": tags.AddRange(Tag.ReadFile(args[++i])); break;
                        case "--tag": tags.Add(Tag.Parse(args[++i])); break;
                        default: throw new ArgumentException("unknown argument: " + args[i]);
                    }
                }
                if ((tcpPort < 0) == (serialPort == null))
                    throw new ArgumentException("give one of --tcp or --serial");
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }

            using ReaderHost host = new ReaderHost(new ReaderDevice(tags));
            if (serialPort != null)
            {
                host.StartSerial(serialPort, baud);
                Console.WriteLine($"HFReaderStub: {tags.Count} tag(s) on serial {serialPort}");
            }
            else
            {
                host.StartTcp(tcpPort);
                Console.WriteLine($"HFReaderStub: {tags.Count} tag(s) on TCP 127.0.0.1:{host.Port}");
            }
            foreach (Tag tag in tags)
                Console.WriteLine($"  tag {tag.UidHex} AFI {tag.Afi:X2} DSFID {tag.Dsfid:X2} {tag.Blocks.Length} blocks antenna {tag.Antenna}");

            using ManualResetEventSlim stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => stop.Set();
            stop.Wait();
            return 0;
        }
    }
}
