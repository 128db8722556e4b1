/*
 * A node of the group tree in the enumeration picker. Its Left/Right range decides which grid
 * items stay visible while it is selected. Selecting a node raises NodeSelected, which the dialog
 * view model handles by re-filtering the candidates. IsExpanded is only a notified UI flag, and
 * Children starts empty.
 */
using System;
using System.Collections.ObjectModel;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class EnumGroupTreeNodeViewModel : BaseViewModel
    {
        #region Properties
        
        /// <summary>
        /// When this node is selected, Left and Right are the inclusive bounds for each item's
        /// GroupNodeLeft. For example, 0 and 1 admit items whose GroupNodeLeft is 0 or 1.
        /// </summary>
        public long Left { get; set; }

        public long Right { get; set; }
        
        public int Level { get; set; }
        #endregion

        #region Define Event
        public event EventHandler NodeSelected;
        #endregion
        #region Fields

        private bool _isSelected;
        private bool _isExpanded;

        #endregion
        #region Properties

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Notify("IsSelected");
                    // Raised only on the change to selected, never on deselection, and only after
                    // the IsSelected notification has gone out.
                    if (_isSelected && NodeSelected != null)
                    {
                        NodeSelected(this, EventArgs.Empty);
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    Notify("IsExpanded");
                }
            }
        }

        public string NodeText { get; private set; }

        public ObservableCollection<EnumGroupTreeNodeViewModel> Children { get; private set; }

        #endregion
        #region Constructor Summary
        /// <summary>
        /// Left, Right and Level stay 0 unless set afterwards or passed to the other constructor.
        /// </summary>
        public EnumGroupTreeNodeViewModel(string text)
        {
            NodeText = text;
            Children = new ObservableCollection<EnumGroupTreeNodeViewModel>();
        }

        public EnumGroupTreeNodeViewModel(string text, long left, long right)
            : this(text)
        {
            Left = left;
            Right = right;
        }
        #endregion
        #region Method Summary

        public override void RefreshView()
        {
        }

        #endregion
    }
}
