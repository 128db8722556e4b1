using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.EasyConfig.Src.UI.View.Dialog.DLT645;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Opens the DLT645 time broadcast window (Tools › DLT645 in the main .addin).
    /// </summary>
    public class TimeBroadcasting645Command : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing TimeBroadcasting645Command...");

            TimeBroadcasting645 view = new TimeBroadcasting645();
            view.ShowDialog();
        }
    }

    /// <summary>
    /// Opens the DLT645 freeze broadcast window.
    /// </summary>
    public class FreezeBroadcasting645Command : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing FreezeBroadcasting645Command...");

            FreezeBroadcasting645 view = new FreezeBroadcasting645();
            view.ShowDialog();
        }
    }

    /// <summary>
    /// Opens the window that reads or writes a DLT645 communication address.
    /// </summary>
    public class AddressSetting645Command : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing AddressSetting645Command...");

            AddressSetting645 view = new AddressSetting645();
            view.ShowDialog();
        }
    }

    /// <summary>
    /// Opens the DLT645 batch read window.
    /// </summary>
    public class BatchRead645Command : AbstractMenuCommand
    {
        public override void Run()
        {
            LoggingService.Info("Executing BatchRead645Command...");

            BatchRead645 view = new BatchRead645();
            view.ShowDialog();
        }
    }
}
