using System.Windows;

namespace ExtensionMangerUI
{
    /// <summary>
    /// Class containing extension meothods to set up custom
    /// data needed for the window to set up the others
    /// </summary>
    public static class ControlExtensionMethods
    {
        /// <summary>
        /// Sets up the startup location to be centered
        /// using owner.
        /// </summary>
        /// <param name="win"></param>
        public static void SetWindowStartLocationCenterOwner(this Window win)
        {
            try
            {
                // Accessing MainWindow can fail, for example when called off the UI thread. The
                // owner is then left unset, but the centring mode is still applied.
                win.Owner = Application.Current.MainWindow;
            }
            catch { }
            // With no owner, CenterOwner behaves like Manual placement in WPF.
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        /// <summary>
        /// Sets up the startup location to be centered
        /// using owner.
        /// </summary>
        /// <param name="win"></param>
        /// <param name="ownerWin"></param>
        public static void SetWindowStartLocationCenterOwner(this Window win, Window ownerWin)
        {
            // A window cannot own itself, and passing null clears the owner.
            win.Owner = ownerWin;
            win.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

    }
}
