using System;

namespace GARDERA.DRALAVIA.RemoteUpgrading
{
    /// <summary>
    /// A device's state in the task, sent boxed in ProgressChangedEventArgs.UserState.
    /// </summary>
    public enum DeviceStatus
    {
        Waitting,
        Upgrading,
        Completed,
        Error,
        ToRetry,

        // The upgrading master names the same states otherwise.
        Success = Completed,
        Fail = Error,
        WaitRetry = ToRetry
    }

    public enum UpgradingResult
    {
        Success,
        /// <summary>
        /// Cancelled or not compatible; not retried.
        /// </summary>
        Cancel,
        /// <summary>
        /// Failed; retried after the retry interval.
        /// </summary>
        FailWait
    }

    public class UpgradingStatusChangedEventArgs : EventArgs
    {
        public UpgradingStatusChangedEventArgs(string deviceClientId, UpgradingStatus status)
        {
            DeviceClientId = deviceClientId;
            Status = status;
        }

        public string DeviceClientId { get; private set; }

        public UpgradingStatus Status { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(string deviceClientId, object message)
        {
            DeviceClientId = deviceClientId;
            Message = message;
        }

        public string DeviceClientId { get; private set; }

        public object Message { get; private set; }
    }

    public class UpgradingException : Exception
    {
        public UpgradingException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class DeliverFirmwarePacketsException : Exception
    {
        public DeliverFirmwarePacketsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A failure of the broker link, with the M2Mqtt exception as inner exception.
    /// </summary>
    public class MqttServiceException : Exception
    {
        public MqttServiceException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The broker refused the connection; ErrorCode is the CONNACK return code.
    /// </summary>
    public class ConnectMqttServerException : Exception
    {
        public ConnectMqttServerException(byte errorCode)
            : base(string.Format("The MQTT server refused the connection (code {0}).", errorCode))
        {
            ErrorCode = errorCode;
        }

        public byte ErrorCode { get; private set; }
    }
}
