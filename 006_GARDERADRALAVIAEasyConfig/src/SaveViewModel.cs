/*
 * Backs a save dialog that lists files as selectable rows in a one-column grid. The constructor
 * builds the column, adds one row per file, then resets the select-all state. SelectFileUris
 * collects the selected rows' URIs on each read, and Confirm or Cancel sets the view's result
 * before closing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARDERA.DRALAVIA.EasyConfig.Properties;

namespace GARDERA.DRALAVIA.EasyConfig
{
    class SaveViewModel : DialogBaseViewModel
    {
        SaveView _view;
        public SaveViewModel(SaveView view, List<SaveFileInfo> fileInfos)
        {
            this._view = view;
            // Created first because CreateColumns and FillContent both write into it.
            this.DataViewModel = new AllSelectViewModel(view.SelectView);
            CreateColumns();
            FillContent(fileInfos);           
        }

        public AllSelectViewModel DataViewModel { get; set; }

        public List<Uri> SelectFileUris
        {
            get
            {
                return this.QueryDataGroups();
            }
        }

        private void CreateColumns()
        {
            List<DatagridHeader> headers = new List<DatagridHeader>()
            {
                new DatagridHeader()
                {
                    HeaderDesc=Resources.FilePathColumnDesc.Localize(),
                    ColumnWidth=200
                }
            };

            DataViewModel.CreateColumn(headers);
        }

        private void FillContent(List<SaveFileInfo> fileInfos)
        {
            for (int i = 0; i < fileInfos.Count; i++)
            {
                AllSelectRowViewModel row = new AllSelectRowViewModel(fileInfos[i].FileUri)
                {
                    ClickCmd = this.DataViewModel.SelectedSingleCmd,
                    IsSelectEnable = true,
                    RowDetails = fileInfos[i].FileDetails
                };

                // The path is the row's only cell, matching the single header column.
                row.CellCollection.Add(new TextBlockBaseViewModel(fileInfos[i].FilePath, fileInfos[i].FileUri));
                this.DataViewModel.RowCollection.Add(row);
            }

            // Called after all rows are added so the select-all state reflects the full list.
            this.DataViewModel.ResetAllSelectState();
        }

        private List<Uri> QueryDataGroups()
        {
            // Empty when no row is selected.
            return DataViewModel.RowCollection.Where(row => row.IsSelect).Select(row => row.RowUri).ToList();
        }

        protected override void Confirm(object o)
        {
            _view.Result = true;
            _view.Close();
        }

        protected override void Cancel(object o)
        {
            _view.Result = false;
            _view.Close();
        }

        /// <summary>
        /// Confirm stays enabled even when no row is selected.
        /// </summary>
        protected override bool CanConfirmExcute(object o)
        {
            return true;
        }
    }
}
