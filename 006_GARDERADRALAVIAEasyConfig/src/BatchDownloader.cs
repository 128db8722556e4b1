/*
 * Writes groups of parameter configuration to devices as Modbus register writes and reports
 * progress per device through events. The static factories pick a downloader subclass from the
 * link kind; SerialBatchDownloader drives one shared link for many bus addresses. It starts the
 * link, raises ConnectionValidating so a handler can cancel, logs in and checks write authority,
 * then for each address verifies the device model and writes every frame group. The frames are
 * built once and reused for each device. A failure on one device is reported and the loop moves
 * on, while cancellation ends the whole batch; the finally block logs out, stops the link and
 * raises DownloadCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
	public abstract class BatchDownloader
	{
		# region 批量下载器

		/// <summary>
		/// 串口或者以太网直连(Modbus)
		/// </summary>
		public static BatchDownloader BuildBatchDownloader(CommService commService, IList<byte> deviceIds)
		{
			return new SerialBatchDownloader(commService, deviceIds);
		}

		/// <summary>
		/// 网关连接
		/// </summary>
		public static BatchDownloader BuildBatchDownloader(IList<CommService> commServices)
		{
			return new ParallelBatchDownloader(commServices);
		}

		/// <summary>
		/// 645线直连
		/// </summary>
		public static BatchDownloader BuildBatchDownloader(CommService commService, IList<UInt64> deviceIds)
		{
			return new DLT645BatchDownloader(commService, deviceIds);
		}

		#endregion

		/// <summary>
		/// Created in the constructor with this instance as owner; every event below is raised
		/// through it rather than invoked directly.
		/// </summary>
		private readonly EventNotifier _notifier;

		public event EventHandler<ConnectionValidatingEventArgs> ConnectionValidating;
		public event EventHandler<ProgressEventArgs> ProgressChanged;
		public event EventHandler DownloadCompleted;

		protected BatchDownloader()
		{
			_notifier = new EventNotifier(this);
		}

		# region 虚方法

		public abstract void DownloadConfigs(DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups, CancellationToken token);

		# endregion

		# region DeviceModel

		protected DeviceModel BuildDeviceModel(DeviceModelInfo modelInfo)
		{
			DeviceModel item = new DeviceModel
			{
				Model = modelInfo.Model,
				Protocol = modelInfo.Protocol,
				ProtocolVersion = modelInfo.ProtocolVersion,
			};
			return item;
		}

		#endregion

		#region ModbusFrameGroup

		protected List<ModbusFrameGroup> GenerateModbusFrames(DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups)
		{
			ModbusRegBuilder builder = new ModbusRegBuilder(modelInfo.SupportPackageId);
			List<ModbusFrameGroup> frameGroups = new List<ModbusFrameGroup>();
			foreach (ParamConfigGroup configGroup in configGroups)
			{
				// The group path is its Uri made relative to a Uri built from that Uri's host, and
				// it becomes the first argument of ModbusFrameGroup.
				Uri relativeUri = new Uri(configGroup.Uri.Host);
				string relativePath = relativeUri.MakeRelativeUri(configGroup.Uri).ToString();
				var item = new ModbusFrameGroup(
					relativePath,
					builder.BuildWritingConfigGroupRegs(configGroup.ParameterConfigData));
				// Only groups with a multi-circuit type carry an alternate address, which
				// DownloadFrameGroup later uses to redirect the writes.
				if (!string.IsNullOrEmpty(configGroup.MultiCircuitType))
				{
					item.MultiCircuitType = configGroup.MultiCircuitType;
					item.MultiCircuitAddress = configGroup.MultiCircuitAddress;
				}
				frameGroups.Add(item);
			}
			return frameGroups;
		}

		#endregion

		# region 操作方法

		protected void VerifyDeviceModel(CommService commService, DeviceModel deviceModel)
		{
			DeviceModel modelFromDevice = new DeviceModel();
			DeviceInfoQuerior querior = DeviceInfoQuerior.BuildQuerior(commService);
			querior.ObtainModelInfo(modelFromDevice);

			// The checks run in order (device type, then protocol, then protocol version), and the
			// first mismatch throws a DevCommException naming the expected value from deviceModel.
			if (!AdvancedConfigManager.DevTypeMatchConfig.DevTypeMatches(deviceModel.Model, modelFromDevice.Model))
				throw new DevCommException(
					string.Format(Resources.Exception_DeviceTypeNotMatch, deviceModel.Model));
			if (modelFromDevice.Protocol != deviceModel.Protocol)
				throw new DevCommException(
					string.Format(Resources.Exception_ProtocolTypeNotMatch, deviceModel.Protocol));
			if (!modelFromDevice.IsVersionCompatible(deviceModel.ProtocolVersion))
				throw new DevCommException(
					string.Format(Resources.Exception_ProtocolVersionNotCompatible, deviceModel.ProtocolVersion));
		}

		protected void DownloadConfigsToDevice(string id, CommService commService, IList<ModbusFrameGroup> frameGroups, CancellationToken token)
		{
			// The total frame count over all groups is the denominator for progress; for groups of
			// 4, 4 and 2 frames the reports read 40, 80 and 100, and integer division truncates,
			// so 1 of 3 frames reports 33.
			int grandTotalCount = 0;
			foreach (var frameGroup in frameGroups)
				grandTotalCount += frameGroup.Frames.Count;

			int count = 0;
			foreach (var frameGroup in frameGroups)
			{
				// The start message is sent only once, before the first group. MQTT gateway links
				// report under their client id or serial number instead of the id passed in.
				if (count == 0)
				{
					if (commService is Rc350MqttCommService)
					{
						var rc350Service = (Rc350MqttCommService) commService;
						NotifyProgressChanged(rc350Service.MqSettings.SmartGateClientId, 0, Resources.DownloadStart);
					}
					else if (commService is PqMqttCommService)
					{
						var rc350Service = (PqMqttCommService)commService;
						NotifyProgressChanged(rc350Service.SerialNumber, 0, Resources.DownloadStart);
					}
					else
					{
						NotifyProgressChanged(id, 0, Resources.DownloadStart);
					}
				}
				DownloadFrameGroup(commService.RegCommService, frameGroup, token);
				count += frameGroup.Frames.Count;

				if (commService is Rc350MqttCommService)
				{
					var rc350Service = (Rc350MqttCommService) commService;
					NotifyProgressChanged(rc350Service.MqSettings.SmartGateClientId, count*100/grandTotalCount, frameGroup.GroupDesc);
				}
				else if (commService is PqMqttCommService)
				{
					var rc350Service = (PqMqttCommService) commService;
					NotifyProgressChanged(rc350Service.SerialNumber, count*100/grandTotalCount, frameGroup.GroupDesc);
				}
				else
				{
					NotifyProgressChanged(id, count * 100 / grandTotalCount, frameGroup.GroupDesc);
				}
				
			}
		}

		/// <summary>
		/// The device address is saved, switched to the multi-circuit address for the group's
		/// writes, and restored after the last frame.
		/// </summary>
		private static void DownloadFrameGroup(RegisterCommService regCommService, ModbusFrameGroup frameGroup, CancellationToken token)
		{
			byte deviceId = regCommService.DeviceId;
			if (!string.IsNullOrEmpty(frameGroup.MultiCircuitType))
			{
				regCommService.DeviceId = (byte) frameGroup.MultiCircuitAddress;
			}
			for (int frameIndex = 0; frameIndex < frameGroup.Frames.Count; frameIndex++)
			{
				// Cancellation is checked before each frame, so it takes effect between writes;
				// the 100 ms pause means a group of n frames takes at least n times 100 ms.
				token.ThrowIfCancellationRequested();
				regCommService.WriteRegisters(frameGroup.Frames[frameIndex]);
				Thread.Sleep(100);
			}
			regCommService.DeviceId = deviceId;
		}

		/// <summary>
		/// Builds "link:address", such as "COM3:5" on a serial port or "gateway:5" behind a remote
		/// gateway; other link types give the address alone.
		/// </summary>
		protected string BuildDeviceId(CommService commService)
		{
			if (commService is SocketBridgeCommService)
			{
				var socketBridgeService = (SocketBridgeCommService)commService;
				return string.Format(
						"{0}:{1}",
						socketBridgeService.RegistrationCode,
						socketBridgeService.RegCommService.DeviceId);
			}
			if (commService is TcpCommService)
			{
				var tcpService = (TcpCommService)commService;
				return string.Format(
						"{0}:{1}",
						tcpService.Settings.IpAddr,
						tcpService.RegCommService.DeviceId);
			}
			if (commService is SerialCommService)
			{
				var serialService = (SerialCommService)commService;
				return string.Format(
						"{0}:{1}",
						serialService.Settings.PortName,
						serialService.RegCommService.DeviceId);
			}
			if (commService is QualatiaCommService)
			{
				var qualatiaService = (QualatiaCommService)commService;
				return string.Format(
						"{0}:{1}",
						qualatiaService.ConnectedDeviceId,
						qualatiaService.RegCommService.DeviceId);
			}
			if (commService is RcMqttCommService)
			{
				var rcMqttService = (RcMqttCommService) commService;
				return string.Format(
					"{0}:{1}",
					rcMqttService.Settings.SmartGateClientId,
					rcMqttService.RegCommService.DeviceId);
			}
			// Links not matched above give the bare address, for example "5".
			return commService.RegCommService.DeviceId.ToString();
		}

		protected void VerifyConnection(CommService commService)
		{
			// A handler cancels the download by setting Cancel; the resulting
			// OperationCanceledException propagates to the caller's error handling.
			ConnectionValidatingEventArgs args = new ConnectionValidatingEventArgs(commService);
			_notifier.Notify(this.ConnectionValidating, args);
			if (args.Cancel)
				throw new OperationCanceledException();
		}

		protected void VerifyAuthority(SessionManager sessionManager)
		{
			// Writing configuration needs the WriteConfig authority in the logged-in session;
			// otherwise a UserManagementException is thrown.
			if (!sessionManager.HasAuthority(AuthorityOnDevice.WriteConfig))
				throw new UserManagementException(Resources.Unauthorized);
		}
		# endregion

		# region 通知
		protected void NotifyProgressChanged(string id, int progress, string description)
		{
			_notifier.Notify(this.ProgressChanged, new ProgressEventArgs(id, progress, description));
		}

		protected void NotifyError(string id, Exception ex)
		{
			// Errors go out through ProgressChanged as well, as a ProgressEventArgs built from the
			// exception, not through a separate event.
			_notifier.Notify(this.ProgressChanged, new ProgressEventArgs(id, ex));
		}

		protected void NotifyCompleted()
		{
			_notifier.Notify(this.DownloadCompleted, EventArgs.Empty);
		}

		# endregion
	}

	/// <summary>
	/// 单串口下载器
	/// </summary>
	public class SerialBatchDownloader:BatchDownloader
	{
		/// <summary>
		/// One link is shared by all devices; only its register address changes between them.
		/// </summary>
		private readonly CommService _commService;
		private readonly IList<byte> _deviceIds;

		public SerialBatchDownloader(CommService commService, IList<byte> deviceIds)
		{
			_commService = commService;
			_deviceIds = deviceIds;
		}


		public override void DownloadConfigs(DeviceModelInfo modelInfo, IList<ParamConfigGroup> configGroups, CancellationToken token)
		{
			// With no addresses, the method returns without starting the link and without raising
			// DownloadCompleted.
			if (_deviceIds == null || _deviceIds.Count <= 0) return;

			// 设置第一个设备地址，便于连接时联系设备确认连接是否正确。
			_commService.RegCommService.DeviceId = _deviceIds.First();
			// The id is set before the try block so that a failure in setup is still reported
			// under the first device's id.
			string id = BuildDeviceId(_commService);

			SessionManager sessionManager = SessionManager.BuildSessionManager(_commService, modelInfo);
			try
			{
				var deviceModel = BuildDeviceModel(modelInfo);

				// Frames are generated once, before the link starts, and are reused unchanged for
				// every address.
				var frameGroups = GenerateModbusFrames(modelInfo, configGroups);

				_commService.Start(token);
				VerifyConnection(_commService);

				sessionManager.LogIn();
				VerifyAuthority(sessionManager);

				foreach (byte deviceId in _deviceIds)
				{
					// 由于所有设备都在同一根连接线上，连接时间只按一个设备计算
					_commService.RegCommService.DeviceId = deviceId;

					// The id is rebuilt after the address changes, so progress and errors name the
					// current device.
					id = BuildDeviceId(_commService);
					try
					{
						token.ThrowIfCancellationRequested();
						VerifyDeviceModel(_commService, deviceModel);
						token.ThrowIfCancellationRequested();
						DownloadConfigsToDevice(id, _commService, frameGroups, token);

						NotifyProgressChanged(id, 100, Resources.DownloadFinished);
						// The session's ImportConfig runs only after the device's frames were
						// written and its finish message was sent.
						sessionManager.ImportConfig();
					}
					catch (OperationCanceledException)
					{
						// Cancellation is rethrown so that it leaves the device loop; any other
						// exception is reported for this device, and the loop goes on to the next
						// address.
						throw;
					}
					catch (Exception ex)
					{
						NotifyError(id, ex);
					}
				}
			}
			catch (Exception ex)
			{
				// When the token was cancelled, any other exception, such as one from a link cut
				// short, is reported as an OperationCanceledException.
				if (token.IsCancellationRequested && !(ex is OperationCanceledException))
					ex = new OperationCanceledException();
				NotifyError(id, ex);
			}
			finally
			{
				// Logout comes before the link stops, and the completion event is raised last,
				// after the error paths above.
				sessionManager.LogOut();
				_commService.Stop();
				NotifyCompleted();
			}
		}

	}
}
