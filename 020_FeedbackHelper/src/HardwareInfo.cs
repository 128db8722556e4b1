/*
 * Builds short text summaries of the processor, installed memory and ready drives from WMI queries
 * and the drive list. Each method catches any failure and returns an empty string, so callers can
 * drop the line.
 */
using System;
using System.IO;
using System.Management;
using System.Text;

namespace FeedbackHelper
{
    /// <summary>
    /// 硬件信息
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// 获取CPU信息
        /// </summary>
        public static string CpuInfo()
        {
            // Only the first Win32_Processor row is used because of the break, giving text such as
            // "处理器:<name>;". When no rows come back, an empty string is returned.
            try
            {
                var cpuInfo = new StringBuilder();
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor"); //WMI搜索,查询关于处理器的信息
                var managementObjects = searcher.Get();
                foreach (var queryObj in managementObjects)
                {
                    cpuInfo.Append("处理器:" + queryObj["Name"] + ";");
                    break;
                }
                return cpuInfo.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// 获取内存信息
        /// </summary>
        public static string MemoryInfo()
        {
            try
            {
                var cpuInfo = new StringBuilder();
                // Capacity is in bytes and is summed over all memory modules. Two 8 GiB modules
                // give 17,179,869,184 bytes, printed as 16384MB; with no rows the result is
                // "0MB;".
                long physicalMemory = 0;
                var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMemory");
                var managementObjects = searcher.Get();
                foreach (var queryObj in managementObjects)
                {
                    physicalMemory += Convert.ToInt64(queryObj["Capacity"]);
                }
                cpuInfo.Append(@"总物理内存:");
                cpuInfo.Append(physicalMemory / 1024 / 1024 + "MB;");
                return cpuInfo.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// 获取硬盘信息(在取一些盘比如光驱可能会有错误，所以尽量catch之后根据情况处理)
        /// </summary>
        public static string HardDiskInfo()
        {
            try
            {
                var usableDrives = DriveInfo.GetDrives();//获取计算机上所有可用的盘符(一般只有硬盘才有必要检查).
                var driveInfoBuilder = new StringBuilder();
                for (int index = 0; index < usableDrives.Length; index++)
                {
                    // Drives that are not ready, such as an empty optical drive, are skipped,
                    // since reading their sizes would throw.
                    if (usableDrives[index].IsReady)//防止光驱存在但是无光盘。
                    {
                        // Sizes become megabytes. For example, a 100 GiB drive with 25 GiB free
                        // gives totalSize 102400 and freeSpace 25600, printed as
                        // "C:格式NTFS，总容量102400MB，25.00%可用".
                        var totalSize = usableDrives[index].TotalSize / 1024.0 / 1024.0;//总容量
                        var freeSpace = usableDrives[index].TotalFreeSpace / 1024.0 / 1024.0;//可用空间大小
                        // Name[0] is the drive letter. A newline follows every entry except the
                        // drive at the array's last index.
                        driveInfoBuilder.AppendFormat("{0}:格式{1}，总容量{2}MB，{3}%可用{4}", usableDrives[index].Name[0],
                            usableDrives[index].DriveFormat, (long)totalSize, String.Format("{0:F2}", freeSpace / totalSize * 100), index == usableDrives.Length - 1 ? "" : "\n");
                    }
                }
                return driveInfoBuilder.ToString();
            }
            catch
            {
                return String.Empty;
            }
        }
    }
}
