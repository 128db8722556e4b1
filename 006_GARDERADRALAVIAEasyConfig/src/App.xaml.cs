/*
 * Application class whose constructor creates a named system mutex, asks for initial ownership of
 * it, and keeps it in a field.
 */
using System.Windows;
using System.Windows.Threading;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private Mutex _appMutex;

        public App()
        {
            _appMutex = new Mutex(true, "3E87A51A-74C9-41C0-8D88-721A9C4F43BB");
        }
    }
}
