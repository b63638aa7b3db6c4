using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Dorvafen.ScriptExchange.Common;
using Xunit;

namespace Dorvafen.ScriptExchangeAdapter.Tests
{
    /// <summary>
    /// The example adapter and the stand-in started as the README starts them, with a certificate store and an event log of their own
    /// </summary>
    public class ExampleProgramTests
    {
        private static Process Start(string program, string home, StringBuilder output)
        {
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + Path.Combine(home, "EventLog");
            Process process = Process.Start(start);
            // Output events arrive on another thread, so both appends and reads lock the builder.
            process.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        private static bool WaitFor(Func<bool> condition)
        {
            // Checks up to 100 times, 200 ms apart (about 20 seconds), then once more after the
            // loop, so a condition met during the last sleep still counts.
            for (int i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(200);
            return condition();
        }

        private static string Read(StringBuilder output)
        {
            lock (output) return output.ToString();
        }

        [Fact]
        public void ExampleInstallsTheVersioningServicesCertificateAndKeepsAlive()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string eventLog = Path.Combine(home, "EventLog", "Application");
            var stubOutput = new StringBuilder();
            var exampleOutput = new StringBuilder();
            Process stub = Start("Dorvafen.Gateway.Stub.exe", home, stubOutput), example = null;
            try
            {
                Assert.True(WaitFor(() => Read(stubOutput).Contains("Certificate versioning stand-in")));
                example = Start("Dorvafen.ExampleAdapter.exe", home, exampleOutput);

                // Waits for an E99031 entry in the event log; on timeout, the example's output
                // becomes the failure message.
                Assert.True(WaitFor(() => Directory.Exists(eventLog) &&
                    Directory.GetFiles(eventLog).Any(f => File.ReadAllText(f).Contains(ErrorMessages.E99031))), Read(exampleOutput));

                // One file in the My store means the example installed one certificate. The last
                // check matches the audit line that GatewayService.AdapterVersionAudit prints.
                Assert.Single(Directory.GetFiles(Path.Combine(home, ".config/.mono/certs/My")));
                string entries = string.Concat(Directory.GetFiles(eventLog).Select(File.ReadAllText));
                Assert.Contains(ErrorMessages.E99029 + " The Ping occurred with the User Entity 12345", entries);
                Assert.Contains(ErrorMessages.E99029 + " The Ping occurred with the User Entity 54321", entries);
                Assert.Contains("entity 54321 runs Dorvafen.ExampleAdapter 1.0.0.0 on base", Read(stubOutput));
            }
            finally
            {
                // Both programs run until stopped, so the finally block kills them; example stays
                // null if it never started.
                stub.Kill();
                if (example != null)
                    example.Kill();
            }
        }
    }
}
