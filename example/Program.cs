// The library's example: proofreads a text through GptApi as ProofreadingDialog does, then lists
// the changes. APIKey and Model come from the DotNetLibrary.dll.config beside it.
//   Example.exe <text> <chat-completions URL>
using System;
using DotNetLibrary;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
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
