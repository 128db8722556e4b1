using System.Collections.Generic;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// One batch upgrade task: the broker link, the firmware package, the devices by serial number
    /// and the retry rules. Times are in milliseconds.
    /// </summary>
    public class UpgradingSettings
    {
        public UpgradingSettings()
        {
            CommSettings = new ClientSettings();
            DeviceSns = new List<string>();
            RebootTimeout = 60000;
            TimeoutRetryTimes = 3;
            UpgradingFailedRetryTimes = 3;
            UpgradingFailedRetryInterval = 10000;
        }

        public ClientSettings CommSettings { get; private set; }

        /// <summary>
        /// The devices' serial numbers; each is also the device's client id on the broker.
        /// </summary>
        public List<string> DeviceSns { get; private set; }

        /// <summary>
        /// The firmware package (.zip).
        /// </summary>
        public string FirmwarePath { get; set; }

        /// <summary>
        /// Upgrade even a device that already runs the package's version.
        /// </summary>
        public bool ForceUpgrading { get; set; }

        /// <summary>
        /// How long to wait for a device to restart before its version is read again.
        /// </summary>
        public int RebootTimeout { get; set; }

        /// <summary>
        /// How often a request that got no answer is sent again.
        /// </summary>
        public int TimeoutRetryTimes { get; set; }

        /// <summary>
        /// How often a failed upgrade of a device is started again.
        /// </summary>
        public int UpgradingFailedRetryTimes { get; set; }

        public int UpgradingFailedRetryInterval { get; set; }
    }
}
