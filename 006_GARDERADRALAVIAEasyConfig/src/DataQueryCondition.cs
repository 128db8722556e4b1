/*
 * Bundles the paging, filtering, sorting and default direction used to fetch records, with a copy
 * method and a comparison that leaves out paging.
 */
using System.Web.UI.WebControls;

namespace GARDERA.DRALAVIA.EasyConfig
{
	public class DataQueryCondition
	{
		public SortDirection DefaultDisplayDirection { get; set; }
		public PageInfo Page { get; set; }					//提取数据是用到的页面信息
		public FilterInfo Filter { get; set; }				//提取数据是要用到的过滤信息
		public SortInfo Sort { get; set; }					//提取数据是要用到的排序信息
		//复制方法
		public DataQueryCondition  Clone()
		{
			// Each non-null part is copied with its own Clone, so the copy shares no Page, Filter
			// or Sort object; null parts stay null.
			var dqc = new DataQueryCondition();
			dqc.DefaultDisplayDirection = DefaultDisplayDirection;
			if (Page != null)
				dqc.Page = Page.Clone();
			if (Filter != null)
				dqc.Filter = Filter.Clone();
			if (Sort != null)
				dqc.Sort = Sort.Clone();
			return dqc;
		}

		public bool FilteringAndSortingConditionEquals(DataQueryCondition condition)
		{
			if (condition == null)
				return false;
			// Filter and Sort are compared by value through their overloaded == operators; Page is
			// not compared.
			return Filter == condition.Filter
			       && Sort == condition.Sort
			       && DefaultDisplayDirection == condition.DefaultDisplayDirection;
		}
	}
}
