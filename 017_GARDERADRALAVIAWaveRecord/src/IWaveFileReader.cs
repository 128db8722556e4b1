/*
 * Declares a cancellable reader that fills in details for a list of wave files and exports one of
 * those files to a path, with progress notification.
 */
namespace GARDERA.DRALAVIA.WaveRecord
{
    using System.Collections.Generic;
    using System.Threading;
    using global::GARDERA.DRALAVIA.EasyConfig;
    using GARDERA.DRALAVIA.EasyConfig;

    public interface IWaveFileReader : INotifyProgress
    {
        void ObtainWaveInfo(IList<WaveFile> waveFiles, CancellationToken token);

        void ExportWaveToFile(WaveFile waveFile, string exportPath, CancellationToken token);
    }
}
