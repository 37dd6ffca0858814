/*
 * Edits the API key and model. It loads both from the assembly's .config file into text boxes. On
 * save it checks that neither is blank, quotes them, and launches AppConfigUpdater.exe with
 * elevation to write them back, waiting for it to exit.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using DotNetLibrary.Properties;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Diagnostics;


namespace DotNetLibrary
{
    /// <summary>
    /// SettingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingDialog : Window
    {
        public SettingDialog()
        {
            InitializeComponent();

            SetTextValue();
        }
        #region ダイアログ制御
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion ダイアログ制御

        /// <summary>
        /// Same lookup as GptApi.SetProperty: a missing key shows an empty box, while a missing
        /// file throws out of the constructor.
        /// </summary>
        private void SetTextValue()
        {
            string executingAssemblyFilePath = Assembly.GetExecutingAssembly().Location + ".config";

            var xmlDoc = new XmlDocument();
            xmlDoc.Load(executingAssemblyFilePath);


            TextBox_APIKey.Text = GetSettingValue(xmlDoc, "APIKey");
            TextBox_Model.Text = GetSettingValue(xmlDoc, "Model");

        }
        static private string GetSettingValue(XmlDocument doc, string settingName)
        {
            XmlNode ApiKey = doc.SelectSingleNode($"//appSettings/add[@key='{settingName}']");
            if (ApiKey != null)
            {
                return ApiKey.Attributes["value"].Value;
            }
            return "";
        }

        /// <summary>
        /// Wraps a value in double quotes for the usual Windows command-line parsing. Backslashes
        /// before a quote are doubled and the quote is escaped; trailing backslashes are doubled so
        /// they do not escape the closing quote. Example: a\"b becomes "a\\\"b", and x\ becomes
        /// "x\\".
        /// </summary>
        static private string QuoteArgument(string value)
        {
            var escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }

        private void SeetingButton_Click(object sender, RoutedEventArgs e)
        {
            string exeDirPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string appConfigUpdaterPath = System.IO.Path.Combine(exeDirPath, "AppConfigUpdater.exe");

            string apiKeyKey = "APIKey";
            string apiKeyValue = TextBox_APIKey.Text;
            // Blankness is tested on the trimmed text, but the untrimmed text is what gets saved.
            if (string.IsNullOrEmpty(apiKeyValue.Trim()))
            {
                MessageBox.Show("APIKeyを入力してください。", "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            string modelKey = "Model";
            string modelValue = TextBox_Model.Text;
            if (string.IsNullOrEmpty(modelValue.Trim()))
            {
                MessageBox.Show("Modelを入力してください。", "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // Argument order is the quoted config path, then key and value pairs: path APIKey
            // value Model value. The file name is fixed, so it matches the file the readers load
            // only when the assembly is DotNetLibrary.dll.
            string arguments = "\"" + exeDirPath + "\\DotNetLibrary.dll.config\" " + apiKeyKey + " " + QuoteArgument(apiKeyValue) + " " + modelKey + " " + QuoteArgument(modelValue);

            try
            {
                // The runas verb only takes effect with UseShellExecute true and brings up the
                // elevation prompt.
                var psi = new ProcessStartInfo()
                {
                    FileName = appConfigUpdaterPath,
                    Arguments = arguments,
                    CreateNoWindow = true,
                    Verb = "runas", // 管理者権限で実行
                    UseShellExecute = true,
                };

                using (var proc = new Process())
                {
                    // ProcessStartInfoオブジェクトを設定
                    proc.StartInfo = psi;

                    // プロセスを起動
                    proc.Start();

                    // プロセスが終了するのを待つ
                    proc.WaitForExit();

                    // プロセスの終了ステータスを取得
                    int exitCode = proc.ExitCode;
                    // The exit code only goes to the console; the dialog stays open and shows no
                    // result.
                    Console.WriteLine($"終了コード: {exitCode}");
                }

            }
            catch (Exception ex)
            {
                // エラーハンドリング
                Console.WriteLine("エラー: " + ex.Message);
                // Failures to start, such as a missing updater or a declined elevation prompt, are
                // shown to the user here.
                MessageBox.Show("エラー: " + ex.Message, "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

        }
    }
    }
