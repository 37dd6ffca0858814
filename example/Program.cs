// The library's example: starts the plug-in as the host does, by loading the FMPlugin.dll beside
// it and calling its F_ApiInitialize, then proofreads a text through GptApi as ProofreadingDialog
// does and lists the changes. APIKey and Model come from the DotNetLibrary.dll.config beside it.
//   Example.exe <text> <chat-completions URL>
using System;
using System.IO;
using System.Reflection;
using DotNetLibrary;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            var plugin = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FMPlugin.dll"));
            plugin.GetType("Module1").GetMethod("F_ApiInitialize", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { 0 });

            GptApi.apiUrl = args[1];
            ShowResultInTextBox ignore = (text, isResultTextBox) => { };

            var (question, answer, status) = GptApi.GetProofreadingText(args[0], true, PolitenessType.Casual, ignore).Result;
            if (status != "OK")
            {
                Console.WriteLine("失敗: " + answer);
                return;
            }
            Console.WriteLine(answer);

            var (list, status2) = GptApi.GetModificationText(question, answer, ignore).Result;
            Console.WriteLine(status2 == "OK" ? list : "失敗: " + list);
        }
    }
}
