/*
 * Drives the enumeration picker dialog. The constructor builds one root group node and fills the
 * candidates by reading the config's Candidates property through reflection. It preselects the
 * candidate whose description equals the current value and makes itself the window's DataContext.
 * Selecting the root node at the end of construction filters the grid's default collection view by
 * group range and keyword, and the visible rows are then renumbered from 1. Search and Clear
 * re-run that filter. Confirm closes the window with DialogResult true and Cancel with false.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using System.Windows.Data;
using System.Collections.ObjectModel;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class EnumerableConfigDialogViewModel : DialogBaseViewModel
    {
        #region Fields

        private Window _win;
        private EnumGridItemViewModel _selectedCandidate;
        private string _keyword;
        private readonly ListCollectionView _candidatesCollectionView;
        private DelegateCommand _search;
        private DelegateCommand _clear;

        #endregion

        #region Properties
        
        public string ConfigTitle { get; private set; }
        
        public EnumGroupTreeNodeViewModel SelectedNode { get; private set; }
        
        public EnumGridItemViewModel SelectedCandidate
        {
            get { return _selectedCandidate; }
            set
            {
                if (_selectedCandidate != value)
                {
                    _selectedCandidate = value;
                    Notify("SelectedCandidate");
                }
            }
        }
        
        /// <summary>
        /// Returns the description of the chosen candidate, not its key, or an empty string when
        /// nothing is chosen.
        /// </summary>
        public string SelectedValue
        {
            get
            {
                if (SelectedCandidate != null)
                {
                    return SelectedCandidate.ItemDesc;
                }
                return string.Empty;
            }
        }
        
        public string Keyword
        {
            get { return _keyword; }
            set
            {
                if (_keyword != value)
                {
                    _keyword = value;
                    Notify("Keyword");
                }
            }
        }
       
        public ObservableCollection<EnumGroupTreeNodeViewModel> GroupNodes { get; private set; }
        
        public ObservableCollection<EnumGridItemViewModel> Candidates { get; private set; }

        #endregion
        #region Constructor Summary
        public EnumerableConfigDialogViewModel(Window win, ParameterConfig config)
        {
            _win = win;
            ConfigTitle = config.Name;
            EnumGroupTreeNodeViewModel selectedNode = InitGroupNodes(config);

            InitCandidates(config);

            // The view must exist before the node is selected below. Selecting it fires
            // OnNodeSelected, which filters this view, and FilterCandidates returns early while
            // the view is null.
            _candidatesCollectionView =
                (ListCollectionView)CollectionViewSource.GetDefaultView(Candidates);
            // Applies the initial filter: Keyword is still null here and is treated as empty, so
            // every candidate in range shows.
            selectedNode.IsSelected = true;
            selectedNode.IsExpanded = true;

            _win.DataContext = this;
        }

        private EnumGroupTreeNodeViewModel InitGroupNodes(ParameterConfig config)
        {
            GroupNodes = new ObservableCollection<EnumGroupTreeNodeViewModel>();
            // The root spans 0 to 1, matching the bounds InitCandidates gives every candidate, so
            // all candidates fall inside its range.
            EnumGroupTreeNodeViewModel node = new EnumGroupTreeNodeViewModel(config.Name, 0, 1);
            node.NodeSelected += OnNodeSelected;
            GroupNodes.Add(node);
            return node;
        }

        private void OnNodeSelected(object sender, EventArgs eventArgs)
        {
            SelectedNode = sender as EnumGroupTreeNodeViewModel;
            FilterCandidates(Keyword);
        }

        private void InitCandidates(ParameterConfig config)
        {
            Candidates = new ObservableCollection<EnumGridItemViewModel>();
            // Because the property is found by name, a config type without Candidates leaves the
            // list empty. A value that is not a Dictionary<long, string> makes the cast throw.
            PropertyInfo propertyInfo = config.GetType().GetProperty("Candidates");
            if (propertyInfo != null)
            {
                Dictionary<long, string> candidateList = (Dictionary<long, string>)propertyInfo.GetValue(config, null);

                // Row numbers start at 1 and follow the dictionary's enumeration order.
                int i = 1;
                EnumGridItemViewModel item;
                foreach (KeyValuePair<long, string> candidate in candidateList)
                {
                    item = new EnumGridItemViewModel(0, 1, i, candidate.Key, candidate.Value);
                    // Matching compares descriptions with config.Value, not keys. If several
                    // descriptions match, the last one stays selected.
                    if (config.Value == candidate.Value)
                    {
                        SelectedCandidate = item;
                    }
                    Candidates.Add(item);

                    i++;
                }
            }
        }

        #endregion
        #region Search

        /// <summary>
        /// Created on first access and reused after that, as is Clear.
        /// </summary>
        public ICommand Search
        {
            get
            {
                if (_search == null)
                {
                    _search = new DelegateCommand(Search_Execute);
                }
                return _search;
            }
        }

        private void Search_Execute(object parameter)
        {
            // Any parameter that is not a string becomes null, which FilterCandidates turns into
            // an empty keyword.
            FilterCandidates(parameter as string);
        }

        public ICommand Clear
        {
            get
            {
                if (_clear == null)
                {
                    _clear = new DelegateCommand(Clear_Execute);
                }
                return _clear;
            }
        }

        private void Clear_Execute(object parameter)
        {
            // Clears the bound TextBox directly and re-filters with an empty keyword. Any other
            // parameter does nothing.
            TextBox txt = parameter as TextBox;
            if (txt != null)
            {
                txt.Clear();
                FilterCandidates(string.Empty);
            }
        }

        #endregion
        #region Confirm/Cancel

        protected override bool CanConfirmExcute(object o)
        {
            // Confirm is enabled only when the command parameter is a candidate row.
            return o is EnumGridItemViewModel;
        }

        protected override void Confirm(object o)
        {
            _win.DialogResult = true;
            _win.Close();
        }

        protected override void Cancel(object o)
        {
            _win.DialogResult = false;
            _win.Close();
        }

        #endregion
        #region Method

        /// <summary>
        /// The range comes from the selected node, so this does nothing until a node has been
        /// selected.
        /// </summary>
        private void FilterCandidates(string keyword)
        {
            if (keyword == null)
                keyword = string.Empty;
            if (SelectedNode != null)
            {
                FilterCandidates(SelectedNode.Left, SelectedNode.Right, keyword);
            }
        }

        private void FilterCandidates(long left, long right, string keyword)
        {
            if (_candidatesCollectionView == null)
            {
                return;
            }
            // Assigning Filter makes the view re-check every candidate. An item is kept when its
            // GroupNodeLeft lies within [left, right] and its description contains the keyword,
            // compared case-sensitively. An empty keyword matches every description.
            _candidatesCollectionView.Filter = o =>
                {
                    EnumGridItemViewModel enumItemModel = (EnumGridItemViewModel)o;
                    return enumItemModel.GroupNodeLeft >= left && enumItemModel.GroupNodeLeft <= right &&
                           enumItemModel.ItemDesc.Contains(keyword);
                };
            RefreshItemIndexAfterFilter(_candidatesCollectionView);
        }

        /// <summary>
        /// Renumbers the visible rows 1..Count in view order. For example, if only the 2nd and 5th
        /// candidates pass, they become 1 and 2, and hidden items keep their old ItemIndex.
        /// </summary>
        private void RefreshItemIndexAfterFilter(ListCollectionView collectionView)
        {
            int itemCount = collectionView.Count;
            for (int i = 0; i < itemCount; i++)
            {
                EnumGridItemViewModel item = (EnumGridItemViewModel)collectionView.GetItemAt(i);
                item.ItemIndex = i + 1;
            }
        }
        #endregion
   }
}
