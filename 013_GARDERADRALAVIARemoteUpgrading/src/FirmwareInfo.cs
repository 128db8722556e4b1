using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// A firmware package: a .zip holding "manifest.txt" and the firmware image. The manifest has
    /// "key=value" lines: DestinationVersion (e.g. v1.02.04), CompatibleDeviceVersions (the device
    /// versions it may be installed on, separated by ',') and Firmware (the image's entry name).
    /// The image is unpacked to a temporary file, which is what is sent.
    /// </summary>
    public class FirmwareInfo
    {
        public const string ManifestName = "manifest.txt";

        public FirmwareInfo(string path)
        {
            using (ZipArchive archive = ZipFile.OpenRead(path))
            {
                ZipArchiveEntry manifestEntry = archive.GetEntry(ManifestName);
                if (manifestEntry == null)
                {
                    throw new InvalidDataException(string.Format("{0} is missing from the firmware package.", ManifestName));
                }
                var manifest = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                using (var reader = new StreamReader(manifestEntry.Open()))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int separator = line.IndexOf('=');
                        if (separator > 0)
                        {
                            manifest[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                        }
                    }
                }

                DestinationVersion = ReadManifestValue(manifest, "DestinationVersion");
                CompatibleDeviceVersions = ReadManifestValue(manifest, "CompatibleDeviceVersions")
                    .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(v => v.Trim()).ToList();
                CompatibleDeviceVersionsDesc = string.Join(",", CompatibleDeviceVersions);

                string firmwareName = ReadManifestValue(manifest, "Firmware");
                ZipArchiveEntry firmwareEntry = archive.GetEntry(firmwareName);
                if (firmwareEntry == null)
                {
                    throw new InvalidDataException(string.Format("{0} is missing from the firmware package.", firmwareName));
                }
                string directory = Path.Combine(Path.GetTempPath(), "RemoteUpgrading", Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(directory);
                string firmwarePath = Path.Combine(directory, Path.GetFileName(firmwareName));
                firmwareEntry.ExtractToFile(firmwarePath);
                FileInfo = new FileInfo(firmwarePath);
            }
            Size = FileInfo.Length;
            Crc = Crc32.Compute(File.ReadAllBytes(FileInfo.FullName));
        }

        public string DestinationVersion { get; private set; }

        public List<string> CompatibleDeviceVersions { get; private set; }

        public string CompatibleDeviceVersionsDesc { get; private set; }

        /// <summary>
        /// The image's size in bytes.
        /// </summary>
        public long Size { get; private set; }

        /// <summary>
        /// CRC-32 of the image.
        /// </summary>
        public uint Crc { get; private set; }

        public FileInfo FileInfo { get; private set; }

        private static string ReadManifestValue(Dictionary<string, string> manifest, string key)
        {
            string value;
            if (!manifest.TryGetValue(key, out value) || value.Length == 0)
            {
                throw new InvalidDataException(string.Format("The firmware package's manifest has no {0}.", key));
            }
            return value;
        }
    }

    /// <summary>
    /// How the device takes the firmware: bytes per packet and the 1-based packet to send first.
    /// </summary>
    public class FirmwarePacketInfo
    {
        public FirmwarePacketInfo(uint packetSize, ushort startPacketNum)
        {
            PacketSize = packetSize;
            StartPacketNum = startPacketNum;
        }

        public uint PacketSize { get; private set; }

        public ushort StartPacketNum { get; private set; }
    }

    /// <summary>
    /// One packet of the firmware image.
    /// </summary>
    public class FirmwarePacketData
    {
        public ushort PacketTotalCount { get; set; }

        /// <summary>
        /// 1-based.
        /// </summary>
        public ushort PacketNum { get; set; }

        public uint PacketSize { get; set; }

        public byte[] PacketsData { get; set; }
    }

    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320), as the devices check the image.
    /// </summary>
    internal static class Crc32
    {
        public static uint Compute(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }
}
