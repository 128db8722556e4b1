/*
 * TransportMasterSetting bundles an MQTT client with one device's register writes, communication
 * ID and serial number. Rc350MqttCommService wraps one client. Start opens it unless it is already
 * open, Stop closes it, ignores any close error and drops the reference, and HasStarted reports
 * whether a client is held and open.
 */
using System.Collections.Generic;
using System.Threading;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class TransportMasterSetting
    {
        public RcMqtt350MultiClient CommClient { get; set; }

        public List<RegisterParam> RegisterParams { get; set; }

        public byte CommId { get; set; }

        public ulong SerialNumber { get; set; }
    }

    internal class Rc350MqttCommService
    {
        private RcMqtt350MultiClient _rcMqtt350Client;
        public Rc350MqttCommService(RcMqtt350MultiClient settings)
        {
            _rcMqtt350Client = settings;
        }

        public void Start()
        {
            if (_rcMqtt350Client != null && _rcMqtt350Client.IsOpen) return;
            _rcMqtt350Client.Open();
        }
        public void Start(CancellationToken token)
        {
            if (_rcMqtt350Client != null && _rcMqtt350Client.IsOpen) return;
            // Same as Start, but passes the token to Open so a pending open can be cancelled.
            _rcMqtt350Client.Open(token);
        }

        public void Stop()
        {
            if (_rcMqtt350Client != null)
            {
                try
                {
                    _rcMqtt350Client.Close();
                }
                catch
                {}
                // The reference is cleared even when Close throws, so HasStarted returns false
                // afterwards.
                _rcMqtt350Client = null;
            }
        }
        public bool HasStarted
        {
            get { return _rcMqtt350Client != null && _rcMqtt350Client.IsOpen; }
        }

    }
}
