/*
 * A search box control whose Return key commits the typed text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public partial class SearchTextBox : UserControl
    {
        public SearchTextBox()
        {
            InitializeComponent();
        }
        private void OnKeyUp(object sender,KeyEventArgs arg)
        {
            if(arg.Key==Key.Return)
            {
                // Pushing the text to its bound source on Return applies the search when Enter is
                // pressed. Without a binding the key is ignored.
                BindingExpression be = SearchBox.GetBindingExpression(TextBox.TextProperty);
                if(be!=null)
                {
                    be.UpdateSource();
                }
            }
        }
    }
}
