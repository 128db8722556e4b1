/*
 * Holds the filter settings for record queries, an optional time range and a table of per-property
 * filters, with value-equality operators and a copying Clone.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
	public class FilterInfo
	{
		//date filter config
		public bool   FilterByTime{get;set;}								//是否按时间过滤
		public DateTime StartTime{get;set;}									//时间过滤开始时间
		public DateTime EndTime{get;set;}									//时间过滤结束时间
		public IDictionary<string, KeyValuePair<string,bool>> FilterProperties { get; private set; }//属性值过滤列表		[Key: 属性名] < [Value: Key: 显示的属性名, Value: 布尔型，是否只显示校验错误的数据] >


		//构造函数
		public FilterInfo()
		{
			// Time filtering is on by default, and the property table starts empty.
			FilterByTime = true;
			FilterProperties = new Dictionary<string, KeyValuePair<string, bool>>();
		}
		//比较运算符 == 
		public static bool operator==(FilterInfo filterInfo1,FilterInfo filterInfo2)
		{
			// Static Equals is used for the null checks because == on FilterInfo would call this
			// operator again; two nulls are equal, and one null is not.
			if (Equals(filterInfo1, null) || Equals(filterInfo2, null))
				return Equals(filterInfo1, filterInfo2);

			if (filterInfo1.FilterByTime != filterInfo2.FilterByTime)
				return false;

			// Start and end times matter only when time filtering is on; when it is off, different
			// ranges still compare equal.
			if (filterInfo1.FilterByTime
				&& (filterInfo1.StartTime != filterInfo2.StartTime || filterInfo1.EndTime != filterInfo2.EndTime))
				return false;
			// Equal counts plus every key of the first table found in the second with the same
			// display name and flag mean both tables hold the same entries.
			if (filterInfo1.FilterProperties.Count != filterInfo2.FilterProperties.Count)
				return false;
			foreach (var propertyName in filterInfo1.FilterProperties.Keys)
			{
				if (!filterInfo2.FilterProperties.ContainsKey(propertyName)
					|| filterInfo2.FilterProperties[propertyName].Key != filterInfo1.FilterProperties[propertyName].Key
					|| filterInfo2.FilterProperties[propertyName].Value != filterInfo1.FilterProperties[propertyName].Value)
					return false;
			}
			return true;
		}
		//比较运算符 !=
		public static bool operator!=(FilterInfo filterInfo1,FilterInfo filterInfo2)
		{
			return !(filterInfo1==filterInfo2);
		}
		//复制方法
		public FilterInfo Clone()
		{
			var fi = new FilterInfo();
			fi.FilterByTime = FilterByTime;
			fi.StartTime = StartTime;
			fi.EndTime = EndTime;
			// The table is copied into a new dictionary, so later edits to the clone's table leave
			// this one unchanged.
			fi.FilterProperties=new Dictionary<string, KeyValuePair<string, bool>>(FilterProperties);
			return fi;
		}
	}
}
