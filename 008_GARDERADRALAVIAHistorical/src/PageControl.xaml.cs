/*
 * Code-behind for a jump control whose key handler commits the PageBox text to its binding source
 * when Return is released.
 */
namespace GARDERA.DRALAVIA.Historical
{
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// 跳转页面组件
    /// </summary>
    public partial class PageControl : UserControl
    {
        public PageControl()
        {
            InitializeComponent();
        }
        private void OnKeyUp(object sender, KeyEventArgs arg)
        {
            // Empty text is not pushed, so the bound source keeps its old value. Nothing happens
            // if Text has no binding.
            if (arg.Key == Key.Return)
            {
                var expression = this.PageBox.GetBindingExpression(TextBox.TextProperty);
                if (expression != null && !string.IsNullOrEmpty(this.PageBox.Text))
                {
                    expression.UpdateSource();
                }
            }
        }
    }
}
