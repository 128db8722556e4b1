/*
 * Base view model for dialogs with a confirm/cancel pair: it builds one command for each button
 * and wires them to three abstract hooks that each subclass fills in. The confirm command is gated
 * by CanConfirmExcute, so a subclass's validity check decides whether the bound button can run.
 */
using System.Windows;
using System.Windows.Input;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 所有对话框的基类
    /// </summary>
    public abstract class DialogBaseViewModel : BaseViewModel
    {
        /// <summary>
        /// 确定按钮和取消按钮
        /// </summary>
        private DelegateCommand _confirmCmd;
        private DelegateCommand _cancelCmd;

        public ICommand ConfirmCmd
        {
            get
            {
                return _confirmCmd;
            }
        }
        public ICommand CancelCmd
        {
            get
            {
                return _cancelCmd;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        protected DialogBaseViewModel()
        {
            // Only delegates to the abstract methods are created here; subclass code runs later,
            // when a bound button executes or asks whether it can execute.
            _confirmCmd = new DelegateCommand(Confirm, CanConfirmExcute);
            // No can-execute predicate is given, so cancel is never disabled by this command.
            _cancelCmd = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// 点击确定按钮，由子类完成具体的功能实现
        /// </summary>
        /// <param name="o"></param>
        protected abstract void Confirm(object o);

        /// <summary>
        /// 点击取消按钮，由子类完成具体的功能实现
        /// </summary>
        /// <param name="o"></param>
        protected abstract void Cancel(object o);

        /// <summary>
        /// 能否执行按钮的事件
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        protected abstract bool CanConfirmExcute(object o);

        /// <summary>
        /// Left empty, so dialog view models refresh nothing unless a subclass overrides it.
        /// </summary>
        public override void RefreshView()
        {
            
        }
    }
}
