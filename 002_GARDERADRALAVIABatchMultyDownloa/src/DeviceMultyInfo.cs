/*
 * Per-device record that pairs a communication ID and serial number with the device's model and
 * its cell values.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.BatchMultyDownload
{
    public class DeviceMultyInfo
    {
        public byte CommId { get; set; }

        public ulong SerialNumber { get; set; }

        internal DeviceModel Model { get; set; }

        internal List<CellMessage> ParamSettings { get; set; }
    }
}
