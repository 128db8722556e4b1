/*
 * Dialog window that commits a pending text edit when the user clicks away from the focused
 * TextBox, including a click on the OK button. The mouse handler decides whether the click left
 * the focused editor. EndControlEditting then commits either the surrounding DataGrid cell or the
 * TextBox's Text binding.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using WindowHelper = GARDERA.DRALAVIA.EasyConfig.WindowHelper;
using System.Windows.Media.Media3D;


namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// WriteParametersView.xaml 的交互逻辑
    /// </summary>
    public partial class WriteParametersView : Window
    {
        public WriteParametersView()
        {
            this.InitializeComponent();

            // The preview event fires before the clicked control handles the press.
            PreviewMouseLeftButtonDown += (sender, args) =>
            {
                // There is nothing to commit unless a TextBox holds keyboard focus.
                if (!(Keyboard.FocusedElement is TextBox))
                {
                    return;
                }
                // Sources that are not visuals skip the comparison and always commit.
                if (args.OriginalSource is Visual || args.OriginalSource is Visual3D)
                {
                    // A click inside the focused TextBox itself, or inside the same DatePicker
                    // that contains it, keeps editing going.
                    if (((DependencyObject)args.OriginalSource).VisualUpwardSearch<TextBox>() == Keyboard.FocusedElement
                        || ((Keyboard.FocusedElement as DependencyObject).VisualUpwardSearch<DatePicker>() != null
                            && ((DependencyObject)args.OriginalSource).VisualUpwardSearch<DatePicker>()
                            == ((Keyboard.FocusedElement as DependencyObject).VisualUpwardSearch<DatePicker>())))
                    {
                        return;
                    }
                }

                this.EndControlEditting<TextBox>(TextBox.TextProperty);
            };
        }

        /// <summary>
        /// OK closes the window as confirmed; Cancel (IsCancel) closes it as not confirmed.
        /// </summary>
        private void OnConfirmClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #region 窗体设置状态

        /// <summary>
        /// 窗体的图标隐藏
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSourceInitialized(EventArgs e)
        {
            WindowHelper.SetWindowIconVisibility(this, false);
            
            base.OnSourceInitialized(e);
        }
        #endregion



        private void EndControlEditting<T>(DependencyProperty property = null)
                   where T : Control
        {
            // The only caller passes TextBox.TextProperty. With no property given, only the
            // DataGrid case does anything.
            var element = Keyboard.FocusedElement as T;
            if (element == null) return;

            //数据表格的时候
            var grid = element.VisualUpwardSearch<DataGrid>();
            // Inside a DataGrid, the cell edit is committed and editing mode is left, instead of
            // updating the binding directly.
            if (grid != null)
            {
                grid.CommitEdit(DataGridEditingUnit.Cell, true);
                return;
            }

            if (property != null)
            {
                var bindExp = element.GetBindingExpression(property);
                if (bindExp != null)
                {

                    // UpdateSource writes the text to the bound source. UpdateTarget then reads it
                    // back, so the box shows the value the source now holds.
                    bindExp.UpdateSource();
                    bindExp.UpdateTarget();
                }
            }
        }
    }
}
