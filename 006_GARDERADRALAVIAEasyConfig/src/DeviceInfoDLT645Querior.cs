/*
 * Fills device model and device information over the DLT645 channel of a CommService. Requests go
 * one at a time through DLT645CommService, with a pause of ModbusFrameInterval after each one so
 * consecutive frames are spaced out. The protocol name is a fixed string, not read from the
 * device. Overloads taking a DeviceQueryInfo throw NotSupportedException.
 */
using System;
using System.Threading;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class DeviceInfoDLT645Querior: DeviceInfoQuerior
    {
        private readonly CommService _service;
        public DeviceInfoDLT645Querior(CommService service)
        {
            _service = service;
        }

        /// <summary>
        /// Reads model, protocol version and software version in that order, each honoring the
        /// caller's token; SoftwareDate and SerialNumber are not queried and are set to empty
        /// strings.
        /// </summary>
        public override void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, CancellationToken token)
        {
            #region 读取型号

            model.Model = _service.DLT645CommService.ReadDeviceModel(token);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);

            #endregion

            #region 读取协议名称和协议版本号
            model.Protocol = "DLT645";
            model.ProtocolVersion = _service.DLT645CommService.ReadProtocolVersion(token);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            #endregion

            #region 装置版本号

            // The comm service is stored on deviceInfo before the version read, so it stays set
            // even if that read throws.
            deviceInfo.DevCommService = _service;
            deviceInfo.SoftwareVersion = _service.DLT645CommService.ReadSoftwareVersion(token);
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);

            #endregion

            #region 装置编译时间

            deviceInfo.SoftwareDate = "";
            #endregion

            #region  软件系列号

            deviceInfo.SerialNumber = "";

            #endregion

        }
        public override void ObtainDeviceInfo(DeviceModel model, DeviceInfo deviceInfo, DeviceQueryInfo queryInfo)
        {
            throw new NotSupportedException();
        }
        public override void ObtainModelInfo(DeviceModel model)
        {
            // Uses CancellationToken.None, so neither read can be cancelled, and sleeps only
            // between the two reads, not after the last.
            model.Model = _service.DLT645CommService.ReadDeviceModel(CancellationToken.None);
            model.Protocol = "DLT645";
            Thread.Sleep(AppConfig.CommSettings.ModbusFrameInterval);
            model.ProtocolVersion = _service.DLT645CommService.ReadProtocolVersion(CancellationToken.None);
        }

        public override void ObtainDeviceInfo(DeviceInfo deviceInfo, DeviceQueryInfo queryInfo)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// No serial number is read for this protocol; the result is an empty string whatever the
        /// arguments.
        /// </summary>
        public override void ObtianDeviceSerialNumber(string supportPackageId, SerialNumberRegInfo regInfo, DeviceInfo deviceInfo)
        {
            deviceInfo.SerialNumber = "";
        }
    }
}
