/*
 * Writes a logic configuration group to the connected device after two gates: the device's own
 * error report must be empty, and the user must confirm the list of chart names to be written.
 * CanExecute enables the command while any entry is not marked SkipToWrite. RaiseCanExecuteChanged
 * lets an owner make bound controls query it again, and BuildChartName gives unnamed charts a
 * resource fallback name.
 */
using System;
using System.Windows.Input;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.LogicConfig.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    internal class WriteToDeviceCommand : ICommand
    {
        public void Execute(object parameter)
        {
            var uri = parameter as Uri;
            if (uri != null)
            {
                //发送到设备端需要处理ControlSet
                var device = OnlineConfigService.GetConnectedDeviceByUri(uri);
                // When no connected device is found, the error check is skipped and the flow
                // continues to the group lookup.
                if (device != null)
                {
                    var errors = new List<String>();
                    device.GetErrorInfo(errors, uri);
                    // Any collected error aborts before the confirmation prompt and shows the
                    // messages instead.
                    if (errors.Count > 0)
                    {
                        //配置中有不可识别的错误，不能写入
                        PromptService.ShowErrorBox(errors,Resources.ErrorExistsInConfigs);
                        return;
                    }
                }
                var configGroup = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;   
                if (configGroup != null)
                {
                    //参数写入
                    List<String> errorNames = configGroup.ParameterConfigData
                                                                .Where(o => !o.SkipToWrite)
                                                                .Where(o => o is LogicChartConfig)   
                                                                .Select(BuildChartName)
                                                                .ToList();

                    // The write runs only on confirmation. For example, with A marked SkipToWrite,
                    // chart B, and an entry C of another type, the prompt lists just B.
                    if (PromptService.ShowConfirmView(errorNames))
                    {
                        var token = new CancellationTokenSource();
                        OnlineConfigService.WriteGroupDataToDevice(uri, token.Token);
                    }
                }
            }
        }

        public bool CanExecute(object parameter)
        {
            var uri = parameter as Uri;
            if (uri != null)
            {
                var configGroup = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (configGroup != null)
                {
                    //参数写入
                    var itemLists = configGroup.ParameterConfigData.Where(o => !o.SkipToWrite);
                    // True as soon as one non-skipped entry of any type exists, even if it is not
                    // a LogicChartConfig.
                    return itemLists.ToList().Count > 0;
                }
            }
            return false;
        }

        /// <summary>
        /// 更改CanExecute()函数值
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanExecuteChanged;

        #region Private Method
        /// <summary>
        /// 获取名称，如果名称为空返回"未命名逻辑图"
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        private string BuildChartName(ParameterConfig config)
        {
            // Relies on the caller's is-filter; an entry of another type would throw
            // InvalidCastException.
            var logicConfig = (LogicChartConfig)config;
            if (string.IsNullOrEmpty(logicConfig.ChartName))
            {
                return Resources.UnnamedLogicChart;
            }
            return logicConfig.ChartName;
        }
        #endregion
    }
}
