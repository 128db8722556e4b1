using System.Windows;
using System.Net.NetworkInformation;

using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.ZENRIREX.Framework.Protocol;
using GARDERA.ZENRIREX.Framework;
using GARDERA.DRALAVIA.BatchASCUDownload2.Core;
using GARDERA.DRALAVIA.BatchMultyDownload;
using GARDERA.DRALAVIA.BatchAscuDownload;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.DLT645;
using GARDERA.ZENRIREX.Profibus;
using GARDERA.DRALAVIA.FixedHeaderModbus;
using System.Net.Sockets;
using GARDERA.DRALAVIA.EasyConfig.Download.GPRS;
using System.Security.Cryptography.X509Certificates;
using GARDERA.DRALAVIA.EasyConfig.Confirm;
using GARDERA.DRALAVIA.EasyConfig.Download.Communication;
using System.Security.Permissions;
using GARDERA.DRALAVIA.BatchASCU;
using GARDERA.DRALAVIA.EasyConfig.Download.Usb;
using GARDERA.DRALAVIA.BatchDev645;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// Pairs the display text for a communication choice with its CommType value.
    /// </summary>
    public class CommInfo
    {
        public CommInfo(string text, CommType type)
        {
            CommTypeStr = text;
            CommTypeEnum = type;
        }

        public string CommTypeStr { get; private set; }

        public CommType CommTypeEnum { get; private set; }
    }
}
