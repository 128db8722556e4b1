/*
 * Describes how queried records are sorted, either by time or by a named property, and in which
 * direction, with value equality and a Clone.
 */
using System.Web.UI.WebControls;

namespace GARDERA.DRALAVIA.EasyConfig
{
	public class SortInfo
	{
		public bool SortByTime { get; set; }	//是否按时间排序
		public string SortByPropertyName { get; set; }//按照哪个属性值排序
		public SortDirection Direction { get; set; }//排序方向
		//比较运算符 ==
		public static bool operator == (SortInfo sortInfo1, SortInfo sortInfo2)
		{
			// Null checks go through static Equals so this operator is not re-entered; two nulls
			// compare equal.
			if (Equals(sortInfo1, null) || Equals(sortInfo2, null))
				return Equals(sortInfo1, sortInfo2);

			// Property names are compared with string ==, which is ordinal and case-sensitive.
			return sortInfo1.SortByTime == sortInfo2.SortByTime && sortInfo1.SortByPropertyName == sortInfo2.SortByPropertyName && sortInfo1.Direction == sortInfo2.Direction;
		}
		//比较运算符 !=
		public static bool operator != (SortInfo sortInfo1, SortInfo sortInfo2)
		{
			return !(sortInfo1 == sortInfo2);
		}
		//复制方法
		public SortInfo Clone()
		{
			var si = new SortInfo();
			si.SortByTime = SortByTime;
			si.SortByPropertyName = SortByPropertyName;
			si.Direction = Direction;
			return si;
		}

	}
}
