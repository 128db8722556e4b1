/*
 * Drives a dialog in which the user picks which exportable function groups go into an .xlsx report
 * and where to save it. The constructor builds a two-column selectable grid in DownloadContent,
 * one row per non-null group, and proposes a default path under AppConfig.DefaultReportDirectory.
 * The Select command lets the user change the path through a save dialog. Confirm is enabled only
 * while a row is selected; it stores the chosen directory back into AppConfig and closes the view
 * with DialogResult true, and GenerateDataGroups then yields the URIs of the selected rows.
 */
namespace GARDERA.DRALAVIA.EasyConfig
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using GARDERA.DRALAVIA.EasyConfig.Properties;
    using GARDERA.ZENRIREX.Framework;
    using System.IO;
    using Microsoft.Win32;

    internal class GenerateGraphViewModel<T> : DialogBaseViewModel where T : IExportableFunctionGroup
    {
        /// <summary>
        /// 导出路径
        /// </summary>
        private string _exportPath;

        private readonly GenerateGraphView _generateView;

        private readonly DelegateCommand _selectCmd;

        /// <summary>
        /// 可选择的内容列表
        /// </summary>
        public AllSelectViewModel DownloadContent { get; private set; }

        /// <summary>
        /// 导出路径
        /// </summary>
        public string ExportPath
        {
            get
            {
                return _exportPath;
            }
            set
            {
                if (_exportPath != value)
                {
                    _exportPath = value;
                    Notify("ExportPath");
                }
            }
        }


        /// <summary>
        /// 配置组Uri
        /// </summary>
        public List<Uri> GenerateDataGroups
        {
            // Rebuilt on every read from the current row selections, so it reflects the grid at
            // the moment of access rather than a snapshot.
            get { return QueryDataGroups(); }
        }

        public ICommand SelectedCmd
        {
            get { return _selectCmd; }
        }

        #region command methods
        private  void Select(object o)
        {
            // The dialog opens in the folder of the current path, and the Generate_Filter resource
            // is formatted with the extension xlsx.
            string directory = Path.GetDirectoryName(_exportPath);
            SaveFileDialog openFileDialog = new SaveFileDialog { InitialDirectory = directory, Title = Resources.Generate_SelectPath, Filter = string.Format(Resources.Generate_Filter, "xlsx") };
            bool? flag = openFileDialog.ShowDialog();
            if (flag == true)
            {
                // Only the first chosen name is used; assigning through ExportPath rather than the
                // field raises Notify so the bound path updates.
                ExportPath = openFileDialog.FileNames[0];
            }
        }
        #endregion

        public GenerateGraphViewModel(GenerateGraphView view, IList<T> groups)
        {
            // DownloadContent must exist before CreateColumns and FillGrid use it; InitialFileName
            // writes the field directly, so no ExportPath notification fires during construction.
            DownloadContent = new AllSelectViewModel(view.SelectView);
            CreateColumns();
            this._selectCmd = new DelegateCommand(Select);
            this._generateView = view;
            this.InitialFileName();
            FillGrid(groups);
        }

       /// <summary>
        /// 初始化默认文件名和路径
       /// </summary>
        private void InitialFileName()
        {
            var directory = AppConfig.DefaultReportDirectory;
            // DefaultFileName receives the directory, a base name and the extension, and .xlsx is
            // appended to its result here.
            var fileName = StringProcessor.DefaultFileName(directory, "Report", ".xlsx");
            _exportPath = Path.Combine(directory, fileName+".xlsx");
        }

        /// <summary>
        /// 创建列
        /// </summary>
        private void CreateColumns()
        {
            // The two cells that FillGrid adds to each row fill these columns in this order: name
            // at width 300, description at width 200.
            List<DatagridHeader> headers = new List<DatagridHeader>
                {
                    new DatagridHeader { HeaderDesc = Resources.Generate_AllSelected_Item, ColumnWidth = 300 },
                    new DatagridHeader {HeaderDesc = Resources.AllSelected_Detail,ColumnWidth = 200}
                };
            DownloadContent.CreateColumn(headers);
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns>数据单元列表</returns>
        private List<Uri> QueryDataGroups()
        {
           
            return (from row in this.DownloadContent.RowCollection
                               where row.IsSelect
                               select row.RowUri).ToList(); 
        }

        /// <summary>
        /// 创建列表
        /// </summary>
        /// <param name="goupGroups">数据列表</param>
        private void FillGrid(IList<T> goupGroups)
        {
            foreach (var goupGroup in goupGroups)
            {
                // Null groups are skipped, so the grid can hold fewer rows than the list.
                if (goupGroup == null) continue;
                // The group's Uri is passed to the row, and QueryDataGroups later reads RowUri
                // from the selected rows; every row shares the grid's SelectedSingleCmd.
                AllSelectRowViewModel firstColumnData = new AllSelectRowViewModel(goupGroup.Uri)
                    {
                        ClickCmd = DownloadContent.SelectedSingleCmd,
                        IsSelectEnable = true
                    };
                firstColumnData.CellCollection.Add(new TextBlockBaseViewModel(GetConfigGroupName(goupGroup.Uri), goupGroup.Uri));
                firstColumnData.CellCollection.Add(new TextBlockBaseViewModel(goupGroup.Description, goupGroup.Uri));
                DownloadContent.RowCollection.Add(firstColumnData);
            }

            // The header's select-all state follows the rows, as in the save dialog.
            DownloadContent.ResetAllSelectState();
        }

        private string GetConfigGroupName(Uri groupUri)
        {
            // The URI's host is parsed as a Uri of its own and used as the base, and the relative
            // URI from it to the group URI becomes the displayed name.
            var path = new Uri(groupUri.Host);
            try
            {
                Uri relativeUri = path.MakeRelativeUri(groupUri);
                return relativeUri != null ? relativeUri.ToString() : string.Empty;
            }
            catch (Exception exception)
            {

                // On failure a warning is shown and the stack trace logged, and the row gets an
                // empty name while the grid fill carries on.
                PromptService.ShowExceptionMessageBox(Resources.Prompt_Warn, exception.Message, MessageBoxButton.OK,
                                                      MessageImage.Warn);
                LoggingService.Warn(exception.StackTrace);
                return string.Empty;
            }
          
        }


        protected override void Confirm(object o)
        {
            // With an empty path Confirm does nothing and the dialog stays open.
            if (!string.IsNullOrEmpty(_exportPath))
            {
                // The chosen directory becomes the default that InitialFileName reads the next
                // time the dialog opens.
                AppConfig.DefaultReportDirectory = Path.GetDirectoryName(_exportPath);
                _generateView.DialogResult = true;
                
                this._generateView.Close();
            }
           
        }

        protected override void Cancel(object o)
        {
            _generateView.DialogResult = false;
            _generateView.Close();
        }

        protected override bool CanConfirmExcute(object o)
        {
            return DownloadContent.SelectedRowCount > 0;
        }

    }

}
