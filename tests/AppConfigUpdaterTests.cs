/*
 * Run polls the captured standard output every 100 ms with the caller's predicate and stops the
 * process once it holds or after sixty seconds, so each test asserts on the saved file and the
 * whole output only afterwards. Tests differ in how they tell the tool is done: a change in the
 * file, the process's own exit, or a printed line that has stayed for two seconds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built AppConfigUpdater.exe under Mono, as a user would, on a config of its own.
    /// </summary>
    public class AppConfigUpdaterTests : IDisposable
    {
        /// <summary>
        /// Both values start empty, so any write shows, and the failure tests compare the file to
        /// this byte for byte.
        /// </summary>
        const string Config = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>\n  <appSettings>\n    <add key=\"APIKey\" value=\"\" />\n    <add key=\"Model\" value=\"\" />\n  </appSettings>\n</configuration>\n";

        readonly string configPath = Path.GetTempFileName();

        public AppConfigUpdaterTests()
        {
            File.WriteAllText(configPath, Config);
        }

        public void Dispose()
        {
            File.Delete(configPath);
        }

        // The message box keeps the process open, so it is ended once done() holds.
        static string Run(Func<string, bool> done, params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfigUpdater.exe");
            var psi = new ProcessStartInfo("mono", "\"" + exe + "\" \"" + string.Join("\" \"", args) + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            var output = new StringBuilder();
            using (var proc = Process.Start(psi))
            {
                // Lines arrive on another thread, so both this handler and the polling loop lock
                // output; the final null Data at end of stream adds only an empty line.
                proc.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                proc.BeginOutputReadLine();
                var timer = Stopwatch.StartNew();
                while (!proc.HasExited && timer.Elapsed < TimeSpan.FromSeconds(60))
                {
                    lock (output)
                    {
                        if (done(output.ToString())) break;
                    }
                    Thread.Sleep(100);
                }
                if (!proc.HasExited) proc.Kill();
                // Without a timeout this also waits for the asynchronous reader to reach end of
                // output, so the returned text is complete.
                proc.WaitForExit();
            }
            return output.ToString();
        }

        [Fact]
        public void ReplacesEachValueAndPrintsALineForEachKey()
        {
            // Model is the last pair, so its new value in the file is taken as the sign that both
            // writes are done.
            var output = Run(_ => File.ReadAllText(configPath).Contains("value=\"gpt-x\""), configPath, "APIKey", "sk-1", "Model", "gpt-x");

            var saved = File.ReadAllText(configPath);
            Assert.Contains("<add key=\"APIKey\" value=\"sk-1\" />", saved);
            Assert.Contains("<add key=\"Model\" value=\"gpt-x\" />", saved);
            Assert.Contains("'APIKey'", output);
            Assert.Contains("'Model'", output);
            // With empty lines dropped, exactly one printed line per key remains.
            Assert.Equal(2, output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Length);
        }

        [Fact]
        public void EvenArgumentCountPrintsUsageAndTouchesNothing()
        {
            var output = Run(_ => false, configPath, "APIKey");

            Assert.Contains("ConsoleApp.exe <app.config", output);
            Assert.Equal(Config, File.ReadAllText(configPath));
        }

        [Fact]
        public void UnknownKeyLeavesTheFileAsItWas()
        {
            // The line for APIKey is printed just before the unknown key throws.
            var seen = Stopwatch.StartNew();
            var printed = Run(output =>
            {
                // The two-second clock restarts until the APIKey line appears, giving the tool
                // time to reach the unknown key before it is stopped.
                if (!output.Contains("'APIKey'")) seen.Restart();
                return seen.Elapsed > TimeSpan.FromSeconds(2);
            }, configPath, "APIKey", "sk-1", "Missing", "x");

            Assert.Contains("'APIKey'", printed);
            Assert.Equal(Config, File.ReadAllText(configPath));
        }
    }
}
