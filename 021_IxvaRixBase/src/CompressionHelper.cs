/*
 * Builds and unpacks zip archives through the Ionic.Zip library, reading and writing entry names
 * with the system's default code page. The single-file and directory methods first try to remove
 * the target archive, and the directory path recurses so each file keeps its folder below the
 * chosen root. Every method sets 1 MiB (1048576-byte) I/O and codec buffers before the archive is
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Ionic.Zip;

namespace IxvaRix.Base
{
    public static class CompressionHelper
    {
        public static void Compress(string file, string zipFile)
        {
            FileSystemHelper.DeleteFile(zipFile);
            using (ZipFile zip = new ZipFile(zipFile, Encoding.Default))
            {
                // An empty directory path puts the file at the archive root, so the entry name is
                // just the file name.
                zip.AddFile(file, "");
                zip.BufferSize = 1048576;
                zip.CodecBufferSize = 1048576;
                zip.Save();
            }
        }

        public static void Compress(List<string> files, string zipFile)
        {
            using (ZipFile zip = new ZipFile(zipFile, Encoding.Default))
            {
                foreach (var file in files)
                {
                    zip.AddFile(file, "");
                }
                zip.BufferSize = 1048576;
                zip.CodecBufferSize = 1048576;
                zip.Save();
            }
        }

        public static void CompressDirectory(string directory, string zipFile)
        {
            FileSystemHelper.DeleteFile(zipFile);
            // If the file still exists after the delete attempt, the method stops with an
            // exception and does not write an archive.
            if (File.Exists(zipFile))
            {
                throw new Exception(string.Format("文件 '{0}' 无法访问", zipFile));
            }
            using (ZipFile zip = new ZipFile(zipFile, Encoding.Default))
            {
                ZipFile zipRef = zip;
                _addDirectories(ref zipRef, directory, directory);

                zip.BufferSize = 1048576;
                zip.CodecBufferSize = 1048576;
                zip.Save();
            }
        }

        /// <summary>
        /// Walks one directory level, adds its files under their path relative to rootPath, then
        /// recurses into each subdirectory. A directory with no files and no subdirectories is
        /// added as its own entry, since otherwise no entry would record it in the archive.
        /// </summary>
        private static void _addDirectories(ref ZipFile zip, string directory, string rootPath)
        {
            string[] files = Directory.GetFiles(directory);
            string[] directories = Directory.GetDirectories(directory);

            if (files.Length == 0 && directories.Length == 0)
            {
                zip.AddDirectory(directory, FileSystemHelper.GetRelativePath(directory, rootPath));
            }
            foreach (string file in files)
            {
                zip.AddFile(file, FileSystemHelper.GetRelativePath(Path.GetDirectoryName(file), rootPath));
            }
            foreach (string d in directories)
            {
                _addDirectories(ref zip, d, rootPath);
            }
        }

        /// <summary>
        /// Copying the source into a fresh temp folder under innerFileName makes that the entry
        /// name inside the archive, so a file can be packed under another name without renaming the
        /// original.
        /// </summary>
        public static void Compress(string oldFile, string innerFileName, string path)
        {
             //创建临时目录以纠正压缩文件内目录
            string tempDirectory = FileSystemHelper.GetTempPath();
            string innerPath = Path.Combine(tempDirectory, innerFileName);
            //复制原文件到临时目录
            File.Copy(oldFile, innerPath, true);
            //压缩
            Compress(innerPath, path);
            //删除临时目录
            FileSystemHelper.DirectoryDelete(tempDirectory);
        }

        public static void Decompress(string zipFile, string path)
        {
            string zipToUnpack = zipFile;
            ReadOptions ro = new ReadOptions();
            ro.Encoding = Encoding.Default;
            using (ZipFile zip = ZipFile.Read(zipToUnpack, ro))
            {
                // Files that already exist under path are overwritten without prompting.
                zip.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
                zip.BufferSize = 1048576;
                zip.CodecBufferSize = 1048576;
                zip.Save();
            }
        }
    }
}
