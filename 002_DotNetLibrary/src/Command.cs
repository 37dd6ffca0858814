/*
 * Static entry points for the host. Each dialog method creates a new window and shows it
 * modelessly with Show, which returns at once, and AboutPlugin opens the product web page through
 * Process.Start.
 */
using System.Diagnostics;

namespace DotNetLibrary
{
    public class Command
    {
        // textManagerに依存するダイアログをmodelessで表示
        public static void ShowProofreadingDialogModeless(ITextManager textManager)
        {
            // Show rather than ShowDialog keeps the host usable while answers stream into the
            // window.
            var solidObject = new ProofreadingDialog(textManager);
            solidObject.Show();
        }
        public static void ShowSettingDialogDialog()
        {
            var solidObject = new SettingDialog();
            solidObject.Show();
        }

        public static void ShowVersionDialog()
        {
            var solidObject = new VersionDialog();
            solidObject.Show();
        }

        public static void AboutPlugin()
        {
            Process.Start("https://www.vendor.example/development/products/dtp-effect/");
        }

    }
}
