/*
 * Sends proofreading requests to the chat completions API and streams each reply back through a
 * callback. GetProofreadingText reloads the key and model from the assembly's .config file into
 * shared static fields, builds a Japanese prompt from the politeness and notation options, and
 * posts it. GetModificationText reads the same static fields to replay that prompt and answer,
 * then asks for a list of the changes. Post makes the HTTP call for both: it appends each streamed
 * fragment, pushes the running text to the callback, and retries only on status 429.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using System.Xml;


namespace DotNetLibrary
{
    public class GptApi
    {
        static public string apiUrl = "https://api.openai.com/v1/chat/completions";
        /// <summary>
        /// Filled by SetProperty on each GetProofreadingText call; GetModificationText uses
        /// whatever the last call left here.
        /// </summary>
        static public string model = "";
        /// <summary>
        /// Interpolated unquoted into the request body as the JSON temperature number.
        /// </summary>
        static public int temperature = 0;
        static public string apiKey = "";
        /// <summary>
        /// Number of attempts Post allows for 429 responses; Post has a local counter of the same
        /// name, so it reads this limit as GptApi.maxRetryCount.
        /// </summary>
        static public int maxRetryCount = 3;
        

        /// <summary>
        /// Returns (question, answer, status), where question is the full prompt that the caller
        /// hands on to GetModificationText. Status is "OK" only when Post finished a stream; setup
        /// failures put the message in the answer slot and leave the status empty.
        /// </summary>
        static public async Task<(string, string, string)> GetProofreadingText(string input, bool notationCheck, PolitenessType Politeness, ShowResultInTextBox showAnswer)
        {
            // An absent or unreadable config file returns its error with an empty status, so the
            // caller shows the message instead of the exception reaching the click handler.
            try
            {
                SetProperty();
            }
            catch (Exception e)
            {
                return ("", e.Message, "");
            }
            // GetSettingValue returns an empty string for a missing key, so a config without an
            // APIKey entry ends here.
            if (apiKey == "")
            {
                return ("", "APIKeyを設定してください。", "");
            }
            if (model == "")
            {
                return ("", "modelを設定してください。", "");
            }

            string politenessWord = Politeness == PolitenessType.Casual ? "次の文を常体で統一してください。" : "次の文を敬体で統一してください。";
            string notationCheckWord = notationCheck ? "表記ゆれもチェックしてください。" : "その際、表記の揺れは修正しないでください。";

            // Instructions come first, then the user text last inside 「」.
            string question = $"{politenessWord}{notationCheckWord}指定されたこと以外は修正しないでください。回答は修正した文章のみ返してください。「{input}」";

            // The body is built by hand: the prompt goes through JsonConvert.ToString, which
            // yields a quoted, escaped string literal, so quotes or newlines in the user text keep
            // the JSON valid. stream is true, so Post reads the reply line by line.
            var jsonRequest = $@"
            {{
                ""model"": ""{model}"",
                ""temperature"": {temperature},
                ""stream"": true,
                ""messages"": [
                    {{
                        ""role"": ""system"",
                        ""content"": ""You are a helpful assistant.""
                    }},
                    {{
                        ""role"": ""user"",
                        ""content"": {JsonConvert.ToString(question)}
                    }}
                ]
            }}";
            // true sends the streamed text to the result box.
            var (answer, statusCode) = await Post(jsonRequest, showAnswer, true);

            return (question,answer,statusCode);
        }
        /// <summary>
        /// Replays the first exchange (prompt as user, proofread text as assistant) and asks for a
        /// list of the changed places. It does not call SetProperty, so it relies on an earlier
        /// GetProofreadingText having loaded model and apiKey.
        /// </summary>
        static public async Task<(string, string)> GetModificationText(string input,string answer, ShowResultInTextBox showAnswer)
        {
            var jsonRequest = $@"
            {{
                ""model"": ""{model}"",
                ""temperature"": {temperature},
                ""stream"": true,
                ""messages"": [
                    {{
                        ""role"": ""system"",
                        ""content"": ""You are a helpful assistant.""
                    }},
                    {{
                        ""role"": ""user"",
                        ""content"": {JsonConvert.ToString(input)}
                    }},
                    {{
                        ""role"": ""assistant"",
                        ""content"": {JsonConvert.ToString(answer)}
                    }},
                    {{
                        ""role"": ""user"",
                        ""content"": ""元の文と比較して、修正した箇所のリストのみを返してください。""
                    }}
                ]
            }}";
            // false sends the streamed text to the modification box.
            var (answer2, statusCode) = await Post(jsonRequest, showAnswer, false);

            return (answer2, statusCode);
        }

        /// <summary>
        /// Returns (text, status). A finished stream gives the concatenated answer and "OK"; a
        /// failed send gives the exception message and an empty status; a non-429 HTTP error gives
        /// the message and the status name.
        /// </summary>
        static public async Task<(string, string)> Post(string jsonRequest, ShowResultInTextBox showAnswer, bool isResultTextBox)
        {
            // Counts 429 retries and also ends the loop: after a parsed line it is set to the
            // static limit, so the while stops once the stream has been read.
            var maxRetryCount = 0;
            var answer = "";
            // Sets TLS 1.2 on the process-wide ServicePointManager before the client is created.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Add("Authorization", $"Bearer {GptApi.apiKey}");
            httpClient.DefaultRequestHeaders.Add("User-Agent", "GPTSampleApp");
            while (maxRetryCount< GptApi.maxRetryCount)
            {
                try
                {
                    // The content and request message are rebuilt on every attempt because an
                    // HttpRequestMessage can be sent only once.
                    var requestContent = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                    string requestUrl = apiUrl;
                    var requestMessage = new HttpRequestMessage(HttpMethod.Post, requestUrl)
                    {
                        Content = requestContent
                    };

                    // ResponseHeadersRead returns as soon as the headers arrive, so the body can
                    // be read while the server is still streaming.
                    HttpCompletionOption options = HttpCompletionOption.ResponseHeadersRead;
                    var response = await httpClient.SendAsync(requestMessage, options);

                    try
                    {
                        response.EnsureSuccessStatusCode();

                        var sb = new StringBuilder();

                        using (var streamReader = new StreamReader(await response.Content.ReadAsStreamAsync()))
                        {
                            while (!streamReader.EndOfStream)
                            {
                                try
                                {
                                    var line = await streamReader.ReadLineAsync();

                                    // Each streamed line looks like data: {...}; wrapping it in
                                    // braces makes an object with a data property, and the token
                                    // path picks the first choice's fragment. Blank lines and
                                    // non-JSON lines throw and are skipped by the empty catch; a
                                    // line with no content token gives null, which Append ignores.
                                    var word = (string)JObject.Parse("{" + line + "}").SelectToken("data.choices[0].delta.content");

                                    sb.Append(word);

                                    // The callback gets the whole text so far, not just the new
                                    // fragment, so the target box is simply overwritten.
                                    showAnswer(sb.ToString(), isResultTextBox);

                                    answer = sb.ToString();
                                    maxRetryCount = GptApi.maxRetryCount;
                                }
                                catch {; }

                            }

                        }
                    }
                    catch (Exception e)
                    {
                        // Only a 429 response is retried; any other failure returns the exception
                        // message together with the status name, or an empty status when the
                        // reading of a successful response failed.
                        if ((int)response.StatusCode != 429)
                        {
                            return (e.Message , response.IsSuccessStatusCode ? "" : response.StatusCode.ToString());
                        }

                        // The wait grows linearly. With the default limit of 3, the waits are 5 s,
                        // 10 s and 15 s, and the third 429 returns after that last wait.
                        maxRetryCount++;
                        Thread.Sleep(5000 * maxRetryCount);

                        if (maxRetryCount >= GptApi.maxRetryCount)
                        {
                            return ("間隔をあけて実行してください", "429");
                        }
                    }

                }
                catch(Exception e)
                {
                    // Reached when SendAsync itself fails, so there is no status code to report.
                    return (e.Message, "");
                }


            }
            // Only reached after a stream in which at least one line parsed, since that is the
            // only path that raises the counter without returning.
            return (answer,"OK");
        }
        /// <summary>
        /// Loads the config file beside the assembly (for example DotNetLibrary.dll.config), so
        /// values saved by SettingDialog take effect on the next run. XmlDocument.Load throws if
        /// the file is missing, and GetProofreadingText turns that into a message.
        /// </summary>
        static void SetProperty()
        {
            string executingAssemblyFilePath = Assembly.GetExecutingAssembly().Location + ".config";

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(executingAssemblyFilePath);

            apiKey = GetSettingValue(xmlDoc, "APIKey");
            model = GetSettingValue(xmlDoc, "Model");
        }
        /// <summary>
        /// Finds appSettings/add by its key attribute with XPath and returns its value attribute,
        /// or "" when there is no such entry.
        /// </summary>
        static private string GetSettingValue(XmlDocument doc, string settingName)
        {
            XmlNode ApiKey = doc.SelectSingleNode($"//appSettings/add[@key='{settingName}']");
            if (ApiKey != null)
            {
                return ApiKey.Attributes["value"].Value;
            }
            return "";
        }
    }
}
