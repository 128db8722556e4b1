/*
 * One row of queried data: its position in the list, its time, string property values keyed by
 * name, and extra untyped values.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
	public class RecordData
	{

		public bool IsInvalid { get; set; }
		public int Index { get; set; }					//数据在列表中的顺序编号
		public DateTime Time { get; set; }				//数据相关时间
		public IDictionary<string ,string> Properties{ get; private set; }
		public IDictionary<string, object> AdditionalProperties { get; private set; }//附加属性
		public int PropertyCount
		{
			get { return Properties.Count; }
		}
		public RecordData()
		{
			Properties = new Dictionary<string, string>();
			AdditionalProperties = new Dictionary<string, object>();
		}

		public RecordData(IList<string> propertyNames) : this()
		{
			// A record built from names alone is marked invalid and holds an empty string for each
			// name; a repeated name makes Dictionary.Add throw.
			IsInvalid = true;
			foreach(var name in propertyNames)
				Properties.Add(name,"");
		}

	}
}
