/*
 * Contract for something addressed by a Uri that can be moved onto another UriHost through
 * Relocate.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    public interface IDeviceResource
    {
        Uri Uri { get; }
        void Relocate(UriHost newHost);
    }
}
