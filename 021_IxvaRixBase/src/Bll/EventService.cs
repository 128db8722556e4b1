/*
 * Defines event-argument types and two event publishers. EventService raises a single
 * LogEventHandler for every log target; the LogType in the arguments tells subscribers where a
 * message belongs, and each file method passes the caller's LogType through unchanged.
 * OptionLogEventService raises option messages tagged with an EventType. Failure classes get
 * ErrorCode from EventFaildBase; success classes carry no data, so their type alone is the signal.
 */
using System;
using System.Diagnostics;
using IxvaRix.Base.Entity;

namespace IxvaRix.Base.Bll
{	
	public class LogEventArgs : EventArgs
	{
		/// <summary>
		/// Module is set to null here, so subscribers must allow for a null Module.
		/// </summary>
		public LogEventArgs(LogType type, string message)
		{
			Type = type;
			Message = message;
			Module = null;
		}
		
		public LogEventArgs(Type module, LogType type, string message)
		{
			Type = type;
			Message = message;
			Module = module;
		}
		
		public string Message { get; set; }
		
		public LogType Type { get; set; }
		
		/// <summary>
		/// 操作对象
		/// </summary>
		public Type Module { get; set; }
	}
	
	/// <summary>
	/// 自定义日志
	/// </summary>
	public class OptionLogEventArgs : EventArgs
	{
		public OptionLogEventArgs(Type module, EventType eventType, string message)
		{
			Module = module;
			Message = message;
			EventType = eventType;
		}
		
		/// <summary>
		/// 日志消息
		/// </summary>
		public string Message { get; set; }
		
		/// <summary>
		/// 事件类型，主要是配置操作的类型，比如显示配置，清除配置，下位机通讯等等
		/// </summary> 
		public EventType EventType { get; set; }
		
		/// <summary>
		/// 操作对象
		/// </summary>
		public Type Module { get; set; }
	}
	
	/// <summary>
	/// 事件失败
	/// </summary>
	public class FailedEventArgs : EventArgs
	{
		public FailedEventArgs(ServiceErrorCode errorCode, EventType eventType)
		{
			ErrorCode = errorCode;
			EventType = eventType;
		}
		
		/// <summary>
		/// 失败代码
		/// </summary>
		public ServiceErrorCode ErrorCode { get; set; }
		
		/// <summary>
		/// 事件类型，主要是配置操作的类型，比如显示配置，清除配置，下位机通讯等等
		/// </summary> 
		public EventType EventType { get; set; }
	}
	
	public class SucceedEventArgs : EventArgs
	{
		public SucceedEventArgs(EventType eventType)
		{
			EventType = eventType;
		}

		public EventType EventType { get; set; }
	}
	
	/// <summary>
	/// Holds the error code shared by every Faild class below.
	/// </summary>
	public class EventFaildBase : EventArgs
	{
		public EventFaildBase(ServiceErrorCode errorCode)
		{
			ErrorCode = errorCode;
		}
		
		public ServiceErrorCode ErrorCode { get; set; }
	}
	
	/// <summary>
	/// Carries no data; a subscriber can tell the outcome only by the argument type.
	/// </summary>
	public class ConfigurationExportSucceed : EventArgs
	{
		public ConfigurationExportSucceed()
		{
		}
	}
	
	public class ConfigurationExportFaild : EventFaildBase
	{
		public ConfigurationExportFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	public class ConfigurationImportSucceed : EventArgs
	{
		public ConfigurationImportSucceed()
		{
		}
	}
	
	public class ConfigurationImportFaild : EventFaildBase
	{
		public ConfigurationImportFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	public class ConfigurationToDeviceSucceed : EventArgs
	{
		public ConfigurationToDeviceSucceed()
		{
		}
	}
	
	public class ConfigurationToDeviceFaild : EventFaildBase
	{
		public ConfigurationToDeviceFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	public class DeviceToConfigurationSucceed : EventArgs
	{
		public DeviceToConfigurationSucceed()
		{
		}
	}
	
	public class DeviceToConfigurationFaild : EventFaildBase
	{
		public DeviceToConfigurationFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	public class MeasurePointExportSucceed : EventArgs
	{
		public MeasurePointExportSucceed()
		{
		}
	}
	
