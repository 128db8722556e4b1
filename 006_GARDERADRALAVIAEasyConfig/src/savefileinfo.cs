/*
 * Holds a file's URI, path and details text. The parameterless constructor leaves the URI null and
 * both strings empty rather than null.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
  /// <summary>
  /// 保存文件信息类
  /// </summary>
  public class SaveFileInfo
  {
    public Uri FileUri { get; set; }
    public string FilePath { get; set; }
    public string FileDetails { get; set; }
    public SaveFileInfo()
    {
      FileUri = null;
      FilePath = "";
      FileDetails = "";
    }
    public SaveFileInfo(Uri fileUri, string path, string details)
    {
      FileUri = fileUri;
      FilePath = path;
      FileDetails = details;
    }
  }
}
