/*
 * Tracks paging state for a record list: current page, total pages, total records and page size,
 * and keeps a formatted page description up to date for binding. Callers supply counts through
 * SetTotalRecords and SetCountPerPage, which recompute the page count and move the current page.
 * Four navigation commands step between pages, and their can-execute checks are based on the
 * current and total page. Each real change of CurrentPage notifies bindings, rebuilds PageDesc and
 * raises PageChanged. Setting TotalPage alone does neither of the last two.
 */
using System;
using GARDERA.DRALAVIA.Historical.Properties;
using GARDERA.DRALAVIA.ControlLibrary;
using BaseViewModel = GARDERA.DRALAVIA.ControlLibrary.BaseViewModel;
using GARDERA.DRALAVIA.EasyConfig;

namespace GARDERA.DRALAVIA.Historical
{
    /// <summary>
    /// The View Model of PageControl component
    /// </summary>
    public class PageVeiwModel : BaseViewModel
    {
        #region field
        private int _currentpage;
        private readonly string _recordDesc;
        private string _pageDesc;
        private int _totalPage;
        private int _totalRecord;
        private int _countPerPage;
        /// <summary>
        /// Gate checked by RaiseEvent: PageChanged is raised only while this is true. Both
        /// constructors and every navigation handler set it to true.
        /// </summary>
        private bool _isInternalChanged;
        #endregion

        #region constructor
        /// <summary>
        /// create an instance
        /// </summary>
        /// <param name="recordDesc">the record description on this page</param>
        public PageVeiwModel(string recordDesc)
        {
            _recordDesc = recordDesc;
            _pageDesc = Resources.Page_Default;
            _currentpage = 1;
            _totalPage = 1;
            _totalRecord = 0;
            _countPerPage = 1;

            _isInternalChanged = true;

            InitialCommand();
        }

        /// <summary>
        /// 创建模型
        /// </summary>
        public PageVeiwModel()
        {
            _recordDesc = Resources.Record;
            _pageDesc = Resources.Page_Default;
            _currentpage = 1;
            _totalPage = 1;
            _totalRecord = 0;
            _countPerPage = 1;

            _isInternalChanged = true;

            InitialCommand();
        }

        #endregion

