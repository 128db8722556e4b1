/*
 * Declares a cancellable reader that first fills in details for a list of wave files and then
 * reads one file into parsed wave data, with progress notification.
 */
namespace GARDERA.DRALAVIA.WaveRecord
{
    using System.Collections.Generic;
    using System.Threading;
    using global::GARDERA.DRALAVIA.EasyConfig;
    using GARDERA.DRALAVIA.EasyConfig;

    public interface IWaveDataReader : INotifyProgress
    {
        void ObtainWaveInfo(IList<WaveFile> waveFiles, CancellationToken token);

        WaveFileData ReadWaveData(WaveFile waveFile, CancellationToken token);
    }
}
