/*
 * One candidate row in the enumeration picker grid. The group bounds, key and description are
 * fixed at construction. ItemIndex is the displayed row number, and the dialog rewrites it after
 * each filter with a change notification.
 */
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.ParamConfig
{
    public class EnumGridItemViewModel : BaseViewModel
    {
        #region Properties

        public long GroupNodeLeft { get; private set; }
       
        public long GroupNodeRight { get; private set; }
       
        private long _itemIndex;
       public long ItemIndex
        {
            get { return _itemIndex; }
            set
            {
                // Notifies only on a real change, so renumbering after a filter leaves rows whose
                // position stayed the same untouched.
                if (_itemIndex != value)
                {
                    _itemIndex = value;
                    Notify("ItemIndex");
                }
            }
        }

        public long ItemKey { get; private set; }

        public string ItemDesc { get; private set; }

        #endregion

        #region Constructor Summary
        
        public EnumGridItemViewModel(long left, long right, long index, long key, string desc)
        {
            GroupNodeLeft = left;
            GroupNodeRight = right;
            ItemIndex = index;
            ItemKey = key;
            ItemDesc = desc;
        }

        #endregion
        #region Method Summary
        
        public override void RefreshView()
        {
        }
        #endregion
   }
}