        #region public Property
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get { return _currentpage; }
            set 
            {
                // Assigning the same page returns early, so nothing is notified or raised.
                // PageDesc is rebuilt before the event, so handlers see the new description.
                if (_currentpage != value)
                {
                    _currentpage = value;
                    Notify("CurrentPage");
                    RefreshPageInfo();

                    RaiseEvent(PageChanged);
                }
            }
        }
        /// <summary>
        /// 当前页的描述
        /// </summary>
        public string PageDesc
        {
            get { return _pageDesc; }
            set
            {
                if (_pageDesc != value)
                {
                    _pageDesc = value;
                    Notify("PageDesc");
                }
            }
        }
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get { return _totalPage; }
            set
            {
                if (_totalPage != value)
                {
                    _totalPage = value;
                    Notify("TotalPage");
                }
            }
        }

        #endregion

        #region command

        public DelegateCommand FirstPageCmd
        {
            get;
            private set;
        }

        public DelegateCommand PrevPageCmd
        {
            get;
            private set;
        }

        public DelegateCommand NextPageCmd
        {
            get;
            private set;
        }

        public DelegateCommand LastPageCmd
        {
            get;
            private set;
        }

        private void FirstPage(object o)
        {
            CurrentPage = 1;
          
            RefreshPageInfo();
            _isInternalChanged = true;
            RaiseEvent(PageChanged);
        }

        private void PrevPage(object o)
        {
            // The setter has no range check, so keeping the page at 1 or above relies on
            // PrevPageCanexcute.
            CurrentPage -= 1;

            RefreshPageInfo();
            _isInternalChanged = true;
            RaiseEvent(PageChanged);
        }

        /// <summary>
        /// Shared by FirstPageCmd and PrevPageCmd. Both are enabled only when there are several
        /// pages and the current page is not the first.
        /// </summary>
        private bool PrevPageCanexcute(object o)
        {
            if (_totalPage > 1 && _currentpage > 1)
            {
                return true;
            }
            return false;
        }

        private void NextPage(object o)
        {           
            CurrentPage += 1;

            RefreshPageInfo();
            _isInternalChanged = true;
            RaiseEvent(PageChanged);
        }

        private void LastPage(object o)
        {
            CurrentPage = _totalPage;

            RefreshPageInfo();
            _isInternalChanged = true;
            RaiseEvent(PageChanged);
        }

        /// <summary>
        /// Shared by NextPageCmd and LastPageCmd. This is false on the last page, which includes
        /// the single-page case.
        /// </summary>
        private bool NextPageCanexcute(object o)
        {
            if (_currentpage < _totalPage)
            {
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// 页面改变的之后的事件
        /// 如果只是修改TOTALPAGE，则不会引发该事件
        /// </summary>
        public event EventHandler<EventArgs> PageChanged;

        private void InitialCommand()
        {
            FirstPageCmd = new DelegateCommand(FirstPage, PrevPageCanexcute);
            PrevPageCmd = new DelegateCommand(PrevPage, PrevPageCanexcute);
            NextPageCmd = new DelegateCommand(NextPage, NextPageCanexcute);
            LastPageCmd = new DelegateCommand(LastPage, NextPageCanexcute);
        }

        private void RefreshPageInfo()
        {
            // The argument order follows the placeholders of Page_Total: total records, record
            // description, current page, total pages.
            PageDesc = string.Format(Resources.Page_Total, _totalRecord, _recordDesc, _currentpage, _totalPage);
        }

        private void RaiseEvent(EventHandler<EventArgs> handler)
        {
            // The handler is null when nothing is subscribed. The event arguments are passed as
            // null, so subscribers must not dereference them.
            if (_isInternalChanged && handler != null)
            {
                handler(this, null);
            }
        }

        /// <summary>
        /// 更换计算每页显示数量
        /// </summary>
        /// <param name="count"></param>
        public void SetCountPerPage(int count)
        {
            // A zero count would divide by zero below, and an unchanged size needs no
            // recalculation.
            if (count == 0 || count == _countPerPage)
            {
                return;
            }

            //计算出总页数
            int record = _totalRecord % count;
            // This is a ceiling division. For example, 25 records with a count of 10 gives 25 % 10
            // = 5, so 2 + 1 = 3 pages. Zero records is clamped to one page.
            int pages = ((record == 0) ? _totalRecord / count : _totalRecord / count + 1);
            TotalPage = (pages == 0) ? 1 : pages;

            //计算出第一条记录的序号
            int firstRecord = (_currentpage - 1) * _countPerPage + 1;
            //按去第一条记录的序号计算出跳转的页数
            int page = (int)Math.Ceiling((double)firstRecord / count);
            //跳转到指定页
            CurrentPage = page;

            // The page size is stored only after firstRecord has used the old size. For example,
            // page 3 at size 5 starts at record 11, and ceil(11 / 10) lands on page 2.
            _countPerPage = count;
            // The TotalPage setter does not rebuild the description, and CurrentPage skips it when
            // the page is unchanged, so it is rebuilt here.
            RefreshPageInfo();
        }

        /// <summary>
        /// Set TotalRecords
        /// </summary>
        /// <param name="total"></param>
        public void SetTotalRecords(int total)
        {
            if (total == 0)
            {
                _totalRecord = 0;
                TotalPage = 1;
                CurrentPage = 1;
                RefreshPageInfo();
            }
            else if (total != _totalRecord)
            {              
                // The setter rebuilds PageDesc while _totalRecord still holds the old total. The
                // refresh after the assignment below corrects it.
                CurrentPage = 1;
                int pages = total % _countPerPage;
                // This uses the same ceiling division, so 25 records at 10 per page gives 3 pages.
                // It relies on _countPerPage never being zero, which SetCountPerPage guarantees by
                // rejecting 0.
                TotalPage = ((pages == 0) ? total / _countPerPage : total / _countPerPage + 1);
                _totalRecord = total;
                RefreshPageInfo();
            }
            else
            {
                // An unchanged total still moves back to the first page.
                CurrentPage = 1;
                RefreshPageInfo();
            }
        }

        /// <summary>
        /// Get Current Page
        /// </summary>
        /// <returns></returns>
        public int GetPage()
        {
            return _currentpage;
        }


        public override void RefreshView()
        {
        }
    }
}
