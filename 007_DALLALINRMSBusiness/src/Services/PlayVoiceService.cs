/*
 * Speaks announcements one at a time. Play puts text on a queue, and a single background loop,
 * started on the first call, reads the queue. Each item is spoken up to its count of times by
 * starting an external speech process and writing the text to its standard input. A missing engine
 * or a failure stops the remaining repeats of that item only, and the loop moves on to the next
 * item.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Channels;
using DALLALIN.RMS.Common.Log;

namespace DALLALIN.RMS.Business.Services
{
    /// <summary>
    /// 语音播报：播报请求排队依次朗读（Windows 用系统语音合成，其它系统用 espeak-ng/espeak），
    /// 没有可用的语音引擎时只记录日志
    /// </summary>
    public static class PlayVoiceService
    {
        /// <summary>
        /// The queue is unbounded, so TryWrite is never refused for lack of room. It is
        /// single-reader because only RunAsync reads from it.
        /// </summary>
        private static readonly Channel<(string Text, int Count)> _queue = Channel.CreateUnbounded<(string, int)>(new UnboundedChannelOptions { SingleReader = true });

        /// <summary>
        /// Lazy starts the reading loop once, even if Play is called from several threads at the
        /// same time.
        /// </summary>
        private static readonly Lazy<Task> _worker = new Lazy<Task>(() => Task.Run(RunAsync));

        /// <summary>
        /// 单次朗读的最长时间
        /// </summary>
        private static readonly TimeSpan SpeakTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// 播报
        /// </summary>
        /// <param name="text">播报内容</param>
        /// <param name="playCount">播报次数，小于 1 按 1 次</param>
        /// <param name="isReadNumber">是否逐位读出数字（如取餐号 102 读作 一 零 二）</param>
        public static void Play(string text, int playCount = 1, bool isReadNumber = false)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            // For example, "No.102" becomes "No.1 0 2", so the number is read digit by digit.
            var content = isReadNumber ? SplitDigits(text) : text;
            // A count of zero or less is raised to 1.
            _queue.Writer.TryWrite((content, Math.Max(playCount, 1)));
            // Reading Value starts the worker on the first call. Later calls just return the task
            // that is already running.
            _ = _worker.Value;
        }

        /// <summary>
        /// 数字之间加空格，使语音逐位读出
        /// </summary>
        private static string SplitDigits(string text)
        {
            var sb = new StringBuilder(text.Length * 2);
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                sb.Append(c);
                // A space goes only between two adjacent digits. For example, "A12B3" becomes "A1
                // 2B3".
                if (char.IsDigit(c) && i + 1 < text.Length && char.IsDigit(text[i + 1]))
                {
                    sb.Append(' ');
                }
            }
            return sb.ToString();
        }

        private static async Task RunAsync()
        {
            await foreach (var (text, count) in _queue.Reader.ReadAllAsync())
            {
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        // False means no engine was found. Repeating would not help, so the
                        // remaining repeats for this item are skipped.
                        if (!await SpeakAsync(text))
                        {
                            LogUtil.Info("语音播报（无语音引擎）：" + text);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and this item's repeats end, but the loop keeps
                        // running for later items.
                        LogUtil.Error("语音播报失败：" + text, ex);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// 朗读一次；没有可用的语音引擎时返回 false
        /// </summary>
        private static async Task<bool> SpeakAsync(string text)
        {
            ProcessStartInfo startInfo;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // PowerShell loads System.Speech and speaks everything it reads from standard
                // input. The text never appears on the command line, so it needs no quoting.
                startInfo = new ProcessStartInfo("powershell",
                    "-NoProfile -NonInteractive -Command \"Add-Type -AssemblyName System.Speech; $s = New-Object System.Speech.Synthesis.SpeechSynthesizer; $s.Speak([Console]::In.ReadToEnd())\"");
                // UTF-8 is used without a byte-order mark, so no BOM bytes reach the speech text.
                startInfo.StandardInputEncoding = new UTF8Encoding(false);
            }
            else
            {
                // espeak-ng is preferred over espeak. Both are found by scanning PATH, and if
                // neither exists the method reports that no engine is available.
                var engine = new[] { "espeak-ng", "espeak" }.FirstOrDefault(ExistsInPath);
                if (engine == null)
                {
                    return false;
                }
                // "-v zh" selects the Chinese voice, and "--stdin" makes the engine read its text
                // from standard input.
                startInfo = new ProcessStartInfo(engine, "-v zh --stdin");
            }
            startInfo.UseShellExecute = false;
            // Standard input must be redirected, with shell execution off, so the text can be
            // written to the process.
            startInfo.RedirectStandardInput = true;
            startInfo.CreateNoWindow = true;

            using var process = Process.Start(startInfo);
            if (process == null)
            {
                return false;
            }
            await process.StandardInput.WriteAsync(text);
            // Closing standard input marks the end of the text. Without it, ReadToEnd or --stdin
            // would keep waiting for more.
            process.StandardInput.Close();
            // If speaking takes longer than SpeakTimeout, the whole process tree is killed. The
            // method still returns true, so the engine counts as present.
            using var cts = new CancellationTokenSource(SpeakTimeout);
            try
            {
                await process.WaitForExitAsync(cts.Token);
            }
            catch (OperationCanceledException)
            {
                process.Kill(true);
            }
            return true;
        }

        private static bool ExistsInPath(string fileName)
        {
            // Each PATH entry is checked for the exact file name with no extension added. A
            // missing PATH gives no directories, and the result is false.
            var paths = (Environment.GetEnvironmentVariable("PATH") ?? string.Empty).Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);
            return paths.Any(p => File.Exists(Path.Combine(p, fileName)));
        }
    }
}
