namespace ExtensionService.Objects
{
    /// <summary>
    /// 从本地文件导入的扩展包
    /// </summary>
    public class ImportExtension : ExtensionObject
    {
    }
}
