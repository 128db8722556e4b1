/*
 * Speaks the master side of DL/T 645-2007 to one meter over a serial port, TCP client or
 * RcMqttClient chosen by ConfigTransport, which must be called before any request. Every public
 * read, write, command and broadcast builds its data bytes and goes through Request. Request holds
 * a lock for the whole exchange, retries link faults and hands the frame to Transfer, which writes
 * it, reads one frame back with ReceiveFrame and checks its address, control code and error bit.
 * DeviceId picks the target meter for most requests and can change between calls, as
 * WriteCommAddress does. The 02 and 04 level passwords live in fields that are replaced after a
 * successful password change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.ZENRIREX.Modbus;

namespace GARDERA.DRALAVIA.DLT645Config
{
    /// <summary>
    /// Master side of DL/T 645-2007: every request is "FE FE FE FE 68 A0..A5 68 C L DATA CS 16", where the
    /// address is the 12-digit meter number in BCD (lowest byte first), DATA carries +0x33 on every byte and
    /// CS is the byte sum from the first 68 up to the last data byte. A reply repeats the control code with
    /// bit 7 set; bit 6 set marks an error reply whose one data byte is the meter's error word.
    /// </summary>
    public class DLT645CommServiceImpl : IDLT645CommService
    {
        #region 常量

        /// <summary>
        /// It appears twice, before and after the six address bytes, and ReceiveFrame expects it at
        /// offsets 0 and 7.
        /// </summary>
        private const byte FrameStart = 0x68;
        private const byte FrameEnd = 0x16;
        /// <summary>
        /// Added to every data byte when sending and subtracted from every reply data byte; the sum
        /// wraps in a byte, so 0xE0 goes out as 0x13.
        /// </summary>
        private const byte DataOffset = 0x33;
        /// <summary>
        /// Sent before each frame and left out of the checksum; on replies ReceiveFrame skips them
        /// along with anything else before the first 68.
        /// </summary>
        private static readonly byte[] WakeUpBytes = { 0xFE, 0xFE, 0xFE, 0xFE };

        /// <summary>
        /// 广播地址 99...99（校时、冻结、多功能输出）
        /// </summary>
        private const ulong BroadcastAddress = 999999999999ul;
        /// <summary>
        /// 通配地址 AA...AA（读写通信地址）
        /// </summary>
        private static readonly byte[] WildcardAddress = { 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA };

        /// <summary>
        /// A reply repeats the low five bits of these codes with bit 7 set, so 0x11 is answered by
        /// 0x91, or by 0xD1 when refused.
        /// </summary>
        private const byte CodeBroadcastTiming = 0x08;
        private const byte CodeReadData = 0x11;
        private const byte CodeReadCommAddress = 0x13;
        private const byte CodeWriteData = 0x14;
        private const byte CodeWriteCommAddress = 0x15;
        private const byte CodeFreeze = 0x16;
        private const byte CodeChangeBaudrate = 0x17;
        private const byte CodeChangePassword = 0x18;
        private const byte CodeDemandClear = 0x19;
        private const byte CodeMeterClear = 0x1A;
        private const byte CodeEventClear = 0x1B;
        private const byte CodeRemoteControl = 0x1C;
        private const byte CodeMultiOutput = 0x1D;

        /// <summary>
        /// 通讯异常时的重试次数
        /// </summary>
        private const int Retries = 2;

        #endregion

        #region 字段

        /// <summary>
        /// Request holds this across every attempt of one exchange, so two callers never interleave
        /// frames or read each other's replies.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly CommunicationSettings _settings;
        /// <summary>
        /// The object given to ConfigTransport, returned as is by GetCommTransport; _transport is
        /// the stream view that all reads and writes use.
        /// </summary>
        private object _commTransport;
        private IStreamResource _transport;
        /// <summary>
        /// Pause in milliseconds handed on by the short ExecuteCommand overload. It starts from
        /// ModbusFrameInterval and is changed by NotifyIntervalChange.
        /// </summary>
        private int _interval;

        /// <summary>
        /// 02级、04级密码（PA P0 P1 P2），默认值与修改密码命令的默认值相同
        /// </summary>
        private byte[] _password02 = { 0x02, 0x02, 0x02, 0x02 };
        /// <summary>
        /// Used as the old password when the 04 level password is changed; the field takes the new
        /// one only after the meter accepts it.
        /// </summary>
        private byte[] _password04 = { 0x04, 0x04, 0x04, 0x04 };
        /// <summary>
        /// Four zero bytes, sent as the operator code in writes, clears and remote control.
        /// </summary>
        private static readonly byte[] OperatorCode = { 0x00, 0x00, 0x00, 0x00 };

        #endregion

        #region 事件

        /// <summary>
        /// Raised after every exchange: with a null exception on success, and with the link fault
        /// on each failed attempt.
        /// </summary>
        public event EventHandler<CommLinkEventArgs> LinkEventOccurred;
        public event EventHandler PacketsSent;
        public event EventHandler PacketsReceived;
        /// <summary>
        /// Carries one hex text per frame, prefixed TX: or RX:.
        /// </summary>
        public event EventHandler<PacketsTransferredEventArgs> PacketsTransferred;

        #endregion

        public DLT645CommServiceImpl(CommunicationSettings settings)
        {
            _settings = settings;
            // Without a DeviceId in the settings, the address stays 0 until DeviceId is set.
            if (settings.DeviceId != null)
            {
                DeviceId = Convert.ToUInt64(settings.DeviceId);
            }
            _interval = settings.ModbusFrameInterval;
        }

        public ulong DeviceId { get; set; }

        #region 传输配置

        public object GetCommTransport()
        {
            return _commTransport;
        }

        public void ConfigTransport(SerialPort serialPort)
        {
            SetTransport(serialPort, new SerialPortAdapter(serialPort));
        }

        public void ConfigTransport(TcpClient tcpClient)
        {
            SetTransport(tcpClient, new TcpClientAdapter(tcpClient));
        }

        public void ConfigTransport(RcMqttClient rcMqttClient)
        {
            SetTransport(rcMqttClient, rcMqttClient);
        }

        private void SetTransport(object commTransport, IStreamResource transport)
        {
            // The adapters are not disposed here: the link belongs to the comm service that opened it.
            if (_settings.ReadTimeout > 0)
            {
                // Only a positive timeout is applied; otherwise the adapter keeps its own.
                transport.ReadTimeout = _settings.ReadTimeout;
            }
            if (_settings.WriteTimeout > 0)
            {
                transport.WriteTimeout = _settings.WriteTimeout;
            }
            // Both fields are replaced together, so a second ConfigTransport call moves all later
            // requests to the new link.
            _commTransport = commTransport;
            _transport = transport;
        }

        /// <summary>
        /// Takes effect on the next ExecuteCommand(string) call; the other read, write and command
        /// methods take their interval as an argument.
        /// </summary>
        public void NotifyIntervalChange(int interval)
        {
            _interval = interval;
        }

        #endregion

        #region 读写数据

        public string ReadDeviceModel(CancellationToken token)
        {
            // Each item is read as raw bytes and shown as ASCII text of a set length: 10 for the
            // model, 16 for the protocol version, 32 for the software version.
            return ReadAsciiItem(0x0400040B, 10, token);
        }

        public string ReadProtocolVersion(CancellationToken token)
        {
            return ReadAsciiItem(0x0400040D, 16, token);
        }

        public string ReadSoftwareVersion(CancellationToken token)
        {
            return ReadAsciiItem(0x04800001, 32, token);
        }

        private string ReadAsciiItem(int identifier, int length, CancellationToken token)
        {
            // Cancellation is checked once, before the single read; the token cannot stop a read
            // that is already on the link.
            token.ThrowIfCancellationRequested();
            var item = new StringDataParam(identifier, length, AccessAuthority.ReadOnly, false) { Encoding = "ASCII" };
            // The reply bytes after the identifier are stored in the item, and its DispValue is
            // returned.
            DataConvertService.SetDeviceRawData(item, ReadData(identifier));
            return item.DispValue;
        }

        /// <summary>
        /// Items without an identifier (-1) are parts of a group and are skipped.
        /// </summary>
        public void ReadDeviceData(IList<DataParam> groupConfigs, CancellationToken token, int interval)
        {
            // The pause comes only between reads: three items with interval 100 give two pauses of
            // 100 ms and none before the first.
            bool first = true;
            foreach (var item in groupConfigs.Where(o => o.Indentifier != -1))
            {
                // Checked before each item, so a cancel stops the loop between items and leaves
                // the items already read filled in.
                token.ThrowIfCancellationRequested();
                if (!first)
                {
                    Thread.Sleep(interval);
                }
                first = false;
                // Any read failure propagates and ends the loop; the items after it are not read.
                DataConvertService.SetDeviceRawData(item, ReadData(item.Indentifier));
            }
        }

        /// <summary>
        /// Read-only items and items without an identifier or a raw value are not written.
        /// </summary>
        public void WriteDeviceData(IList<DataParam> groupConfigs, CancellationToken token, int interval)
        {
            bool first = true;
            foreach (var item in groupConfigs.Where(o => o.Indentifier != -1 && o.Authority != AccessAuthority.ReadOnly))
            {
                // An item whose raw data is null is skipped before the pause logic, so it adds no
                // pause.
                var rawBytes = DataConvertService.GetDeviceRawData(item);
                if (rawBytes == null)
                {
                    continue;
                }
                token.ThrowIfCancellationRequested();
                if (!first)
                {
                    Thread.Sleep(interval);
                }
                first = false;
                WriteData(item.Indentifier, rawBytes);
            }
        }

        /// <summary>
        /// 读数据（控制码 11H），返回数据标识之后的数据
        /// </summary>
        internal byte[] ReadData(int identifier)
        {
            // The request data is only the four identifier bytes, and the reply must begin with
            // the same four: on a little-endian machine 0x0400040B goes out and comes back as 0B
            // 04 00 04.
            var reply = Request(AddressOf(DeviceId), CodeReadData, IdentifierBytes(identifier));
            // A short reply or a wrong identifier raises an IOException here, after Request has
            // returned, so it is not retried.
            if (reply.Length < 4 || BitConverter.ToInt32(reply, 0) != identifier)
            {
                throw new IOException(string.Format("The reply does not carry the identifier {0:X8}.", identifier));
            }
            return reply.Skip(4).ToArray();
        }

        /// <summary>
        /// 写数据（控制码 14H）：DI + 02级密码 + 操作者代码 + 数据
        /// </summary>
        private void WriteData(int identifier, byte[] rawBytes)
        {
            // Data layout: four identifier bytes, the four 02 level password bytes, four operator
            // bytes, then the item's raw bytes. The reply data is ignored.
            Request(AddressOf(DeviceId), CodeWriteData, Concat(IdentifierBytes(identifier), _password02, OperatorCode, rawBytes));
        }

        #endregion

        #region 命令

        public void ExecuteCommand(string commandId)
        {
            // Runs the command with an empty parameter list, so any command that needs a parameter
            // throws ArgumentException.
            ExecuteCommand(commandId, new List<DataParam>(), CancellationToken.None, _interval);
        }

        /// <summary>
        /// The command ids are the ControlCommand texts the CommandCreator gives each command; the
        /// parameter list holds the command's own parameter, if it has one.
        /// </summary>
        public void ExecuteCommand(string commandId, IList<DataParam> groupConfigs, CancellationToken token, int interval)
        {
            token.ThrowIfCancellationRequested();
            // Only the first entry of the list is used; a null or empty list gives a null
            // parameter.
            var parameter = groupConfigs == null ? null : groupConfigs.FirstOrDefault();
            var address = AddressOf(DeviceId);

            // The five remote control commands differ only in the control type byte; their
            // optional parameter picks the circuit, 0 meaning all.
            if (commandId == Properties.Resources.DLT645_Cmd_Trip)
            {
                RemoteControl(0x1A, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_ClosingPermit)
            {
                RemoteControl(0x1B, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_Closing)
            {
                RemoteControl(0x1C, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_PowerProtection)
            {
                RemoteControl(0x3A, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_ReleasePowerProtection)
            {
                RemoteControl(0x3B, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_MeterClear)
            {
                // Meter clear and demand clear send only the password and the operator code, eight
                // bytes in all.
                Request(address, CodeMeterClear, Concat(_password02, OperatorCode));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_DemandClear)
            {
                Request(address, CodeDemandClear, Concat(_password02, OperatorCode));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_ClearSoe)
            {
                // 事件总清零：数据标识 FFFFFFFF
                Request(address, CodeEventClear, Concat(_password02, OperatorCode, IdentifierBytes(-1)));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_ElectricityBillsFreeze)
            {
                // 瞬时冻结：冻结时间 99999999
                Freeze(new byte[] { 0x99, 0x99, 0x99, 0x99 });
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_DevFreeze)
            {
                // 定点冻结：参数为 分 时 日 月
                Freeze(RawBytesOf(commandId, parameter));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_WriteBaudrate)
            {
                // The parameter's raw bytes are sent unchanged as the whole request data.
                Request(address, CodeChangeBaudrate, RawBytesOf(commandId, parameter));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_Write02Pwd)
            {
                // The returned new password replaces the stored one, so later writes, clears and
                // remote control use it.
                _password02 = ChangePassword(_password02, commandId, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_Write04Pwd)
            {
                _password04 = ChangePassword(_password04, commandId, parameter);
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_MultiOutPut)
            {
                Request(address, CodeMultiOutput, RawBytesOf(commandId, parameter));
            }
            else if (commandId == Properties.Resources.DLT645_Cmd_BroadMultiOutPut)
            {
                // Sent to the all-99 address, so Request does not wait for a reply.
                Request(AddressOf(BroadcastAddress), CodeMultiOutput, RawBytesOf(commandId, parameter));
            }
            else if (IsLearningCommand(commandId) || commandId == Properties.Resources.DLT645_Cmd_Refund)
            {
                // 参数带有自己的数据标识，命令即写该数据项
                if (parameter == null || parameter.Indentifier == -1)
                {
                    // A learning or refund command with no parameter, or with a parameter that has
                    // no identifier, is rejected before anything is sent.
                    throw new ArgumentException(string.Format("The command {0} needs a parameter with a data identifier.", commandId));
                }
                // Written with the parameter's own identifier and raw bytes, like any data item.
                WriteData(parameter.Indentifier, RawBytesOf(commandId, parameter));
            }
            else
            {
                // Any command text not matched above ends here without sending a frame.
                throw new NotSupportedException(string.Format("The DL/T 645 command {0} is not supported.", commandId));
            }
        }

        /// <summary>
        /// Uses an ordinal suffix match: "L3" followed by the learning resource text matches, and
        /// so does the resource text alone.
        /// </summary>
        private bool IsLearningCommand(string commandId)
        {
            // Circuit learning commands carry an "L{n}" prefix before the resource text.
            return commandId == Properties.Resources.DLT645_Cmd_CustomLearningFunctionEnabled
                   || commandId.EndsWith(Properties.Resources.DLT645_Cmd_LearningFunctionEnabled, StringComparison.Ordinal);
        }

        /// <summary>
        /// 远程控制（控制码 1CH）：密码 + 操作者代码 + N1(控制类型) + N2(回路，0为全部) + N3..N8(有效截止时间)
        /// </summary>
        private void RemoteControl(byte controlType, DataParam circuitParameter)
        {
            // The circuit byte N2 is the parameter's simple value cast to a byte; with no
            // parameter it is 0.
            byte circuit = circuitParameter == null ? (byte)0 : (byte)circuitParameter.GetSimpleValue();
            // The deadline is five minutes from the local clock, sent as six BCD bytes: ss mm hh
            // DD MM YY.
            var deadline = DateTime.Now.AddMinutes(5);
            Request(AddressOf(DeviceId), CodeRemoteControl,
                Concat(_password02, OperatorCode, new[] { controlType, circuit }, TimeBytes(deadline)));
        }

        private void Freeze(byte[] minuteHourDayMonth)
        {
            // Sent to the DeviceId address, with the four given bytes as the data.
            Request(AddressOf(DeviceId), CodeFreeze, minuteHourDayMonth);
        }

        /// <summary>
        /// 修改密码（控制码 18H）：DI + 原密码 + 新密码，返回新密码
        /// </summary>
        private byte[] ChangePassword(byte[] oldPassword, string commandId, DataParam parameter)
        {
            // RawBytesOf throws when the parameter is missing, so the parameter's identifier is
            // never read from a null on the next line.
            var newPassword = RawBytesOf(commandId, parameter);
            // Data layout: the identifier from the parameter, the four old password bytes, then
            // the new password bytes.
            Request(AddressOf(DeviceId), CodeChangePassword, Concat(IdentifierBytes(parameter.Indentifier), oldPassword, newPassword));
            return newPassword;
        }

        private static byte[] RawBytesOf(string commandId, DataParam parameter)
        {
            // A null parameter and a parameter without raw data both end in the same
            // ArgumentException.
            var rawBytes = parameter == null ? null : DataConvertService.GetDeviceRawData(parameter);
            if (rawBytes == null)
            {
                throw new ArgumentException(string.Format("The command {0} needs its parameter.", commandId));
            }
            return rawBytes;
        }

        #endregion

        #region 广播与通信地址

        /// <summary>
        /// 广播校时（控制码 08H）：ss mm hh DD MM YY，无应答
        /// </summary>
        public void BroadcastTiming(DateTime time)
        {
            // The all-99 address makes Request skip the reply, so this returns as soon as the
            // frame is written.
            Request(AddressOf(BroadcastAddress), CodeBroadcastTiming, TimeBytes(time));
        }

        /// <summary>
        /// 冻结（控制码 16H）：mm hh DD MM，发往广播地址时无应答
        /// </summary>
        public void BroadcastFreezing(byte month, byte day, byte hour, byte minute)
        {
            // Each value from 0 to 99 becomes one BCD byte, so minute 45 gives 0x45; the order is
            // minute, hour, day, month.
            Freeze(new[] { ToBcd(minute), ToBcd(hour), ToBcd(day), ToBcd(month) });
        }

        /// <summary>
        /// 读通信地址（控制码 13H，通配地址），返回12位表号
        /// </summary>
        public string ReadCommAddress()
        {
            // The wildcard address reaches a meter whose number is unknown. Transfer does not
            // compare the reply's address in that case, and the reply data must be the meter's six
            // address bytes.
            var reply = Request(WildcardAddress, CodeReadCommAddress, new byte[0]);
            if (reply.Length != 6)
            {
                throw new IOException("The reply does not carry a communication address.");
            }
            // D12 pads to twelve digits, so a value of 123 reads as 000000000123.
            return ConvertHelper.ParseIntVal(reply).ToString("D12");
        }

        /// <summary>
        /// 写通信地址（控制码 15H，通配地址），之后的通讯使用新地址
        /// </summary>
        public void WriteCommAddress(ulong newAddress)
        {
            // The new address is the request data. DeviceId changes only after the meter confirms,
            // so a failed write keeps the old target.
            Request(WildcardAddress, CodeWriteCommAddress, AddressOf(newAddress));
            DeviceId = newAddress;
        }

        #endregion

        #region 帧的收发

        /// <summary>
        /// Sends one request and returns the reply's data (0x33 removed). Link faults are reported through
        /// LinkEventOccurred and retried; an error reply from the meter is not retried.
        /// </summary>
        private byte[] Request(byte[] address, byte controlCode, byte[] data)
        {
            // ConfigTransport must have been called; without a transport no frame is built.
            if (_transport == null)
            {
                throw new InvalidOperationException("No transport is configured.");
            }
            var frame = BuildFrame(address, controlCode, data);
            // The all-99 broadcast address gets no reply, so only the write is done for it; every
            // other address, the wildcard included, waits for a reply.
            bool expectReply = !address.All(b => b == 0x99);
            lock (_syncRoot)
            {
                // With Retries = 2, attempt runs 0, 1, 2, so a request is sent at most three
                // times.
                for (int attempt = 0; ; attempt++)
                {
                    try
                    {
                        var reply = Transfer(frame, address, controlCode, expectReply);
                        // A successful exchange is reported as a link event with no exception.
                        OnLinkEvent(new CommLinkEventArgs(null));
                        return reply;
                    }
                    catch (Exception ex)
                    {
                        // Only timeouts, I/O faults and socket faults count as link faults.
                        // Anything else, including a refusal from the meter
                        // (InvalidOperationException), is rethrown at once.
                        if (!(ex is TimeoutException || ex is IOException || ex is SocketException))
                        {
                            throw;
                        }
                        // A handler may throw to stop here; otherwise the request is sent again.
                        OnLinkEvent(new CommLinkEventArgs(ex, attempt >= Retries));
                        // The second argument of the link event is true on the last attempt; after
                        // that attempt the fault reaches the caller.
                        if (attempt >= Retries)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        private byte[] Transfer(byte[] frame, byte[] address, byte controlCode, bool expectReply)
        {
            // Drops stale bytes left from an earlier exchange, so ReceiveFrame does not take them
            // for this reply.
            _transport.DiscardInBuffer();
            _transport.Write(frame, 0, frame.Length);
            OnPacketsTransferred("TX: " + Util.ByteArrayToHexString(frame).Trim());
            if (PacketsSent != null)
            {
                PacketsSent(this, EventArgs.Empty);
            }
            if (!expectReply)
            {
                return new byte[0];
            }

            var received = ReceiveFrame();
            OnPacketsTransferred("RX: " + Util.ByteArrayToHexString(received).Trim());
            if (PacketsReceived != null)
            {
                PacketsReceived(this, EventArgs.Empty);
            }

            // Index 8 holds the control code: index 0 is the first 68, 1 to 6 are the address, 7
            // is the second 68.
            byte replyCode = received[8];
            // A wildcard request is answered from the meter's real address, so that reply's
            // address is not compared.
            if (!address.All(b => b == 0xAA) && !address.SequenceEqual(received.Skip(1).Take(6)))
            {
                throw new IOException("The reply comes from another address.");
            }
            // The low five bits must repeat the request code and bit 7 must be set: for 0x14, both
            // 0x94 and 0xD4 pass, but 0x14 does not.
            if ((replyCode & 0x1F) != controlCode || (replyCode & 0x80) == 0)
            {
                throw new IOException(string.Format("Unexpected control code {0:X2} in the reply.", replyCode));
            }
            // Data starts at index 10 and runs for the L bytes given at index 9. Each byte has
            // 0x33 subtracted, wrapping in a byte, so 0x13 becomes 0xE0.
            var replyData = received.Skip(10).Take(received[9]).Select(b => (byte)(b - DataOffset)).ToArray();
            // Bit 6 marks an error reply; its first data byte, if there is one, is reported as the
            // error word.
            if ((replyCode & 0x40) != 0)
            {
                throw new InvalidOperationException(string.Format("The meter refused the request (control code {0:X2}, error word {1:X2}).",
                    controlCode, replyData.Length > 0 ? replyData[0] : 0));
            }
            return replyData;
        }

        /// <summary>
        /// Reads one frame, skipping the wake-up bytes; returns it from the first 68 to the end byte.
        /// </summary>
        private byte[] ReceiveFrame()
        {
            var one = new byte[1];
            // Bytes before the first 68, such as the FE wake-up bytes, are read and dropped one at
            // a time.
            do
            {
                ReadExactly(one, 0, 1);
            } while (one[0] != FrameStart);

            var head = new byte[10];
            head[0] = FrameStart;
            ReadExactly(head, 1, 9);
            // With no second 68 at offset 7 the frame is not aligned, and the exchange fails as a
            // link fault.
            if (head[7] != FrameStart)
            {
                throw new IOException("The reply has no second start byte.");
            }
            // Full length is the 10 header bytes, L data bytes, the checksum and the end byte: L =
            // 8 gives a 20-byte frame with the checksum at index 18.
            var frame = new byte[10 + head[9] + 2];
            Array.Copy(head, frame, 10);
            ReadExactly(frame, 10, head[9] + 2);
            // The checksum covers every byte from the first 68 up to the last data byte.
            if (frame[frame.Length - 2] != CheckSum(frame, frame.Length - 2))
            {
                throw new IOException("The reply's checksum is wrong.");
            }
            if (frame[frame.Length - 1] != FrameEnd)
            {
                throw new IOException("The reply has no end byte.");
            }
            return frame;
        }

        private void ReadExactly(byte[] buffer, int offset, int count)
        {
            // Read may return fewer bytes than asked, so this loops. A return of 0 or less means
            // the link closed and becomes an IOException, which Request retries.
            while (count > 0)
            {
                int n = _transport.Read(buffer, offset, count);
                if (n <= 0)
                {
                    throw new IOException("The link was closed.");
                }
                offset += n;
                count -= n;
            }
        }

        private static byte[] BuildFrame(byte[] address, byte controlCode, byte[] data)
        {
            // The wake-up bytes come first; start marks where the checksummed body begins.
            var frame = new List<byte>(WakeUpBytes);
            int start = frame.Count;
            frame.Add(FrameStart);
            frame.AddRange(address);
            frame.Add(FrameStart);
            frame.Add(controlCode);
            frame.Add((byte)data.Length);
            frame.AddRange(data.Select(b => (byte)(b + DataOffset)));
            // The checksum is taken over the body, from the first 68 through the offset data,
            // without the wake-up bytes.
            var body = frame.Skip(start).ToArray();
            frame.Add(CheckSum(body, body.Length));
            frame.Add(FrameEnd);
            return frame.ToArray();
        }

        private static byte CheckSum(byte[] bytes, int count)
        {
            // The sum is kept in an int and cut to its low byte: 0xF0 plus 0x20 gives 0x110, so
            // the checksum is 0x10.
            int sum = 0;
            for (int i = 0; i < count; i++)
            {
                sum += bytes[i];
            }
            return (byte)sum;
        }

        private static byte[] AddressOf(ulong meterAddress)
        {
            return ConvertHelper.GenerateIntArray((long)meterAddress, 6, true);
        }

        private static byte[] IdentifierBytes(int identifier)
        {
            // Byte order is BitConverter's, lowest byte first on little-endian machines; -1 gives
            // FF FF FF FF, the identifier ClearSoe sends.
            return BitConverter.GetBytes(identifier);
        }

        private static byte[] TimeBytes(DateTime time)
        {
            // Six BCD bytes with seconds first and the year modulo 100 last; 14:05:09 gives 09 05
            // 14 as the first three bytes.
            return new[] { ToBcd(time.Second), ToBcd(time.Minute), ToBcd(time.Hour), ToBcd(time.Day), ToBcd(time.Month), ToBcd(time.Year % 100) };
        }

        private static byte ToBcd(int value)
        {
            // Tens go in the high nibble and units in the low one, so 59 gives 0x59; only 0 to 99
            // fit in one byte.
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            // Joins the parts in argument order, which fixes the field order of each request's
            // data.
            return parts.SelectMany(o => o).ToArray();
        }

        private void OnPacketsTransferred(string message)
        {
            if (PacketsTransferred != null)
            {
                PacketsTransferred(this, new PacketsTransferredEventArgs(message));
            }
        }

        private void OnLinkEvent(CommLinkEventArgs args)
        {
            if (LinkEventOccurred != null)
            {
                LinkEventOccurred(this, args);
            }
        }

        #endregion
    }
}
