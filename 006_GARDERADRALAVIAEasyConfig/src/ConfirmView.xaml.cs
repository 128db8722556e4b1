/*
 * A confirmation window that shows a list of strings as numbered rows and closes with DialogResult
 * true only when the typed check code matches. The check code is four digits and is shown as an
 * image. A wrong entry flags the input box, draws a new image and shows the prompt box. A separate
 * button redraws the image on demand.
 */
using GARDERA.ZENRIREX.Framework.Presentation;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// One row of the list; Index holds the 1-based position as text.
    /// </summary>
    internal class DisplayItem
    {
        public DisplayItem(string index, string content)
        {
            Index = index;
            Content = content;
        }
        public string Index { get; private set; }
        public string Content { get; private set; }
    }

    internal class ConfirmViewModel
    {
        public System.Collections.ObjectModel.ObservableCollection<DisplayItem> ContentCollection { get; set; }
        public ConfirmViewModel()
        {
            ContentCollection = new System.Collections.ObjectModel.ObservableCollection<DisplayItem>();
        }
    }
    /// <summary>
    /// ConfirmView.xaml 的交互逻辑
    /// </summary>
    internal partial class ConfirmView : Window
    {
        private readonly ValidCode _validCode;
        private readonly ConfirmViewModel _viewModel;
        /// <summary>
        /// contents must not be null, because its Count is read here and in FillContent.
        /// </summary>
        public ConfirmView(List<string> contents)
        {
            InitializeComponent();
            this.Owner = WorkbenchSingleton.MainWindow;
            _viewModel = new ConfirmViewModel();
            this.DataContext = _viewModel;
            FillContent(contents);
            // With nothing to confirm, the Confirm button is disabled, so the dialog can only be
            // dismissed.
            if (contents.Count <= 0)
            {
                this.Confirm.IsEnabled = false;
            }
            _validCode = new ValidCode(4, ValidCode.CodeType.Numbers);
            this.ValidImage.Source =
                System.Windows.Media.Imaging.BitmapFrame.Create(_validCode.CreateCheckCodeImage());
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            base.OnSourceInitialized(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ValiStr != null)
            {
                // This is a plain ordinal string comparison with no trimming, so surrounding
                // spaces in the typed text cause a mismatch.
                if (ValiStr.Text == _validCode.ReturnCode)
                {
                    this.PromptBox.Visibility = System.Windows.Visibility.Hidden;
                    this.DialogResult = true;
                    this.Close();
                }
                else
                {
                    this.ValiStr.IsError = true;
                    // After a failed attempt, the image is replaced with a newly created one
                    // before the prompt box is shown.
                    this.ValidImage.Source =
                        System.Windows.Media.Imaging.BitmapFrame.Create(_validCode.CreateCheckCodeImage());
                    this.PromptBox.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
        private void FillContent(List<string> contents)
        {
            _viewModel.ContentCollection.Clear();
            // Numbering starts at 1; for example, ["a", "b"] becomes rows ("1","a") and ("2","b").
            for (int i = 0; i < contents.Count; i++)
            {
                _viewModel.ContentCollection.Add(new DisplayItem((i + 1).ToString(), contents[i]));
            }
        }
        /// <summary>
        /// This handler only redraws the check code image and never closes the dialog.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.ValidImage.Source =
                System.Windows.Media.Imaging.BitmapFrame.Create(_validCode.CreateCheckCodeImage());
        }
    }
}
