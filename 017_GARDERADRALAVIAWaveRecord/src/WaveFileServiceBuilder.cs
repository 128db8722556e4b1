/*
 * Picks the wave file service for a device from its support package's storage mode: "FromFile" (an
 * exact, case-sensitive match) selects the stored-file service, and any other mode selects
 * WaveFileService.
 */
using GARDERA.DRALAVIA.EasyConfig;
namespace GARDERA.DRALAVIA.WaveRecord
{
    public class WaveFileServiceBuilder
    {
        public static WaveFileServiceBase Build(OnlineDevice device)
        {
            var service = BusinessInstanceCreator.Instance<ISupportPackageWave>();
            string recordType = service.ObtainWaveStoredMode(device.ModelInfo.SupportPackageId);
            if (recordType.Equals("FromFile"))
            {
                return new StoredFileWaveSerivce(device);
            }
            return new WaveFileService(device);
        }
    }
}
