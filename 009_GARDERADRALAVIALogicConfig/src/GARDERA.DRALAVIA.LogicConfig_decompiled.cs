using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using GARDERA.DRALAVIA.LogicConfig.Properties;
using GARDERA.ZENRIREX.Framework;
using GARDERA.ZENRIREX.Framework.Presentation;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Linq;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
	public class OffineLogicDisplayBinding : IDisplayBinding
	{
		public bool CanCreateViewContent(Uri uri)
		{
			if (uri.HostKind == Uri.UriHostKind.ConfigFile)
			{
				if (OfflineConfigService.GetConfigGroupData(uri) is ParamConfigGroup paramConfigGroup && paramConfigGroup.GroupData.Count > 0 && paramConfigGroup.GroupData[0].GetType() == typeof(LogicChartConfig))
				{
					return true;
				}
			}
			return false;
		}

		public IViewContent CreateViewContent(Uri uri)
		{
			return new OfflineLogicConfigPane(uri);
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	public class OfflineLogicViewModel
	{
		private OfflineLogicView _configView;

		private Uri _configUri;

		private readonly LogicConfigGridViewModel _baseViewModel;

		private DelegateCommand _resetAllCmd;

		public ICommand ResetAllCmd
		{
			get
			{
				DelegateCommand result;
				if ((result = _resetAllCmd) == null)
				{
					result = _resetAllCmd = new DelegateCommand(ResetAllData);
				}
				return result;
			}
		}

		private void ResetAllData(object o)
		{
			_baseViewModel.ResetAllData();
		}

		public OfflineLogicViewModel(OfflineLogicView view, Uri uri)
		{
			_configView = view;
			_configUri = uri;
			_baseViewModel = new LogicConfigGridViewModel(view.LogicGrid, uri);
			view.LogicGrid.DataContext = _baseViewModel;
			_baseViewModel.AnalysisComplete += OnAnalysisComplete;

			HireEvent();
		}

		public void FillDataGridContent(List<ParameterConfig> contentList)
		{
			_baseViewModel.FillDataGridContent(contentList);
		}

		public void Save()
		{
			_baseViewModel.Save();
		}

		public void FireEvent()
		{
			DeviceFunction.PropertyChanged -= LogicConfigChanged;
		}

		public IList<Uri> CheckErrors()
		{
			return _baseViewModel.CheckErrors();
		}

		private void OnAnalysisComplete(object sender, EventArgs arg)
		{
			PromptService.CloseShade(null);
		}

		private void LogicConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
		{
			if (_configUri.IsBaseOf(arg.ConfigUri))
			{
				_baseViewModel.LogicConfigChanged(sender, arg);
			}
		}

		private void HireEvent()
		{
			DeviceFunction.PropertyChanged += LogicConfigChanged;
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	public class OnlineLogicConfigPane : AbstractViewContent
	{
		private readonly BasicLogicConfig _service;

		private readonly Control _content;

		public override object Control => _content;

		public override string Title => TabMangerService.GetTitle(base.UriForView);

		public override string InfoTip => TabMangerService.GetTip(base.UriForView);

		public OnlineLogicConfigPane(Uri uri)
			: base(uri)
		{
			_service = new OnlineLogicConfig(uri);

			_content = _service.CreatPageControl(uri);

			Load(uri);
		}
		public override void Load(Uri uri)
		{
			if (OnlineConfigService.GetFunctionGroupData(uri) is ParamConfigGroup paramConfigGroup)
			{
				TabMangerService.AddTab(uri, paramConfigGroup.GroupName);
				_service.LoadGrid(paramConfigGroup);
			}
		}

		public override void Save(Uri uri)
		{
			_service.Save();
		}

		public override void Dispose()
		{
			TabMangerService.Remove(base.UriForView);
			_service.FireEvent();
		}

		public override IList<Uri> HasError()
		{
			return _service.HasError();
		}

		public override void ActiveChanged(bool oldValue, bool newValue)
		{
			if (newValue)
			{
				TabMangerService.CurrentActiveTab = base.UriForView;
				DockerMangerService.ActivedTab(base.UriForView);
				_service.RefreshData();
			}
		}

		public override void Actived(bool isActive)
		{
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	public partial class OnlineLogicView : UserControl
	{
		public OnlineLogicView()
		{
			InitializeComponent();
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	public class LogicDataViewModel : BaseViewModel
	{
		private static readonly Regex _invalidCharactoRegex = new Regex("[\\\\/:*?\"<>|]");

		private LogicChartConfig _logicConfig;

		private ExternalProcessServiceBase _externalService;

		private string _logicFilePath;

		private LogicChartService _logicService;

		private DeviceModelInfo _deviceModelInfo;

		private string _itemDesc;

		private bool _isEdited;

		private bool _isError;

		private bool _isEditEnabled;

		private DelegateCommand _editDelegateCommand;

		private DelegateCommand _resetDelegateCommand;

		public bool IsChecked
		{
			get
			{
				return !_logicConfig.SkipToWrite;
			}
			set
			{
				if (_logicConfig.SkipToWrite == value)
				{
					_logicConfig.SkipToWrite = !value;
					Notify("IsChecked");
					Save("SkipToWrite", _logicConfig.SkipToWrite);
				}
			}
		}

		public string Index
		{
			get
			{
				return (_logicConfig.Index + 1).ToString();
			}
		}

		public string Name
		{
			get
			{
				return _logicConfig.ChartName;
			}
			set
			{
				if (_logicConfig.ChartName != value)
				{
					if (string.IsNullOrEmpty(value) || !value.All((char t) => t >= 'A' && t <= 'Z' || t >= 'a' && t <= 'z' || t >= '0' && t <= '9' || t == '_' || t == '-' || t == ' ' || (t >= '\ud840' && t <= '\ud87a') || (t >= '\udc00' && t <= '\udfff') || (t >= '\u3300' && t <= '\u9fd5')) || _logicService.GetNameLength(value) > 30)
					{
						PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.ValidatorLogicName, MessageBoxButton.OK, MessageImage.Warn);
						Notify("Name");
					}
					else
					{
						_logicService.RenameChart(_logicConfig, value);
						Notify("Name");
						Save("ChartName", value);
						Save("IsValid", _logicConfig.IsValid);
						LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ModifiedName, _itemDesc, Index));
					}
				}
			}
		}

		public byte[] ChartFileBytes
		{
			get
			{
				return _logicConfig.ChartFileBytes;
			}
			set
			{
				if (_logicConfig.ChartFileBytes != value)
				{
					_logicConfig.ChartFileBytes = value;
					Notify("ChartFileBytes");
					Save("ChartFileBytes", value);
				}
			}
		}

		public bool IsEdited
		{
			get
			{
				return _isEdited;
			}
			set
			{
				if (_isEdited != value)
				{
					_isEdited = value;
					Notify("IsEdited");
				}
			}
		}

		public bool IsError
		{
			get
			{
				return _isError;
			}
			set
			{
				if (_isError != value)
				{
					_isError = value;
					Notify("IsError");
				}
			}
		}

		public bool IsEditEnabled
		{
			get
			{
				return _isEditEnabled;
			}
			set
			{
				if (_isEditEnabled != value)
				{
					_isEditEnabled = value;
					Notify("IsEditEnabled");
				}
			}
		}

		public ICommand ClickCmd { get; set; }

		public Uri RecordUri { get; private set; }

		public ICommand EditCommand
		{
			get
			{
				DelegateCommand result;
				if ((result = _editDelegateCommand) == null)
				{
					result = _editDelegateCommand = new DelegateCommand(EditLogicFile_Execute, EditLogicFile_CanExecute);
				}
				return result;
			}
		}

		public ICommand ResetCommand
		{
			get
			{
				DelegateCommand result;
				if ((result = _resetDelegateCommand) == null)
				{
					result = _resetDelegateCommand = new DelegateCommand(ResetLogicFile_Execute, ResetLogicFile_CanExecute);
				}
				return result;
			}
		}

		public LogicDataViewModel(LogicChartConfig config)
		{
			_logicConfig = config.Clone() as LogicChartConfig;
			RecordUri = config.Uri;
			_externalService = ExternalProcessService.Instance<LogicExternalProcessService>();
			IsEditEnabled = true;
			switch (RecordUri.HostKind)
			{
			case Uri.UriHostKind.ConfigFile:
				_deviceModelInfo = OfflineConfigService.GetConfigFileByUri(RecordUri).OfflineDevice.ModelInfo;
				_logicService = new LogicChartService(_deviceModelInfo);
				_itemDesc = Properties.Resources.Config + OfflineConfigService.GetConfigFileByUri(RecordUri).FileName;
				break;
			case Uri.UriHostKind.OnlineDevice:
				_deviceModelInfo = OnlineConfigService.GetConnectedDeviceByUri(RecordUri).OnlineDevice.ModelInfo;
				_logicService = new LogicChartService(_deviceModelInfo);
				_itemDesc = Properties.Resources.Deivce + _deviceModelInfo.Model;
				break;
			default:
				_logicService = null;
				_deviceModelInfo = null;
				break;
			}
		}

		public void ClearData()
		{
			ResetLogicFile_Execute(null);
		}

		public override void RefreshView()
		{
		}

		public void DevEditName(string devLogicName)
		{
			_logicService.RenameChart(_logicConfig, devLogicName);
			Notify("Name");
			Save("ChartName", devLogicName);
			Save("IsValid", _logicConfig.IsValid);
		}

		private void EditLogicFile_Execute(object param)
		{
			string chartName = (string.IsNullOrEmpty(_logicConfig.ChartName) ? $"PMCLogic{_logicConfig.Index + 1}" : _logicConfig.ChartName);
			if (_invalidCharactoRegex.Match(chartName).Value != string.Empty)
			{
				PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, Properties.Resources.InvalidLogicName, MessageBoxButton.OK, MessageImage.Warn);
				return;
			}
			string path = CreateTempFolder();
			_logicFilePath = System.IO.Path.Combine(path, chartName + ".pmc");
			FileStream fileStream = null;
			try
			{
				fileStream = new FileStream(_logicFilePath, FileMode.Create, FileAccess.Write);
				if (_logicConfig.ChartFileBytes != null)
				{
					fileStream.Write(_logicConfig.ChartFileBytes, 0, _logicConfig.ChartFileBytes.Length);
				}
			}
			catch (Exception ex)
			{
				PromptService.ShowMessageBox(Properties.Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
				return;
			}
			finally
			{
				fileStream?.Close();
			}
			_externalService.OperateSucceed += LogicCompleted;
			_externalService.OperateFailed += OperateFailed;
			_externalService.StartExternalTool(_logicFilePath);
		}
		private bool EditLogicFile_CanExecute(object parameter)
		{
			return true;
		}
		private void ResetLogicFile_Execute(object param)
		{
			if (_logicService != null)
			{
				_logicService.ClearLogicChartContent(_logicConfig);
				_logicService.RenameChart(_logicConfig, string.Format("PMCLogic{0}", _logicConfig.Index + 1));
				Notify("Name");
				Save("ChartName", _logicConfig.ChartName);
				Save("ChartFileBytes", _logicConfig.ChartFileBytes);
				Save("IsValid", _logicConfig.IsValid);
				LogMangerService.WriteOperateLog(DateTime.Now, string.Format(Properties.Resources.Log_ResetLogic, _itemDesc, Index));
			}
		}
		private bool ResetLogicFile_CanExecute(object parameter)
		{
			return _logicConfig.ChartName != "";
		}

		private void LogicCompleted(object sender, AsyncCompletedEventArgs e)
		{
			string[] userState = e.UserState as string[];
			string state = userState[0];
			string filePath = userState[1];
			if (_logicFilePath != filePath)
			{
				IsEditEnabled = true;
				return;
			}
			if (state == "Saved")
			{
				byte[] fileBytes;
				using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
				{
					int length = (int)fileStream.Length;
					fileBytes = new byte[length];
					int offset = 0;
					int read;
					while ((read = fileStream.Read(fileBytes, offset, length - offset)) > 0)
					{
						offset += read;
					}
				}
				if (_logicService != null)
				{
					_logicService.ObtainLogicChartConfigFromChartFileData(fileBytes, _logicConfig);
					Notify("Name");
					Save("ChartName", _logicConfig.ChartName);
					Save("ChartFileBytes", _logicConfig.ChartFileBytes);
					Save("IsValid", _logicConfig.IsValid);
				}
				return;
			}
			if (state == "Opened")
			{
				IsEditEnabled = false;
				return;
			}
			if (state == "Closed")
			{
				IsEditEnabled = true;
				_externalService.ClearEventsHandler();
			}
		}

		private void OperateFailed(object sender, AsyncCompletedEventArgs e)
		{
			_externalService.ClearEventsHandler();
			PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, e.UserState as string, MessageBoxButton.OK, MessageImage.Warn);
		}

		private void Save(string property, object value)
		{
			try
			{
				if (RecordUri.HostKind == Uri.UriHostKind.ConfigFile)
				{
					if (OfflineConfigService.GetConfigData(RecordUri) is LogicChartConfig logicChartConfig)
					{
						PropertyInfo propertyInfo = logicChartConfig.GetType().GetProperty(property);
						if (propertyInfo != null)
						{
							propertyInfo.SetValue(logicChartConfig, value, null);
						}
						logicChartConfig.NotifyPropertyChanged("Value");
					}
					OfflineDevice offlineDevice = OfflineConfigService.GetConfigFileByUri(RecordUri).OfflineDevice;
					if (offlineDevice != null && offlineDevice.FindSavedConfigByUri(RecordUri) is LogicChartConfig savedConfig
						&& offlineDevice.FindConfigByUri(RecordUri) is LogicChartConfig editingConfig)
					{
						// The whole stored config against the last saved copy, chart bytes by content.
						IsEdited = !editingConfig.EqualsTo(savedConfig) || editingConfig.SkipToWrite != savedConfig.SkipToWrite;
					}
				}
				else if (RecordUri.HostKind == Uri.UriHostKind.OnlineDevice && OnlineConfigService.GetConfigData(RecordUri) is LogicChartConfig onlineConfig)
				{
					PropertyInfo propertyInfo = onlineConfig.GetType().GetProperty(property);
					if (propertyInfo != null)
					{
						propertyInfo.SetValue(onlineConfig, value, null);
					}
				}
			}
			catch (Exception ex)
			{
				PromptService.ShowExceptionMessageBox(Properties.Resources.Prompt_Warn, ex.Message, MessageBoxButton.OK, MessageImage.Warn);
				LoggingService.Warn(ex.StackTrace);
			}
		}

		private string CreateTempFolder()
		{
			string folder;
			do
			{
				folder = System.IO.Path.Combine(System.IO.Path.GetTempPath() + "EasyConfig\\", System.IO.Path.GetFileNameWithoutExtension(System.IO.Path.GetRandomFileName()));
			}
			while (Directory.Exists(folder));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	public class Resources
	{
		private static ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new ResourceManager("GARDERA.DRALAVIA.LogicConfig.Properties.Resources", typeof(GARDERA.DRALAVIA.LogicConfig.Properties.Resources).Assembly);
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get
			{
				return resourceCulture;
			}
			set
			{
				resourceCulture = value;
			}
		}

		public static string Btn_Clean => ResourceManager.GetString("Btn_Clean", resourceCulture);

		public static string Btn_Fresh => ResourceManager.GetString("Btn_Fresh", resourceCulture);

		public static string Btn_ResetAll => ResourceManager.GetString("Btn_ResetAll", resourceCulture);

		public static string Btn_Write => ResourceManager.GetString("Btn_Write", resourceCulture);

		public static string Clear_Logic_Form => ResourceManager.GetString("Clear_Logic_Form", resourceCulture);

		public static string Config => ResourceManager.GetString("Config", resourceCulture);

		public static string Deivce => ResourceManager.GetString("Deivce", resourceCulture);

		public static string Edit => ResourceManager.GetString("Edit", resourceCulture);

		public static string ErrorExistsInConfigs => ResourceManager.GetString("ErrorExistsInConfigs", resourceCulture);

		public static string InvalidLogicName => ResourceManager.GetString("InvalidLogicName", resourceCulture);

		public static string Log_ModifiedName => ResourceManager.GetString("Log_ModifiedName", resourceCulture);

		public static string Log_ResetLogic => ResourceManager.GetString("Log_ResetLogic", resourceCulture);

		public static string LogicName => ResourceManager.GetString("LogicName", resourceCulture);

		public static string Operate => ResourceManager.GetString("Operate", resourceCulture);

		public static string Prompt_CreatingGrid => ResourceManager.GetString("Prompt_CreatingGrid", resourceCulture);

		public static string Prompt_Reading => ResourceManager.GetString("Prompt_Reading", resourceCulture);

		public static string Prompt_Warn => ResourceManager.GetString("Prompt_Warn", resourceCulture);

		public static string Reset => ResourceManager.GetString("Reset", resourceCulture);

		public static string SerialNum => ResourceManager.GetString("SerialNum", resourceCulture);

		public static string UnnamedLogicChart => ResourceManager.GetString("UnnamedLogicChart", resourceCulture);

		public static string ValidatorLogicName => ResourceManager.GetString("ValidatorLogicName", resourceCulture);

		internal Resources()
		{
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	public partial class OfflineLogicView : UserControl
	{
		public OfflineLogicView()
		{
			InitializeComponent();
		}
	}
}

namespace GARDERA.DRALAVIA.LogicConfig
{
	internal abstract class BasicLogicConfig
	{
		protected Uri _uri;

		public abstract Control CreatPageControl(Uri tabUri);

		public abstract void LoadGrid(ParamConfigGroup dataGroup);

		public abstract void FireEvent();

		public abstract void RefreshData();

		public abstract void Save();

		public abstract IList<Uri> HasError();
	}
}
