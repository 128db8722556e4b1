/*
 * Holds a text paired with a CommType value; the constructor sets both and nothing can change them
 * afterwards, so each instance describes one fixed communication choice.
 */
using System.Windows;
using System.Net.NetworkInformation;

using GARDERA.ZENRIREX.Framework.Presentation;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Modbus;
using GARDERA.ZENRIREX.Profibus;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;

namespace GARDERA.DRALAVIA.EasyConfig
{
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
