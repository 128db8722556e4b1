namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    /// <summary>
    /// cfg或dat文件中的一个采样（ASCII或二进制）
    /// </summary>
    public interface ISamData
    {
    }
}
