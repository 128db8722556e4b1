using System;
using System.Collections.Generic;
using System.Windows.Input;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using GARDERA.DRALAVIA.ParamConfig;
using GARDERA.ZENRIREX.Framework.Presentation;
using Uri = GARDERA.DRALAVIA.EasyConfig.Uri;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.DeviceControl
{
    /// <summary>
    /// Sends the control command named by the parameter Uri. A command that writes a parameter
    /// first shows the parameter for editing in WriteParametersView and is sent once the user
    /// confirms it.
    /// </summary>
    public class DeviceOperateCommand : ICommand
    {
        private readonly Uri _tabUri;

        public DeviceOperateCommand(Uri tabUri)
        {
            _tabUri = tabUri;
        }

        public void Execute(object parameter)
        {
            var cmdUri = parameter as Uri;
            if (cmdUri == null || !_tabUri.IsBaseOf(cmdUri))
            {
                return;
            }

            var writeCmd = OnlineConfigService.GetDeviceResource(cmdUri) as WriteParameterCommand;
            if (writeCmd != null && !EditParameter(writeCmd))
            {
                return;
            }

            OnlineConfigService.SendControlCommand(cmdUri, null);
        }

        /// <summary>
        /// Shows the command's parameter in WriteParametersView; true when the window is closed
        /// with OK, the parameter has no error and the user confirms writing it.
        /// </summary>
        private bool EditParameter(WriteParameterCommand writeCmd)
        {
            var view = new WriteParametersView { Owner = WorkbenchSingleton.MainWindow, Title = writeCmd.CommandName };
            var gridViewModel = new ParamConfigGridViewModel(view.ConfigGrid, _tabUri);
            view.ConfigGrid.DataContext = gridViewModel;
            gridViewModel.FillDataGridHeader(new List<DatagridHeader>
                {
                    new DatagridHeader { HeaderDesc = ParamConfig.Properties.Resources.DataGid_Header_Option },
                    new DatagridHeader { HeaderDesc = ParamConfig.Properties.Resources.DataGid_Header_Config },
                    new DatagridHeader { HeaderDesc = ParamConfig.Properties.Resources.DataGid_Header_Desc }
                });
            gridViewModel.FillDataGridContent(new List<ParameterConfig> { writeCmd.CommandParameter });

            // The search box finds cells of the grid, as on the parameter panes.
            var searchViewModel = new SearchViewModel();
            view.SearchTextBox.DataContext = searchViewModel;
            searchViewModel.Search += (sender, args) =>
            {
                DataGridBaseViewModel currentCell;
                var searchedCells = new List<DataGridBaseViewModel>();
                gridViewModel.Search(searchViewModel.SearchStr, searchedCells, out currentCell);
                searchViewModel.CurrentCell = currentCell;
                searchViewModel.SearchedCellList = searchedCells;
            };
            searchViewModel.CurrentCellChanged += (sender, args) =>
            {
                if (searchViewModel.CurrentCell != null)
                {
                    view.ConfigGrid.DataGrid.ScrollIntoView(searchViewModel.CurrentCell.Row);
                }
            };

            return view.ShowDialog() == true
                   && gridViewModel.CheckErrors().Count == 0
                   && PromptService.ShowConfirmView(new List<string> { writeCmd.CommandParameter.Name });
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;
    }
}
