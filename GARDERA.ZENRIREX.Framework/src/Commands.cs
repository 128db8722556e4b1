namespace GARDERA.ZENRIREX.Framework
{
    /// <summary>
    /// A command registered in an .addin file; the menu runs it when its item is clicked.
    /// </summary>
    public abstract class AbstractCommand
    {
        public abstract void Run();
    }

    /// <summary>
    /// A menu command; the menu item is enabled while <see cref="IsEnabled"/> is true.
    /// </summary>
    public abstract class AbstractMenuCommand : AbstractCommand
    {
        public virtual bool IsEnabled
        {
            get { return true; }
        }
    }

    /// <summary>
    /// A menu command whose item shows a check mark while <see cref="IsChecked"/> is true.
    /// </summary>
    public abstract class AbstractCheckableMenuCommand : AbstractMenuCommand
    {
        public virtual bool IsChecked
        {
            get { return false; }
        }
    }
}
