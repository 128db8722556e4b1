/*
 * Holds the IP address, subnet mask and default gateway as plain strings, with no parsing or
 * checks; EthernetValidator is where the three are parsed and compared.
 */
using System;

namespace IxvaRix.Base
{
    /// <summary>
    /// 以太网信息
    /// </summary>
    [Serializable]
    public class EthernetBaseInfo
    {
        private string _ipAddr;
        private string _subMask;
        private string _gateWay;

        /// <summary>
        /// constructor
        /// </summary>
        public EthernetBaseInfo()
        {
            // The default constructor starts every field as an empty string rather than null.
            _ipAddr=String.Empty;
            _subMask=String.Empty;
            _gateWay=String.Empty;
        }
        public EthernetBaseInfo(string ip,string subMask,string geteWay)
        {
            // Values are stored exactly as given, including null or malformed text.
            _ipAddr = ip;
            _subMask = subMask;
            _gateWay = geteWay;
        }

        #region Properties: public

        /// <summary>
        /// ip地址
        /// </summary>
        public string IpAddr
        {
            get { return _ipAddr; }
            set { _ipAddr = value; }
        }

        /// <summary>
        /// 子网掩码
        /// </summary>
        public string SubMask
        {
            get { return _subMask; }
            set { _subMask = value; }
        }

        /// <summary>
        /// 默认网关
        /// </summary>
        public string GateWay
        {
            get { return _gateWay; }
            set { _gateWay = value; }
        }

        #endregion

    }
}
