// Stand-in for a network (ESC/POS) receipt printer: listens on 127.0.0.1:<port> and stores every job it receives (one file per connection) in <folder>.
using System.Net;
using System.Net.Sockets;

namespace PrinterStub
{
    /// <summary>
    /// Usage: PrinterStub &lt;port&gt; &lt;folder&gt; [testPort]
    /// Each TCP connection to &lt;port&gt; is one print job; its bytes are written to
    /// &lt;folder&gt;/job-&lt;yyyyMMdd-HHmmss-fff&gt;-&lt;n&gt;.bin when the sender closes the connection.
    /// The optional testPort only accepts connections (the printer status check connects there).
    /// </summary>
    public static class Program
    {
        private static int jobNumber;

        public static async Task<int> Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: PrinterStub <port> <folder> [testPort]");
                return 2;
            }
            var folder = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(folder);

            using var cts = new CancellationTokenSource();
            Console.CancelKeyPress += (_, e) => { e.Cancel = true; cts.Cancel(); };
            AppDomain.CurrentDomain.ProcessExit += (_, _) => cts.Cancel();

            var jobListener = new TcpListener(IPAddress.Loopback, port);
            jobListener.Start();
            var tasks = new List<Task> { AcceptJobs(jobListener, folder, cts.Token) };
            if (args.Length > 2 && int.TryParse(args[2], out var testPort) && testPort != port)
            {
                var testListener = new TcpListener(IPAddress.Loopback, testPort);
                testListener.Start();
                tasks.Add(AcceptTests(testListener, cts.Token));
                Console.WriteLine($"status port 127.0.0.1:{testPort}");
            }
            Console.WriteLine($"printer listening on 127.0.0.1:{port}, jobs stored in {folder}");
            try
            {
                await Task.WhenAll(tasks);
            }
            catch (OperationCanceledException)
            {
            }
            return 0;
        }

        private static async Task AcceptJobs(TcpListener listener, string folder, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                var client = await listener.AcceptTcpClientAsync(token);
                _ = Task.Run(() => ReceiveJob(client, folder, token));
            }
        }

        private static async Task ReceiveJob(TcpClient client, string folder, CancellationToken token)
        {
            using (client)
            {
                try
                {
                    using var stream = client.GetStream();
                    using var buffer = new MemoryStream();
                    await stream.CopyToAsync(buffer, token);
                    if (buffer.Length == 0) return;
                    var n = Interlocked.Increment(ref jobNumber);
                    var path = Path.Combine(folder, $"job-{DateTime.Now:yyyyMMdd-HHmmss-fff}-{n}.bin");
                    await File.WriteAllBytesAsync(path, buffer.ToArray(), token);
                    Console.WriteLine($"job {n}: {buffer.Length} bytes -> {path}");
                }
                catch (Exception ex) when (ex is IOException or SocketException)
                {
                    Console.Error.WriteLine("job receive failed: " + ex.Message);
                }
            }
        }

        private static async Task AcceptTests(TcpListener listener, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                using var client = await listener.AcceptTcpClientAsync(token);
            }
        }
    }
}
