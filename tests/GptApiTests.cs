using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ChatCompletions;
using DotNetLibrary;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs GptApi against the chat-completions stand-in on a free loopback port, with
    /// DotNetLibrary.dll.config written beside the DLL.
    /// </summary>
    public class GptApiTests
    {
        readonly string prefix;
        readonly List<(string Text, bool IsResultTextBox)> shown = new List<(string, bool)>();

        public GptApiTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            GptApi.apiUrl = prefix + "v1/chat/completions";
            WriteConfig("sk-test", "gpt-test");
        }

        static void WriteConfig(string apiKey, string model)
        {
            // The tests below rewrite this file between calls and expect each call to see the keys
            // as they are now.
            File.WriteAllText(typeof(GptApi).Assembly.Location + ".config",
                $"<configuration><appSettings><add key=\"APIKey\" value=\"{apiKey}\" /><add key=\"Model\" value=\"{model}\" /></appSettings></configuration>");
        }

        void Show(string text, bool isResultTextBox)
        {
            lock (shown) shown.Add((text, isResultTextBox));
        }

        [Fact]
        public async Task ProofreadsThenListsTheChanges()
        {
            using (new ChatCompletionsServer(prefix, "sk-test"))
            {
                var (question, answer, status) = await GptApi.GetProofreadingText("これはペンです。", false, PolitenessType.Formal, Show);

                Assert.Equal("OK", status);
                Assert.Equal("これはペンです。", answer);
                Assert.Contains("次の文を敬体で統一してください。", question);
                Assert.Contains("その際、表記の揺れは修正しないでください。", question);
                Assert.Contains("「これはペンです。」", question);
                Assert.True(shown.Count > 1);
                // Each proofreading callback goes to the result box with a prefix of the answer;
                // eight characters in four-character pieces give two calls, the last with the
                // whole answer.
                Assert.All(shown, s => Assert.True(s.IsResultTextBox && answer.StartsWith(s.Text)));
                Assert.Equal(answer, shown.Last().Text);

                shown.Clear();
                var (list, status2) = await GptApi.GetModificationText(question, answer, Show);

                Assert.Equal("OK", status2);
                // This is the 「」 part, or the whole, of the last user message GptApi sent for the
                // change list.
                Assert.Equal("元の文と比較して、修正した箇所のリストのみを返してください。", list);
                Assert.All(shown, s => Assert.False(s.IsResultTextBox));
                Assert.Equal(list, shown.Last().Text);
            }
        }

        [Fact]
        public async Task MissingConfigKeyOrModelMakesNoRequest()
        {
            using (var server = new ChatCompletionsServer(prefix, "sk-test"))
            {
                File.Delete(typeof(GptApi).Assembly.Location + ".config");
                var (_, message, status) = await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show);
                Assert.Equal("", status);
                Assert.Contains("DotNetLibrary.dll.config", message);

                WriteConfig("", "gpt-test");
                Assert.Equal(("", "APIKeyを設定してください。", ""), await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show));

                WriteConfig("sk-test", "");
                Assert.Equal(("", "modelを設定してください。", ""), await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show));

                // Zero shows that all three setting errors stop the call before any request.
                Assert.Equal(0, server.RequestCount);
            }
        }

        [Fact]
        public async Task WrongKeyGivesTheStatusName()
        {
            using (new ChatCompletionsServer(prefix, "sk-other"))
            {
                var (_, answer, status) = await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show);

                Assert.Equal("Unauthorized", status);
                Assert.NotEmpty(answer);
            }
        }

        [Fact]
        public async Task TooManyRequestsStopsAtTheRetryCount()
        {
            GptApi.maxRetryCount = 1;
            try
            {
                using (var server = new ChatCompletionsServer(prefix, "sk-test", 0))
                {
                    var (_, answer, status) = await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show);

                    // With quota 0 every request gets 429, and one request in total at
                    // maxRetryCount 1 means GptApi then gives up with its fixed message and the
                    // code as status.
                    Assert.Equal(("間隔をあけて実行してください", "429"), (answer, status));
                    Assert.Equal(1, server.RequestCount);
                }
            }
            finally
            {
                GptApi.maxRetryCount = 3;
            }
        }

        [Fact]
        public async Task NothingListeningGivesAnEmptyStatus()
        {
            // No server listens on the released port, so the call fails to connect and the status
            // stays empty.
            var (_, answer, status) = await GptApi.GetProofreadingText("文", true, PolitenessType.Casual, Show);

            Assert.Equal("", status);
            Assert.NotEmpty(answer);
        }
    }
}
