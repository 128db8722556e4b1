using System.Collections.Generic;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Lists error entries, such as the config groups holding invalid parameters, one per line.
    /// </summary>
    internal partial class ErrorView : Window
    {
        /// <summary>
        /// A null or empty title shows the warning caption.
        /// </summary>
        public ErrorView(List<string> contentList, string title)
        {
            InitializeComponent();
            Owner = WorkbenchSingleton.MainWindow;
            Title = string.IsNullOrEmpty(title) ? Properties.Resources.Prompt_Warn : title;
            ErrorList.ItemsSource = contentList;
        }

        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
