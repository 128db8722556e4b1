/*
 * Holds the state of a grid search: the search text, the list of matching cells and the cell
 * currently shown. Setting SearchStr raises Search so that a listener can fill SearchedCellList.
 * NextCmd and PrevCmd then step through that list, wrapping around and skipping cells whose row
 * cannot be shown. Changing CurrentCell moves the IsSelected flag from the old cell to the new one
 * and raises CurrentCellChanged so that the view can follow.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using GARDERA.DRALAVIA.ControlLibrary;
using GARDERA.DRALAVIA.EasyConfig;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using DataGridBaseViewModel = GARDERA.DRALAVIA.ControlLibrary.DataGridBaseViewModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class SearchViewModel : BaseViewModel
    {
        #region 数据定义

        private string _searchStr;

        private DataGridBaseViewModel _currentCell;

        private List<DataGridBaseViewModel> _searchedCellList;
        #endregion

        #region 事件

        public event EventHandler Search;

        public event EventHandler CurrentCellChanged;

        private DelegateCommand _clearCmd;
        private DelegateCommand _nextCmd;
        private DelegateCommand _prevCmd;

        #endregion

        #region 绑定属性

        public string SearchStr
        {
            get { return _searchStr; }
            set
            {
                // Search is raised only on an actual change, so setting the same text twice does
                // not search again.
                if (_searchStr != value)
                {
                    _searchStr = value;
                    Notify("SearchStr");
                    if(Search!=null)
                    {
                        Search(this, null);
                    }
                }
            }
        }

        public DataGridBaseViewModel CurrentCell
        {
            get { return _currentCell; }
            set
            {
                // Through this setter only one cell at a time is selected. The previous cell is
                // deselected before the new one is selected, and null just clears the selection.
                if(_currentCell!=value)
                {
                    if (_currentCell != null)
                    {
                        _currentCell.IsSelected = false;
                    }
                    _currentCell = value;
                    if (_currentCell != null)
                    {
                        _currentCell.IsSelected = true;
                    }
                    if (CurrentCellChanged != null)
                    {
                        CurrentCellChanged(this, null);
                    }
                }
            }
        }

        public ICommand ClearCmd
        {
            get
            {
                return _clearCmd;
            }
        }
        public ICommand NextCmd
        {
            get
            {
                return _nextCmd;
            }
        }
        public ICommand PrevCmd
        {
            get
            {
                return _prevCmd;
            }
        }

        /// <summary>
        /// 搜索到的列表
        /// </summary>
        public List<DataGridBaseViewModel> SearchedCellList
        {
            get { return _searchedCellList; }
            set
            {
                // The box shows the count of hits, so a new list is announced.
                _searchedCellList = value;
                // There is no equality check, so assigning the same list again still raises the
                // notification.
                Notify("SearchedCellList");
            }
        }

        #endregion

        private void Clear(object o)
        {
            // Clearing goes through SearchStr, so Search is raised unless the text was already
            // empty.
            SearchStr = "";
        }

        private void Next(object o)
        {
            // With a single hit there is nowhere to move, so the current cell is kept.
            if (SearchedCellList.Count == 1)
            {
                return;
            }
            // Scans forward from the current hit, then wraps to the start and stops just before
            // it. For example, with four hits, the current one at index 2 and index 3 hidden,
            // index 0 is selected. If CurrentCell is not in the list, IndexOf gives -1 and the
            // scan starts at 0. If there is no other visible hit, nothing changes.
            int index = SearchedCellList.IndexOf(CurrentCell);
            bool finded = false;
            for (int i = index + 1; i < SearchedCellList.Count; ++i)
            {
                if (SearchedCellList[i].Row.CanVisible)
                {
                    CurrentCell = SearchedCellList[i];
                    finded = true;
                    break;
                }
            }
            if (!finded)
            {
                for (int i = 0; i < index; ++i)
                {
                    if (SearchedCellList[i].Row.CanVisible)
                    {
                        CurrentCell = SearchedCellList[i];
                        break;
                    }
                }
            }
        }

        private void Prev(object o)
        {
            if (SearchedCellList.Count == 1)
            {
                return;
            }
            // Mirrors Next: scans backwards from the current hit, then wraps from the end down to
            // just after it. For example, with the current hit at index 0 of three hits, index 2
            // is selected if its row can be shown.
            int index = SearchedCellList.IndexOf(CurrentCell);
            bool finded = false;
            for(int i=index-1;i>=0;--i)
            {
                if (SearchedCellList[i].Row.CanVisible)
                {
                    CurrentCell = SearchedCellList[i];
                    finded = true;
                    break;
                }
            }
            if(!finded)
            {
                for(int i=SearchedCellList.Count-1;i>index;--i)
                {
                    if (SearchedCellList[i].Row.CanVisible)
                    {
                        CurrentCell = SearchedCellList[i];
                        break;
                    }
                }
            }
        }

        private bool CanExcute(object o)
        {
            // Next and Prev are enabled only while a non-null, non-empty hit list exists.
            if (SearchedCellList != null && SearchedCellList.Count > 0)
            {
                return true;
            }

            return false;
        }

        public SearchViewModel()
        {
            _searchStr = "";
            _clearCmd = new DelegateCommand(Clear);
            _nextCmd = new DelegateCommand(Next, CanExcute);
            _prevCmd = new DelegateCommand(Prev, CanExcute);
            _currentCell = null;
        }

        public override void RefreshView()
        {
            
        }
    }
}
