/*
 * Holds one process-wide log accessor and serializes Write and Clear on a shared lock, so a block
 * write and a reset cannot interleave.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System.IO;
    using System.Threading;

    internal static class CommLogFileManager
    {
        private static readonly object FileAccessorLock = new object();

        private static readonly CommLogFileAccessor FileAccessor =
            new CommLogFileAccessor(Path.Combine(AppConfig.AppDataPath, "CommDebugLog.txt"));

        public static void Write(string content)
        {
            var currentDefaultCulture = Thread.CurrentThread.CurrentCulture;
            var currentDefaultUiCulture = Thread.CurrentThread.CurrentUICulture;

            lock (FileAccessorLock)
            {
                FileAccessor.Write(content);
            }
        }

        public static void Clear()
        {
            lock (FileAccessorLock)
            {
                FileAccessor.Clear();
            }
        }

        public static void Export(string filePath, CancellationToken token)
        {
            // Export runs outside the lock, so writes can continue while blocks are being read
            // out.
            FileAccessor.Export(filePath, token);
        }
    }
}
