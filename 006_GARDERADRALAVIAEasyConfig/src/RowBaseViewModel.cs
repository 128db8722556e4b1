/*
 * Row-level view model for a grid-like view, holding an enabled flag, an optional details text and
 * the row's cells. Whether the details are visible is derived from that text rather than stored.
 */
using System.Collections.ObjectModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class RowBaseViewModel:BaseViewModel
    {
        private bool _isRowEnabel;
        public bool IsRowEnabel
        {
            get { return _isRowEnabel; }
            set 
            {
                if (_isRowEnabel != value)
                {
                    _isRowEnabel = value;
                    Notify("IsRowEnabel");
                }
            }
        }

        private string _desc;
        public string RowDetails
        {
            get { return _desc; }
            set 
            {
                if (_desc != value)
                {
                    _desc = value;
                    Notify("RowDetails");
                    // IsRowDetailsVisible has no field of its own, so it has to be announced
                    // whenever the text it depends on changes.
                    Notify("IsRowDetailsVisible");
                }
            }
        }

        public bool IsRowDetailsVisible
        {
            get 
            {
                // Both null and empty text hide the details.
                if (string.IsNullOrEmpty(_desc))
                {
                    return false;
                }
                return true;
            }
        }

        public ObservableCollection<CellBaseViewModel> CellCollection
        {
            get;set;
        }

        public RowBaseViewModel()
        {
            CellCollection = new ObservableCollection<CellBaseViewModel>();
            // Starting from empty text makes new rows hide their details, and rows begin enabled.
            _desc = "";
            _isRowEnabel = true;
        }

        public override void RefreshView()
        {
        }
    }
}
