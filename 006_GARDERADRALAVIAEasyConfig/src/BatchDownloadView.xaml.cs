/*
 * Batch downloads the selected config groups to many devices over one link type. The constructor
 * gives the view model this window and the node Uri, shows the panel for the current link type,
 * and switches panels whenever the view model's CommEnum changes. During a download SetProcessing
 * locks the inputs, and VerifyGatewayDescription asks the user to accept the gateway that
 * answered. The Check* methods all end in NoError over a set of text boxes. Some of them chain a
 * shared link-parameter check with their own device id boxes using &&.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Batch download of the selected config groups to many devices. The Check* methods return
    /// true when the fields that the link type needs hold no error.
    /// </summary>
    internal partial class BatchDownloadView
    {
        public BatchDownloadView(Uri nodeUri)
        {
            InitializeComponent();
            Owner = WorkbenchSingleton.MainWindow;
            // InitializeComponent must run before this and before ShowCommPanel, because the
            // panels and boxes they use come from the XAML.
            var viewModel = new BatchDownloadViewModel(this, nodeUri);
            DataContext = viewModel;
            // Only the panel of the chosen link type is shown, and it follows the type as it
            // changes.
            ShowCommPanel(viewModel.CommData.CommEnum);
            // Only CommEnum changes matter here; other property changes of the link data leave the
            // panels as they are.
            viewModel.CommData.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CommEnum")
                {
                    ShowCommPanel(viewModel.CommData.CommEnum);
                }
            };
        }

        /// <summary>A download is running; the inputs are locked until it ends.</summary>
        public bool IsProcessing { get; private set; }

        /// <summary>
        /// Locks or unlocks the inputs for a running download; while it is being cancelled the
        /// cancel button is locked as well.
        /// </summary>
        public void SetProcessing(bool isProcessing, bool isCancelling)
        {
            // IsProcessing and the input locks change together. The cancel button depends only on
            // isCancelling, so it stays usable while a download runs and is locked only once a
            // cancel is under way.
            IsProcessing = isProcessing;
            InputPanel.IsEnabled = !isProcessing;
            SelectView.IsEnabled = !isProcessing;
            ConfirmButton.IsEnabled = !isProcessing;
            CancelButton.IsEnabled = !isCancelling;
        }

        /// <summary>The rows selected in the device list.</summary>
        public IList CheckSelectDevice()
        {
            // Returns the device grid's SelectedItems as is; an empty list means no device was
            // chosen.
            return DeviceGrid.SelectedItems;
        }

        /// <summary>
        /// Asks the user to accept the gateway that answered; may be called from a worker thread.
        /// </summary>
        public bool VerifyGatewayDescription(string gatewayDescription)
        {
            // result starts false, so the method returns true only when the message box gave true.
            // Any other outcome, including null, counts as a refusal.
            bool? result = false;
            ThreadTransform.Invoke(this, () =>
            {
                result = PromptService.ShowMessageBox(this, Properties.Resources.Prompt_Info,
                    string.Format(Properties.Resources.ConfirmGatewayDescription, gatewayDescription),
                    MessageBoxButton.OKCancel, MessageImage.Information);
            });
            return result == true;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            this.SetWindowIconVisibility(false);
            base.OnSourceInitialized(e);
        }

        #region Single device

        public bool CheckSingleNetValidate()
        {
            return NoError(NetIp, NetPort, NetDeviceId);
        }

        public bool CheckSingleSerialValidate()
        {
            return NoError(SerialDeviceId);
        }

        public bool CheckSingleTcpRtuValidate()
        {
            return NoError(Ip1380, Port1380, DeviceId1380);
        }

        public bool CheckSingleRemoteRtuValidta()
        {
            return CheckRemoteRtuParam() && NoError(DeviceIdRcMqtt);
        }

        public bool CheckSingleQualatiaParam()
        {
            return CheckQualatiaParam() && NoError(DeviceIdQualatia);
        }

        /// <summary>
        /// This check adds no device id box to the shared socket bridge Modbus TCP fields.
        /// </summary>
        public bool CheckSingleSocketBridgeModbusTcpParam()
        {
            return CheckSocketBridgeModbusTcpParam();
        }

        public bool CheckSingleSocketBridgeRtuParam()
        {
            return CheckSocketBridgeRtuParam() && NoError(SocketBridgeRtuId);
        }

        #endregion

        #region Device ranges

        public bool CheckMultiNetValidate()
        {
            // A range of IP addresses shares one port and one device id. Only the start and end IP
            // boxes replace the single check's NetIp.
            return NoError(StartIpNet, EndIpNet, NetPort, NetDeviceId);
        }

        public bool CheckMultiSerialValidate()
        {
            // A serial range is a range of device ids only; no port or address box is checked
            // here.
            return NoError(StartDeviceIdSerial, EndDeviceIdSerial);
        }

        public bool CheckMultiTcpRtuValidate()
        {
            // The shared gateway IP and port are checked first, and && skips the id range when
            // they hold an error.
            return CheckTcpRtuParam() && NoError(StartDeviceId1380, EndDeviceId1380);
        }

        public bool CheckMultiRemoteRtuValidtate()
        {
            return CheckRemoteRtuParam() && NoError(StartDeviceIdRcMqtt, EndDeviceIdRcMqtt);
        }

        #endregion

        #region Link parameters shared by the devices

        public bool CheckNetParam()
        {
            return NoError(NetPort);
        }

        public bool CheckTcpRtuParam()
        {
            return NoError(Ip1380, Port1380);
        }

        public bool CheckRemoteRtuParam()
        {
            return NoError(ServerAddress, ServerPort, SmartGateClientId, UserName, Password, ChannelIndex);
        }

        public bool CheckQualatiaParam()
        {
            return NoError(PortQualatia, UserNameQualatia, PasswordQualatia);
        }

        public bool CheckSocketBridgeModbusTcpParam()
        {
            return NoError(SocketBridgeModbusTcpIp, SocketBridgeModbusTcpPort, SocketBridgeModbusTcpRegisterBytes);
        }

        public bool CheckSocketBridgeRtuParam()
        {
            return NoError(SocketBridgeRtuIp, SocketBridgeRtuPort, SocketBridgeRtuRegisterBytes);
        }

        #endregion

        private void ShowCommPanel(CommType type)
        {
            // Each panel's visibility is worked out on its own. Every link type appears in at most
            // one condition, so at most one panel shows, and a type named in none of them
            // collapses all the panels.
            NetPanel.Visibility = VisibleIf(type == CommType.ModbusTcp);
            SerialPanel.Visibility = VisibleIf(type == CommType.ModbusRtu || type == CommType.Infrared
                || type == CommType.UserDefined || type == CommType.Dlt645Rtu || type == CommType.Profibus
                || type == CommType.DevModelInHeaderWithFixedAddrModbusRtu);
            Panel1380.Visibility = VisibleIf(type == CommType.TcpRtu || type == CommType.Dlt645TcpRtu);
            RcMqttPanel.Visibility = VisibleIf(type == CommType.RemoteRtu || type == CommType.Dlt645RemoteRtu
                || type == CommType.RcMqtt350Modbus || type == CommType.PqMqttModbusTcp);
            QualatiaPanel.Visibility = VisibleIf(type == CommType.QualatiaRtu);
            SocketBridgeModbusTcpPanel.Visibility = VisibleIf(type == CommType.SocketBridgeModbusTcp);
            SocketBridgeRtuPanel.Visibility = VisibleIf(type == CommType.SocketBridgeRtu);
        }

        private static Visibility VisibleIf(bool visible)
        {
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private static bool NoError(params CommonTextBox[] boxes)
        {
            // A null box counts as an error, so a check fails instead of throwing. With no boxes
            // passed, All returns true.
            return boxes.All(box => box != null && !box.IsError);
        }
    }
}
