/*
 * Static events announcing communication activity: each of SendData, ReceiveData and
 * ChangeDeviceInfo passes its matching event, with EventArgs.Empty, to EventNotifier.NotifyEvent,
 * so callers can signal data sent, data received or a changed connected device without holding an
 * instance.
 */
using System;
using GARDERA.ZENRIREX.Framework;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class CommStateService
    {
        public static event EventHandler CommDataSent;
        public static event EventHandler CommDataReceived;
        public static event EventHandler ConnectDeviceInfoChanged;

        public static void SendData()
        {
            EventNotifier.NotifyEvent(CommDataSent, EventArgs.Empty);
        }

        public static void ReceiveData()
        {
            EventNotifier.NotifyEvent(CommDataReceived, EventArgs.Empty);
        }

        public static void ChangeDeviceInfo()
        {
            EventNotifier.NotifyEvent(ConnectDeviceInfoChanged, EventArgs.Empty);
        }
    }
}