	public class MeasurePointExportFaild : EventFaildBase
	{
		public MeasurePointExportFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	public class AddConfigurationProjectSucceed : EventArgs
	{
		public AddConfigurationProjectSucceed()
		{
		}
	}
	
	public class AddConfigurationProjectFaild : EventFaildBase
	{
		public AddConfigurationProjectFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}

	public class OpenConfigurationProjectSucceed : EventArgs
	{
		public OpenConfigurationProjectSucceed()
		{
		}
	}
	
	public class OpenConfigurationProjectFaild : EventFaildBase
	{
		public OpenConfigurationProjectFaild(ServiceErrorCode errorCode) : base(errorCode)
		{
		}
	}
	
	/// <summary>
	/// The constructor stores the value as given and does not clamp it to the 0-100 range stated
	/// below.
	/// </summary>
	public class OperateProgress : EventArgs 
	{
		public OperateProgress(double progressValue)
		{
			ProgressValue = progressValue;
		}
		
		/// <summary>
		/// 进度条值0-100
		/// </summary>
		public double ProgressValue { get; set; }
	}
	
	public class DevInfoEventArgs : EventArgs
	{
		/// <summary>
		/// Message is an object, so it can carry any payload; subscribers must cast it to the type
		/// the sender used.
		/// </summary>
		public DevInfoEventArgs(Type module, EventType eventType, object message)
		{
			Module = module;
			Message = message;
			EventType = eventType;
		}
		
		/// <summary>
		/// 消息
		/// </summary>
		public object Message { get; set; }
		
		/// <summary>
		/// 事件类型，主要是配置操作的类型，比如显示配置，清除配置，下位机通讯等等
		/// </summary> 
		public EventType EventType { get; set; }
		
		/// <summary>
		/// 操作对象
		/// </summary>
		public Type Module { get; set; }
	}
	
	
	/// <summary>
	/// 事件中心
	/// </summary>
	public class EventService
	{
		/// <summary>
		/// One event serves every log target, so each subscriber receives all messages and must
		/// filter them by LogEventArgs.Type.
		/// </summary>
		public event EventHandler<LogEventArgs> LogEventHandler;
		
		public void WriteLogToView(string message)
		{
			// Copying the delegate to a local first means the null check and the call see the same
			// list, even if a handler unsubscribes in between.
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new LogEventArgs(LogType.ToView, message));
			}
		}
		
		/// <summary>
		/// 同步测试界面日志
		/// </summary>
		/// <param name="message"></param>
		public void WriteLogToSyncView(string message)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new LogEventArgs(LogType.ToSyncView, message));
			}
		}
		
		/// <summary>
		/// 驱动界面日志
		/// </summary>
		/// <param name="message"></param>
		public void WriteLogToDriverView(string message)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new LogEventArgs(LogType.ToDriverView, message));
			}
		}
		
		/// <summary>
		/// This method only raises the event with the given LogType; any writing to a file is left
		/// to the subscribers.
		/// </summary>
		public void WriteLogToFile(LogType type, string message)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new LogEventArgs(type, message));
			}
		}
		
		public void WriteLogToFile(Type module, LogType type, string message)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new LogEventArgs(module, type, message));
			}
		}
		
		/// <summary>
		/// The message is "message: stack trace"; for example, an exception with message "Timeout"
		/// gives "Timeout: " followed by its stack trace. The exception is only read when a handler
		/// is subscribed.
		/// </summary>
		public void WriteLogToFile(LogType type, Exception exception)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				var message = string.Format("{0}: {1}",
				                            exception.Message, exception.StackTrace);
				handler(this, new LogEventArgs(type, message));
			}
		}
		
		public void WriteLogToFile(Type module, LogType type, Exception exception)
		{
			EventHandler<LogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				var message = string.Format("{0}: {1}",
				                            exception.Message, exception.StackTrace);							
				handler(this, new LogEventArgs(module, type, message));
			}
		}
	}
	
	public class OptionLogEventService
	{
		public event EventHandler<OptionLogEventArgs> LogEventHandler;
		
		/// <summary>
		/// Raises the event only when there is a subscriber; otherwise the message is dropped.
		/// </summary>
		public void WriteMessage(Type module, EventType eventType, string message)
		{
			EventHandler<OptionLogEventArgs> handler = LogEventHandler;
			if (handler != null) {
				handler(this, new OptionLogEventArgs(module, eventType, message));
			}
		}
	}
}
