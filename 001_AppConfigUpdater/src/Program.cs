/*
 * Rewrites values in an XML config's appSettings section from command-line pairs. Main gathers the
 * pairs into a dictionary, loads the file, passes each pair to UpdateSettingValue, and saves only
 * after all pairs are applied. Any failure, including an unknown key, goes to the single catch, so
 * the file stays unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

namespace AppConfigUpdater
{
    class Program
    {
        static void Main(string[] args)
        {
            // 引数の数を確認
            if (args.Length % 2 == 0)
            {
                // A path plus pairs gives an odd count, e.g. "path a 1" is three; an even count
                // means the path or a value is missing.
                Console.WriteLine("使用法: ConsoleApp.exe <app.configのパス> <キー名1> <新しい値1> <キー名2> <新しい値2> ...");
                return;
            }

            string configFilePath = args[0];
            Dictionary<string, string> settingsToUpdate = new Dictionary<string, string>();

            // 引数から設定名とその新しい値の組み合わせを取得
            for (int i = 1; i < args.Length; i += 2)
            {
                string settingName = args[i];
                string newValue = args[i + 1];
                // A repeated key keeps its last value.
                settingsToUpdate[settingName] = newValue;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(configFilePath);

                foreach (var setting in settingsToUpdate)
                {
                    UpdateSettingValue(doc, setting.Key, setting.Value);
                    Console.WriteLine($"設定 '{setting.Key}' を新しい値 '{setting.Value}' に変更しました。");
                }

                doc.Save(configFilePath);
                MessageBox.Show("設定を保存しました。");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"エラー: {ex.Message}");
            }
        }

        static void UpdateSettingValue(XmlDocument doc, string settingName, string newValue)
        {
            XmlNode node = null;
            foreach (XmlNode candidate in doc.SelectNodes("//appSettings/add"))
            {
                // The key match is exact and case-sensitive, and only the first matching add
                // element in the document is changed.
                if (candidate.Attributes?["key"]?.Value == settingName)
                {
                    node = candidate;
                    break;
                }
            }
            if (node != null)
            {
                node.Attributes["value"].Value = newValue;
            }
            else
            {
                throw new Exception($"設定 '{settingName}' が見つかりません。");
            }
        }
    }
}
