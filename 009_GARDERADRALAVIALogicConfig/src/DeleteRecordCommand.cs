/*
 * Implements a command that, given a configuration Uri, asks the user to confirm and then clears
 * the logic charts of that online group. Execute and CanExecute each look up the group through
 * OnlineConfigService. Execute lists the names of LogicChartConfig entries not marked SkipToWrite,
 * with BuildChartName giving blank names a resource fallback, and calls ClearLogicCharts only when
 * the prompt returns true. RaiseCanExecuteChanged lets an owner make bound controls call
 * CanExecute again.
 */
using System;
using System.Windows.Input;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.LogicConfig.Properties;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.LogicConfig
{
    internal class DeleteRecordCommand : ICommand
    {
        public void Execute(object parameter)
        {
            // A parameter that is not a Uri, including null, makes Execute do nothing.
            var uri = parameter as Uri;
            if (uri != null)
            {
                var configGroup = OnlineConfigService.GetFunctionGroupData(uri) as ParamConfigGroup;
                if (configGroup != null)
                {
                    //待清除的逻辑图
                    var itemLists = configGroup.ParameterConfigData.Where(o => !o.SkipToWrite && o is LogicChartConfig);
                    List<String> errorNames = itemLists.Select(BuildChartName).ToList();

                    // ClearLogicCharts runs only after ShowConfirmView returns true; declining
                    // skips the call.
                    if (PromptService.ShowConfirmView(errorNames))
                    {
                        OnlineConfigService.ClearLogicCharts(uri);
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
                    // Enabled when at least one entry of any type is not marked SkipToWrite; for
                    // example, three entries with two skipped still give true.
                    var itemLists = configGroup.ParameterConfigData.Where(o => !o.SkipToWrite);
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
            // The cast relies on the caller having filtered to LogicChartConfig, as Execute does
            // with its is-check; any other type would throw InvalidCastException.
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
