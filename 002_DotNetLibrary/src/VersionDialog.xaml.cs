/*
 * Shows the version window. It closes on Cancel, can be dragged by a left press on its body, and
 * opens a clicked hyperlink's target through Process.Start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using DotNetLibrary.Properties;

namespace DotNetLibrary
{
    /// <summary>
    /// VersionDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionDialog : Window
    {
        public VersionDialog()
        {
            InitializeComponent();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // AbsoluteUri hands the link's full escaped form to the shell.
            System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
        }
    }
}
