/*
 * Directory and file helpers. The copy is recursive, and the delete helpers ignore missing
 * targets; only DirectoryClearAndDelete also swallows IO and access errors.
 */
namespace ExtensionService.Util
{
    using System.IO;

    /// <summary>
    /// 目录与文件的复制、删除
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// 把源目录的内容复制到目标目录下名为newDirName的目录中
        /// </summary>
        public static void DirectoryCopy(string sourceDir, string destParentDir, bool overwrite, string newDirName)
        {
            // The copy lands in a new folder under destParentDir, not in destParentDir itself. For
            // example, source C:\a, parent D:\b and newDirName c give D:\b\c holding the contents
            // of C:\a.
            string destDir = Path.Combine(destParentDir, newDirName);
            CopyContent(new DirectoryInfo(sourceDir), destDir, overwrite);
        }

        private static void CopyContent(DirectoryInfo source, string destDir, bool overwrite)
        {
            // CreateDirectory does nothing for an existing directory, so copying into an existing
            // tree merges. With overwrite false, CopyTo throws on the first file that already
            // exists, and files copied before it stay.
            Directory.CreateDirectory(destDir);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destDir, file.Name), overwrite);
            }

            foreach (DirectoryInfo subDir in source.GetDirectories())
            {
                // Each subdirectory recurses with the same overwrite flag, so the whole tree is
                // copied depth-first.
                CopyContent(subDir, Path.Combine(destDir, subDir.Name), overwrite);
            }
        }

        /// <summary>
        /// 删除目录及其内容
        /// </summary>
        public static void DirectoryDelete(string path)
        {
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
        }

        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// 清空目录，deleteSelf为true时连目录本身一起删除；失败时不抛出异常
        /// </summary>
        public static void DirectoryClearAndDelete(string path, bool deleteSelf)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
                {
                    return;
                }

                // With deleteSelf the whole tree goes at once. Otherwise the top-level files and
                // subtrees are removed but the directory itself stays.
                if (deleteSelf)
                {
                    Directory.Delete(path, true);
                    return;
                }

                foreach (string file in Directory.GetFiles(path))
                {
                    File.Delete(file);
                }

                foreach (string dir in Directory.GetDirectories(path))
                {
                    Directory.Delete(dir, true);
                }
            }
            catch (IOException)
            {
            }
            catch (System.UnauthorizedAccessException)
            {
            }
        }
    }
}
