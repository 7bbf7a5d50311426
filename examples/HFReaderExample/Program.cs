// Example: connect to an HF reader (TCP or serial), inventory the tags, write block 0 of the first tag and read it back.
using HF_ReaderLib;
using HF_ReaderLib.Entity;

if (args.Length < 2 || (args[0] != "tcp" && args[0] != "serial"))
{
    Console.Error.WriteLine("usage: HFReaderExample tcp HOST PORT | serial DEVICE [BAUD]");
    return 2;
}

HF_readerlib reader = new HF_readerlib();
int rc = args[0] == "tcp"
    ? reader.TcpConnection(args[1], args.Length > 2 ? args[2] : HF_readerlib.DefaultServerPort.ToString())
    : reader.OpenPort(args[1], args.Length > 2 ? int.Parse(args[2]) : HF_readerlib.DefaultBaudRate);
Console.WriteLine($"connect {args[0]} {args[1]}: {rc}");
if (rc != 0)
    return 1;

try
{
    rc = reader.Inventory(0, out List<TagInfoEntity> tags);
    Console.WriteLine($"inventory: {rc} {reader.ResultAnalysed(rc)}");
    if (rc != 0)
        return 1;
    foreach (TagInfoEntity tag in tags)
        Console.WriteLine($"  tag {tag.TagUID} DSFID {tag.DSFID} {tag.Manufacturer} antenna {tag.AntennaID}");

    string uid = tags[0].TagUID;
    string[] data = { "12", "34", "56", "78" };
    rc = reader.WriteMultBlock(uid, 0, 1, data);
    Console.WriteLine($"write block 0 of {uid} = {string.Concat(data)}: {rc} {reader.ResultAnalysed(rc)}");

    string[] blocks = null;
    rc = reader.ReadMultBlock(uid, 0, 1, ref blocks);
    // Each block comes back as its security status byte followed by the four data bytes.
    Console.WriteLine($"read block 0 of {uid}: {rc} {reader.ResultAnalysed(rc)} -> {(rc == 0 ? blocks[0] : "")}");
    return rc;
}
finally
{
    if (args[0] == "tcp")
        reader.TcpClose();
    else
        reader.ClosePort();
}
