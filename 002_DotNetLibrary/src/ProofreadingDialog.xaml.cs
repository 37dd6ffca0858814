/*
 * Drives the proofreading window. On Execute it reads the host's current text, checks its length,
 * reads the two radio-button options, and runs the two GPT calls on a worker thread. Streamed text
 * reaches the two text boxes through ShowResultInTextBox, which marshals each update to the UI
 * thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DotNetLibrary
{
    /// <summary>
    /// ProofreadingDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class ProofreadingDialog : Window
    {
        private ITextManager _textManager;

        /// <summary>
        /// GetText is only called on Execute, so each run proofreads the host's text as it is at
        /// that moment.
        /// </summary>
        public ProofreadingDialog(ITextManager testManager)
        {
            _textManager = testManager;

            InitializeComponent();

            // Defaults: notation check on, casual style.
            RadioButton_NotationCheck_True.IsChecked = true;
            RadioButton_Politeness_Casual.IsChecked = true;
        }
        #region ダイアログ制御
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Lets the window be dragged from any point that receives a left press.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion ダイアログ制御

        /// <summary>
        /// async void because it is an event handler; the finally restores the cursor even when the
        /// length check returns early or a call throws.
        /// </summary>
        private async void ExecutionButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Cursor = Cursors.Wait;

                var input = _textManager.GetText();

                // A selection of 1,001 characters is rejected here before any request is sent.
                if (input.Length > 1000)
                {
                    MessageBox.Show("1000文字以内で範囲選択してください。", "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                var notationCheck = RadioButton_NotationCheck_True.IsChecked == true;
                var politeness = RadioButton_Politeness_Casual.IsChecked == true ? PolitenessType.Casual : PolitenessType.Formal;

                // Task.Run moves the network calls and Post's Thread.Sleep backoff off the UI
                // thread, so the window keeps responding.
                await Task.Run(() => { return ProofreadingExecutionAsync(input, notationCheck, politeness); });

            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// The two requests run in order; the second is sent only when the first reports "OK",
        /// because it replays the first answer.
        /// </summary>
        private async Task ProofreadingExecutionAsync(string input, bool notationCheck, PolitenessType Politeness)
        {
            (var question, var answer, var statusCode) = await GptApi.GetProofreadingText(input, notationCheck, Politeness, ShowResultInTextBox);

            if (statusCode != "OK")
            {
                MessageBox.Show(answer, "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            (var answer2, var statusCode2) = await GptApi.GetModificationText(question, answer,  ShowResultInTextBox);

            if (statusCode2 != "OK")
            {
                MessageBox.Show(answer2, "失敗", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Called from a worker thread after each fragment, so Dispatcher.Invoke sets the text on
        /// the UI thread; true targets ResultText, false targets ModificationText.
        /// </summary>
        private void ShowResultInTextBox(string answer, bool isResultTextBox)
        {
            if (isResultTextBox == true)
            {
                this.Dispatcher.Invoke(new Action(() => {ResultText.Text = answer; }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(() => { ModificationText.Text = answer; }));
            }
        }
    }
}

/// <summary>
/// Callback type Post uses to report the accumulated answer and which of the two boxes it belongs
/// in.
/// </summary>
public delegate void ShowResultInTextBox(string answer, bool isResultTextBox);
