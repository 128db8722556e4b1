/*
 * Drives a max/min records page. It owns the grid view model set as the view's RecordGrid data
 * context, a StatisticalDataReader for ConfigUri, and two commands. Refresh starts a read and
 * shows a loading shade, and Export asks for an xlsx path and starts an export. Both completion
 * handlers close the shade, write an operation log for the error, cancel or success outcome, and
 * show errors in a message box. FillGrid pushes the reader's current group into the grid. The
 * constructor subscribes to the static DeviceFunction.PropertyChanged event, and FireEvent removes
 * that subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.Historical.Properties;
using Microsoft.Win32;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// 最大最小值记录视图模型
    /// </summary>
    public class MaxMinRecordsViewModel
    {
        private MaxMinRecordsView _recordView;

        private MaxMinGridViewModel _baseViewModel;

        /// <summary>
        /// FillGrid and both completion handlers cast this reader's DataGroup to HistoricDataGroup,
        /// so any other group type throws InvalidCastException there.
        /// </summary>
        private StatisticalDataReader _dataReader;

        /// <summary>
        /// 获取刷新命令
        /// </summary>
        public DelegateCommand RefreshCommand { get; private set; }

        /// <summary>
        /// 获取导出命令
        /// </summary>
        public DelegateCommand ExportCommand { get; private set; }

        /// <summary>
        /// 获取设备的配置信息
        /// </summary>
        public Uri ConfigUri { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaxMinRecordsViewModel" /> class.
        /// </summary>
        /// <param name="view">最大最小值记录视图</param> 
        /// <param name="uri">设备配置信息</param>
        public MaxMinRecordsViewModel(MaxMinRecordsView view, Uri uri)
        {
            // ConfigUri has to be assigned before InitialGrid and InitialReader, because both pass
            // it on to the objects they create.
            this._recordView = view;
            this.ConfigUri = uri;
            this.RefreshCommand = new DelegateCommand(this.Refresh);
            this.ExportCommand = new DelegateCommand(this.Export);
            this.InitialGrid();
            this.InitialReader();
            this.HireEvent();
        }

        /// <summary>
        /// 向数据网格Grid插入对应数据
        /// </summary>
        /// <returns>分组名称</returns>
        public string FillGrid()
        {
            // Headers come from the group's DataPropertyName list and rows from its
            // DataItemCollection; the group name is returned to the caller.
            this.FillDataGridHeader(((HistoricDataGroup)this._dataReader.DataGroup).DataPropertyName);
            this.FillDataGridContent(this._dataReader.DataGroup.DataItemCollection);
            return ((HistoricDataGroup)this._dataReader.DataGroup).GroupName;
        }

        /// <summary>
        /// 刷新数据网格Grid
        /// </summary>
        public void RefreshDataGridContent()
        {
            // Goes through the command instead of calling Refresh directly. Refresh ignores the
            // ConfigUri argument.
            if (this.RefreshCommand != null)
            {
                this.RefreshCommand.Execute(this.ConfigUri);
            }
        }

        /// <summary>
        /// 解除绑定
        /// </summary>
        public void FireEvent()
        {
            // DeviceFunction.PropertyChanged is static, so until this runs the handler keeps this
            // instance reachable and keeps forwarding changes to the grid.
            DeviceFunction.PropertyChanged -= this.ParameterConfigChanged;
        }

        private void InitialGrid()
        {
            this._baseViewModel = new MaxMinGridViewModel(this._recordView.RecordGrid, this.ConfigUri);
            this._recordView.RecordGrid.DataContext = this._baseViewModel;
            // When the grid reports that its analysis is complete, OnAnalysisComplete runs the
            // refresh command again, which starts another read.
            this._baseViewModel.AnalysisComplete += this.OnAnalysisComplete;
        }

        private void InitialReader()
        {
            this._dataReader = new StatisticalDataReader(this.ConfigUri);
            this._dataReader.ReadDataCompleted += this.OnReadDataCompleted;
            this._dataReader.ExportDataCompleted += this.OnExportDataCompleted;
        }

        /// <summary>
        /// 向数据网格Grid插入列
        /// </summary>
        /// <param name="headList">列表头集合</param>
        private void FillDataGridHeader(List<string> headList)
        {
            // Wraps each header string in a DatagridHeader. The null second argument passes no
            // sort list for this page.
            List<DatagridHeader> heads = headList.Select(headStr => new DatagridHeader
            {
                HeaderDesc = headStr
            }).ToList();
            this._baseViewModel.FillDataGridHeader(heads, null);
        }

        /// <summary>
        /// 向数据网格Grid插入行
        /// </summary>
        /// <param name="contentList">行参数集合</param>
        private void FillDataGridContent(List<ParameterConfig> contentList)
        {
            this._baseViewModel.FillDataGridContent(contentList);
        }

        private void Refresh(object o)
        {
            CancellationTokenSource source = new CancellationTokenSource();
            // The shade shown next stays up until OnReadDataCompleted closes it.
            this._dataReader.BeginReadData(source.Token);
            PromptService.ShowShade(null, Resources.Prompt_Loading, null);
        }

        //// 读取设备数据完成事件
        private void OnReadDataCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // The shade is closed first, so it goes away whatever the outcome. The device model is
            // used only in the log text and stays empty when no online device is found.
            PromptService.CloseShadeImmediately();
            OnlineDevice device = OnlineConfigService.GetConnectedDeviceByUri(this.ConfigUri).OnlineDevice;
            string modelStr = string.Empty;
            if (device != null)
            {
                modelStr = device.ModelInfo.Model;
            }

            // An error takes precedence over Cancelled. A failed read is logged with only the
            // first line of the error message but shown in full in a message box, a cancelled read
            // is only logged, and any other outcome logs a success entry.
            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ReadFromDevice_Failed, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName, LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(
                    Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Failed);
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ReadFromDevice_Cancel, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName));
            }
            else
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ReadFromDevice, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName));
            }
        }

        private void Export(object o)
        {
            // InitialDirectory reuses the last export folder, and the filter is built from
            // Resources.Export_SelectFilter with xlsx.
            SaveFileDialog dlg = new SaveFileDialog
            {
                InitialDirectory = AppConfig.DefaultReportDirectory,
                Title = Resources.Export_SelectPath,
                Filter = string.Format(Resources.Export_SelectFilter, "xlsx"),  
            };

            // ShowDialog returns bool?, so comparing it with true treats both cancel and null as
            // no export.
            if (dlg.ShowDialog() == true)
            {
                string filePath = dlg.FileNames[0];
                CancellationTokenSource source = new CancellationTokenSource();
                // Remembers the chosen folder for the next export dialog before the export starts.
                AppConfig.DefaultReportDirectory = System.IO.Path.GetDirectoryName(filePath);
                this._dataReader.BeginExportData(filePath, source.Token, null);
                PromptService.ShowShade(null, Resources.Prompt_ExportingData, null);
            }
        }

        /// <summary>
        /// 导出数据完成后的方法
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="arg">完成的事件参数</param>
        private void OnExportDataCompleted(object sender, AsyncCompletedEventArgs arg)
        {
            // Follows the same pattern as OnReadDataCompleted with the export log texts: the shade
            // is closed, then a failed, cancelled or success entry is written.
            PromptService.CloseShadeImmediately();
            OnlineDevice device = OnlineConfigService.GetConnectedDeviceByUri(this.ConfigUri).OnlineDevice;
            string modelStr = string.Empty;
            if (device != null)
            {
                modelStr = device.ModelInfo.Model;
            }

            if (arg.Error != null)
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ExportHistory_Failed, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName, LogMangerService.GetFirstRowStr(arg.Error.Message)));
                PromptService.ShowExceptionMessageBox(
                    Resources.Prompt_Warn, arg.Error.Message, MessageBoxButton.OK, MessageImage.Failed);
            }
            else if (arg.Cancelled)
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ExportHistory_Cancel, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName));
            }
            else
            {
                LogMangerService.WriteOperateLog(
                    DateTime.Now,
                    string.Format(Resources.Log_ExportHistory, modelStr, ((HistoricDataGroup)this._dataReader.DataGroup).GroupName));
            }
        }

        /// <summary>
        /// 参数改变时触发的方法
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="arg">参数改变时事件参数</param>
        private void ParameterConfigChanged(object sender, ConfigPropertyChangedEventArgs arg)
        {
            // Changes from other configurations are ignored. Only events whose ConfigUri passes
            // this page's ConfigUri.IsBaseOf check reach the grid view model.
            if (this.ConfigUri.IsBaseOf(arg.ConfigUri))
            {
                this._baseViewModel.ParameterConfigChanged(sender, arg);
            }
        }

        private void HireEvent()
        {
            DeviceFunction.PropertyChanged += this.ParameterConfigChanged;
        }

        //// 解析数据后触发界面刷新
        private void OnAnalysisComplete(object sender, EventArgs arg)
        {
            // RefreshCommand is assigned in the constructor before InitialGrid subscribes this
            // handler, so it is set whenever this runs.
            if (this.RefreshCommand != null)
            {
                this.RefreshCommand.Execute(this.ConfigUri);
            }
        }
    }
}
