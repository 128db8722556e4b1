namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.Windows.Controls;

    /// <summary>
    ///     表格通用文本输入框.
    /// </summary>
    public class CommonTextBox : CustomBaseTextBox
    {
        #region Constructors and Destructor

        /// <summary>
        ///     Initializes a new instance of the <see cref="CommonTextBox" /> class.
        /// </summary>
        public CommonTextBox()
        {
            // Runs after the base rollback handler, so validation sees the text that was accepted.
            // Without a VerifyMethod, IsError keeps its previous value.
            this.TextChanged += this.OnTextChanged;
        }
        #endregion

        #region Methods

        /// <summary>
        /// 格式化文本输入框.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="textChangedEventArgs">The text changed event args.</param>
        private void OnTextChanged(object sender, TextChangedEventArgs textChangedEventArgs)
        {
            if (VerifyMethod != null)
            {
                this.IsError = !this.VerifyMethod.CheckValidation(this.Text.Trim());
            }
        }
        #endregion
    }
}
