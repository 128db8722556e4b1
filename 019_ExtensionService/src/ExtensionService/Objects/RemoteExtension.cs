/*
 * Describes an extension offered for download, identified by name and an expected MD5.
 * GetRemoteExtension downloads it to a temporary file and records that path in OrignalPath only if
 * the file's MD5 matches the expected value.
 */
namespace ExtensionService.Objects
{
    using System;

    using ExtensionService.Entity;
    using ExtensionService.Physical;
    using ExtensionService.Util;
    using ExtensionService.ExtensionsException;

    public class RemoteExtension : ExtensionObject
    {
        public string ExtensionName { get; set; }
        private int _size;
        private string _md5;

        public RemoteExtension(string name, int size, string md5)
        {
            ExtensionName = name;
            _size = size;
            _md5 = md5;
        }

        public void GetRemoteExtension()
        {
            string tmpPath = PhysicalIO.Download(this.ExtensionName);
            string md5 = FileHelper.FetchMd5(tmpPath);
            // The comparison ignores case, so digests that differ only in letter case still match.
            // On a mismatch the downloaded file is deleted before the exception is thrown, and
            // OrignalPath keeps its previous value.
            if (String.Compare(_md5,md5,true) != 0)
            {
                FileSystemHelper.DeleteFile(tmpPath);
                throw new ExtensionException(ExceptionType.kExtensionValidateMD5Fail, "");
            }
            this.OrignalPath = tmpPath;
        }
    }
}
