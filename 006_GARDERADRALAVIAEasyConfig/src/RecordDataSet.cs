/*
 * Holds all records in insertion order and stamps each with its position as Index. For every
 * property registered through InitFilterCandidates, it collects the distinct values seen, so that
 * filter drop-downs can offer them. QueryDataUnderCondition filters and sorts into a reused cache
 * list only when the filter or sort part of the condition differs from the stored copy, then cuts
 * out the requested page. Candidates are collected only from records added after registration, so
 * InitFilterCandidates should run before data is added. SortDirection here is the
 * System.Web.UI.WebControls enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 待显示数据集
    /// </summary>
    internal class RecordDataSet : IRecordDataSet
    {
        /// <summary>
        /// 被管理的原始数据集
        /// </summary>
        private List<RecordData> _dataSet;

        /// <summary>
        /// 可用来过滤原始数据集的数据特性(属性)值集合
        /// Key是属性名，Value是属性值集合
        /// 该集合数据会随原始数据集的更改而更改
        /// </summary>
        public IDictionary<string, List<string>> FilterCandidates { get; private set; }

        /// <summary>
        /// 原始数据集中的数据个数
        /// </summary>
        public int Count { get; private set; }

        /// <summary>
        /// 数据集查询条件
        /// </summary>
        private DataQueryCondition _dataQueryCondition;

        /// <summary>
        /// 缓存的查询结果
        /// 用来减少不必要的重复过滤和排序操作
        /// </summary>
        private List<RecordData> _cacheQueryResults;

        /// <summary>
        /// 构造方法
        /// </summary>
        public RecordDataSet()
        {
            // Records stay in insertion order, and the Index set in Add and AddRange equals each
            // record's position in this list.
            _dataSet = new List<RecordData>();
            // The cache list object is reused: it is cleared and refilled, never replaced, and
            // unpaged queries return this same list to the caller.
            _cacheQueryResults = new List<RecordData>();
            FilterCandidates = new Dictionary<string, List<string>>();
            Count = 0;
        }

        /// <summary>
        /// 指定需要适用过滤的数据属性
        /// </summary>
        /// <param name="propertiesNeedFilter"></param>
        public void InitFilterCandidates(IList<string> propertiesNeedFilter)
        {
            // Sets or replaces each named property's list with only the "all" entry. Properties
            // already present but not named are kept, and records already stored are not scanned.
            foreach (var property in propertiesNeedFilter)
            {
                FilterCandidates[property] = new List<string>() { Properties.Resources.FilterComboBoxAll };
            }
        }

        /// <summary>
        /// 自动统计新添加的数据属性值，以便在界面显示该数据项时提供一个可用来过滤的下拉项，更方便
        /// 该方法要求添加的新数据已完成属性值的赋值
        /// </summary>
        /// <param name="data">已加入数据集的原始数据对象</param>
        private void UpdateFilterCandidates(RecordData data)
        {
            // Only registered properties are tracked, and a record lacking one is skipped for that
            // key. Contains keeps each value once; records with types A, B, A yield [All, A, B].
            foreach (var key in FilterCandidates.Keys)
            {
                if (data.Properties.ContainsKey(key) &&
                    !FilterCandidates[key].Contains(data.Properties[key]))
                    FilterCandidates[key].Add(data.Properties[key]);
            }
        }

        /// <summary>
        /// 添加单条记录
        /// </summary>
        /// <param name="data"></param>
        public void Add(RecordData data)
        {
            _dataSet.Add(data);
            // Index must be taken from Count before Count is incremented; the sorts use it as a
            // tie-breaker.
            data.Index = Count;
            UpdateFilterCandidates(data);
            Count++;
        }

        /// <summary>
        /// 添加批量数据
        /// </summary>
        /// <param name="datas"></param>
        public void AddRange(IList<RecordData> datas)
        {
            _dataSet.AddRange(datas);
            for (int i = 0; i < datas.Count; i++)
            {
                // The batch is appended first, then numbered from the old Count: with Count 5 and
                // three items they get 5, 6 and 7, and Count becomes 8 after the loop.
                datas[i].Index = Count + i;
                UpdateFilterCandidates(datas[i]);
            }
            Count += datas.Count;
        }

        /// <summary>
        /// 清空数据集和过滤候选集合
        /// </summary>
        public void Clear()
        {
            _dataSet.Clear();
            // Dropping the stored condition forces the next non-null query to filter and sort
            // again; the cache list is left as it is until then.
            _dataQueryCondition = null;
            // The property keys are kept and each list is reset to only the "all" entry, so
            // registered filters stay in place.
            foreach (var key in FilterCandidates.Keys)
            {
                FilterCandidates[key].Clear();
                FilterCandidates[key].Add(Properties.Resources.FilterComboBoxAll);
            }
            Count = 0;
        }

        /// <summary>
        /// 根据过滤、排序和分页条件查询数据集
        /// 该方法要求过滤、排序和分页条件一起作用于查询
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <param name="totalCount">符合条件的总数目</param>
        /// <returns>符合过滤和排序条件的数据集分页结果</returns>
        public List<RecordData> QueryDataUnderCondition(DataQueryCondition condition, out int totalCount)
        {
            // The cache is refreshed first, so totalCount is the count after filtering and before
            // paging.
            SetQueryCondition(condition);
            totalCount = _cacheQueryResults.Count;
            // With no condition, the internal cache list itself is returned, unpaged.
            if (condition != null)
                return ExtractDataInPage(condition.Page, _cacheQueryResults);
            else
                return _cacheQueryResults;
        }

        /// <summary>
        /// 更改当前查询条件，并需要在本方法中更新查询结果
        /// </summary>
        /// <param name="condition"></param>
        private void SetQueryCondition(DataQueryCondition condition)
        {
            // A null condition means no filter, sort or page: the cache becomes a copy of all
            // records in insertion order.
            if (condition == null)
            {
                _dataQueryCondition = null;
                _cacheQueryResults.Clear();
                _cacheQueryResults.AddRange(_dataSet);
                return;
            }

            //如果查询条件中的过滤和排序条件发生更改，需要重新执行过滤和排序操作，并更新查询结果，其它情况不需要重新通过计算出数据集
            if (_dataQueryCondition == null || !_dataQueryCondition.FilteringAndSortingConditionEquals(condition))
            {
                // The condition is cloned so that later changes to the caller's object cannot
                // alter the next comparison. Filtering must precede sorting because the sort works
                // on the filtered cache. When only the page differs, the cached order is reused
                // and only the stored page is replaced.
                _dataQueryCondition = condition.Clone();
                _cacheQueryResults.Clear();
                FilterDataSet(_dataQueryCondition.Filter, _cacheQueryResults);
                SortDataSet(_dataQueryCondition.DefaultDisplayDirection, _dataQueryCondition.Sort, _cacheQueryResults);
            }
            else
                _dataQueryCondition.Page = condition.Page.Clone();
        }

        /// <summary>
        /// 根据过滤条件进行过滤
        /// </summary>
        /// <param name="filterInfo">过滤条件</param>
        /// <param name="datas">过滤结果</param>
        private void FilterDataSet(FilterInfo filterInfo, List<RecordData> datas)
        {
            // A null filter keeps every record, in insertion order.
            if (filterInfo == null)
            {
                datas.AddRange(_dataSet);
                return;
            }
            for (int i = 0; i < _dataSet.Count; i++)
            {
                var data = _dataSet[i];
                // With time filtering on, records outside StartTime to EndTime (inclusive) are
                // dropped before any property check.
                if (filterInfo.FilterByTime && (data.Time < filterInfo.StartTime || data.Time > filterInfo.EndTime))
                    continue;
                // A record is kept only if it passes every filter property, and the first failing
                // property ends the checks.
                var flag = true;
                foreach (var key in filterInfo.FilterProperties.Keys)
                {
                    // The pair's bool Value picks the mode: true means the record's value must
                    // contain Key as a substring, false means exact equality. Every record must
                    // carry each filtered property, because the value is read through the indexer.
                    if (filterInfo.FilterProperties[key].Value)
                    {
                        //过滤值为包含
                        if (!data.Properties[key].Contains(filterInfo.FilterProperties[key].Key))
                        {
                            flag = false;
                            break;
                        }
                    }
                    else
                    {
                        // In equality mode the "all" entry matches everything; containment mode
                        // has no such shortcut.
                        if (filterInfo.FilterProperties[key].Key != Properties.Resources.FilterComboBoxAll)
                        {
                            //过滤值为相等
                            if (data.Properties[key] != filterInfo.FilterProperties[key].Key)
                            {
                                flag = false;
                                break;
                            }
                        }
                    }
                }
                if (flag) datas.Add(data);
            }
        }

        /// <summary>
        /// 根据排序条件进行排序
        /// </summary>
        /// <param name="defaultDirection"></param>
        /// <param name="sortInfo">排序条件</param>
        /// <returns>排序结果</returns>
        private void SortDataSet(SortDirection defaultDirection, SortInfo sortInfo, List<RecordData> datas)
        {
            // Without sort info the filtered list keeps insertion order, reversed when the default
            // direction is Descending.
            if (sortInfo == null)
            {
                if (defaultDirection == SortDirection.Descending)
                {
                    datas.Reverse();
                }
                return;
            }
            // Orders by Time in the requested direction. Equal times fall back to Index in the
            // default direction, which keeps the result deterministic even though List.Sort is not
            // stable.
            if (sortInfo.SortByTime)
            {
                datas.Sort((x, y) =>
                {
                    if (x.Time < y.Time) return sortInfo.Direction == SortDirection.Ascending ? -1 : 1;
                    else if (x.Time == y.Time)
                    {
                        // Index values range from 0 to Count-1, so this subtraction cannot
                        // overflow.
                        return defaultDirection == SortDirection.Ascending ? (x.Index - y.Index) : (y.Index - x.Index);
                    }
                    else return sortInfo.Direction == SortDirection.Ascending ? 1 : -1;
                });
            }
            else
            {
                // A blank property name leaves the filtered order as it is, without even the
                // default reversal.
                if (string.IsNullOrWhiteSpace(sortInfo.SortByPropertyName)) return;
                datas.Sort((x, y) =>
                {
                    // Values compare as strings through culture-sensitive CompareTo, so "10" sorts
                    // before "9"; ties fall back to Index as in the time sort.
                    if (x.Properties[sortInfo.SortByPropertyName] != y.Properties[sortInfo.SortByPropertyName])
                    {
                        return sortInfo.Direction == SortDirection.Ascending ? x.Properties[sortInfo.SortByPropertyName].CompareTo(y.Properties[sortInfo.SortByPropertyName])
                            : y.Properties[sortInfo.SortByPropertyName].CompareTo(x.Properties[sortInfo.SortByPropertyName]);
                    }
                    else
                    {
                        return defaultDirection == SortDirection.Ascending ? (x.Index - y.Index) : (y.Index - x.Index);
                    }
                });
            }
        }

        /// <summary>
        /// 根据分页条件取出查询结果
        /// </summary>
        /// <param name="pageInfo">分页条件</param>
        /// <param name="datas">查询集</param>
        /// <returns>分页结果</returns>
        private List<RecordData> ExtractDataInPage(PageInfo pageInfo, List<RecordData> datas)
        {
            // Without page info the whole list, which is the cache itself, is returned.
            if (pageInfo == null) return datas;

            // Ceiling division, which needs a positive CountPerPage: 25 items at 10 per page give
            // 2 full pages plus 1, so 3 pages.
            var totalPageCount = datas.Count % pageInfo.CountPerPage == 0 ? datas.Count / pageInfo.CountPerPage : (datas.Count / pageInfo.CountPerPage) + 1;
            List<RecordData> pageResult = new List<RecordData>();
            // Page numbers start at 1. An out-of-range page gives an empty list, and that includes
            // page 1 of an empty result, which has 0 pages.
            if (pageInfo.PageNum <= 0 || pageInfo.PageNum > totalPageCount) return pageResult;

            // A partial last page takes the remainder from the end: for 25 items, page 3 takes the
            // 5 items from index 20.
            if (pageInfo.PageNum == totalPageCount && (datas.Count % pageInfo.CountPerPage != 0))
            {
                int restCountInPage = datas.Count % pageInfo.CountPerPage;
                pageResult.AddRange(datas.GetRange(datas.Count - restCountInPage, restCountInPage));
            }
            else
            {
                // A full page starts at (PageNum-1)*CountPerPage, so page 2 at 10 per page starts
                // at index 10.
                pageResult.AddRange(datas.GetRange((pageInfo.PageNum - 1) * pageInfo.CountPerPage, pageInfo.CountPerPage));
            }

            // A paged result is a new list, unlike the unpaged returns, which hand out the cache.
            return pageResult;
        }
    }
}
