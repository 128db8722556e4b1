/*
 * Common base for the text verifiers: subclasses implement CheckValidation and can route watched
 * value changes through ValueChanged to PropertyChanged.
 */
using System;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public abstract class BaseVerify : DependencyObject
    {
        public abstract bool CheckValidation(string content);

        #region ValueChanged

        /// <summary>
        /// 属性值改变事件
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// 当监听属性值改变时，触发此事件
        /// </summary>
        /// <param name="component">被监听属性所属的组件</param>
        /// <param name="e">属性值改变时，传递的事件参数</param>
        protected void ValueChanged(object component, EventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Handlers always get this verifier as sender and null arguments, so they learn
                // only that something changed, not what.
                PropertyChanged(this, null);
            }
        }
        #endregion
    }
}
