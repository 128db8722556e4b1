/*
 * Declares wave-related queries on a support package. Each is keyed by package id and, for most, a
 * data type. They list wave files, give Modbus transfer info, and parse trigger time, basic info
 * and sample data from a WaveData.
 */
using System;
using System.Collections.Generic;
using GARDERA.DRALAVIA.SupportPackage.Interface;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 支持包波形相关接口接口
    /// </summary>
    public interface ISupportPackageWave
    {
        IList<WaveFile> QueryWaveFileInfo(string supportPackageId, string dataType);

        WaveDataModbusTransferInfo QueryWaveFileModbusInfo(string supportPackageId, string dataType);

        /// <summary>
        /// The result is nullable, so callers must handle a missing trigger time.
        /// </summary>
        DateTime? ParseWaveTriggerTime(string supportPackageId, string dataType, WaveData waveData);

        void ParseWaveBasicInfo(string supportPackageId, string dataType, WaveData waveData, WaveFile waveFile);

        /// <summary>
        /// Three parsers share one signature, and the caller chooses which one to invoke.
        /// </summary>
        WaveFileData ParseWaveData(string supportPackageId, string dataType, WaveData waveData);
        WaveFileData ParseStandardWaveData(string supportPackageId, string dataType, WaveData waveData);
        WaveFileData Parse350A2WaveData(string supportPackageId, string dataType, WaveData waveData);

        string ObtainWaveStoredMode(string supportPackageId);

        WaveFileModbusTransferInfo QueryWaveStoredFileModbusInfo(string supportPackageId, string dataType);
    }
}
