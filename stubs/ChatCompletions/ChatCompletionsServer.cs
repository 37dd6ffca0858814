// Stand-in for the chat-completions service that GptApi calls; not the real service. It serves
// POST /v1/chat/completions on a loopback address and streams a reply computed from the request:
// the text inside 「」 in the last user message, or that whole message when it has no 「」.
//   ChatCompletions.exe <prefix such as http://127.0.0.1:8765/> <API key> [<request quota>]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChatCompletions
{
    /// <summary>
    /// Each callback rearms the listener, then checks path, key and quota in that order; the
    /// counter rises before the key check, so wrong-key requests still count. The reply goes out as
    /// four-character deltas, each flushed as its own data event, then [DONE].
    /// </summary>
    public class ChatCompletionsServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly string apiKey;
        readonly int quota;
        int requests;

        /// <summary>
        /// Starts listening on prefix. With a quota of 0 or more, requests past it get 429.
        /// </summary>
        public ChatCompletionsServer(string prefix, string apiKey, int quota = -1)
        {
            this.apiKey = apiKey;
            this.quota = quota;
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        /// <summary>
        /// The chat-completions requests received so far.
        /// </summary>
        public int RequestCount => requests;

        public void Dispose()
        {
            listener.Close();
        }

        void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                // The listener was closed.
                return;
            }
            using (var response = context.Response)
            {
                Handle(context.Request, response);
            }
        }

        void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.HttpMethod != "POST" || request.Url.AbsolutePath != "/v1/chat/completions")
            {
                Error(response, 404, "Unknown path.");
                return;
            }
            int count = Interlocked.Increment(ref requests);
            if (request.Headers["Authorization"] != "Bearer " + apiKey)
            {
                Error(response, 401, "Incorrect API key provided.");
                return;
            }
            if (quota >= 0 && count > quota)
            {
                Error(response, 429, "Rate limit reached.");
                return;
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var message = (string)JObject.Parse(body)["messages"].Last(m => (string)m["role"] == "user")["content"];
            int start = message.IndexOf('「'), end = message.LastIndexOf('」');
            var reply = start >= 0 && end > start ? message.Substring(start + 1, end - start - 1) : message;

            // Always streams, unlike the real service, which streams only when the request sets
            // stream to true; chunks here carry only choices, without the id, model and created
            // fields.
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            using (var writer = new StreamWriter(response.OutputStream, new UTF8Encoding(false)))
            {
                for (int i = 0; i < reply.Length; i += 4)
                {
                    var delta = new JObject { ["content"] = reply.Substring(i, Math.Min(4, reply.Length - i)) };
                    var chunk = new JObject { ["choices"] = new JArray(new JObject { ["index"] = 0, ["delta"] = delta }) };
                    writer.Write("data: " + chunk.ToString(Formatting.None) + "\n\n");
                    writer.Flush();
                }
                writer.Write("data: [DONE]\n\n");
            }
        }

        static void Error(HttpListenerResponse response, int status, string message)
        {
            var error = new JObject { ["error"] = new JObject { ["message"] = message, ["code"] = status } };
            var bytes = Encoding.UTF8.GetBytes(error.ToString(Formatting.None));
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        static void Main(string[] args)
        {
            using (new ChatCompletionsServer(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : -1))
            {
                Console.WriteLine("Serving " + args[0] + "v1/chat/completions until stopped.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
