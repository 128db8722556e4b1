/*
 * Describes one report sheet as plain data: a name, a header, column titles, a row kind and a list
 * of rows. Every row derives from a base that carries only a number. A row is either a name, value
 * and remark entry or a list of data item strings. Constructors start both lists empty.
 */
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.Toolkits.Src.Entity
{
    public enum RowConfigType
    {
        kNoType = 0, // 未定义
        kParameter,
        kRealtimeData,
        kHistoricalData
    }

    public class SheetConfig
    {
        public string Name { get; set; }

        public HeaderInfo Header { get; set; }

        public List<string> TableTitles { get; set; }

        public RowConfigType RowType { get; set; }

        /// <summary>
        /// Holds rows of either subclass; nothing here ties the classes used to RowType.
        /// </summary>
        public List<RowConfigBase> Rows { get; set; }

        public SheetConfig()
        {
            TableTitles = new List<string>();
            Rows = new List<RowConfigBase>();
        }
    }

    public abstract class RowConfigBase
    {
        public int Number { get; set; }
    }

    public class RowConfig : RowConfigBase
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Remark { get; set; }

        public RowConfig()
        {
            // Rows start numbered -1 until a caller sets Number.
            Number = -1;
        }
    }

    public class DataRowConfig : RowConfigBase
    {
        public List<string> DataItemLst { get; set; }

        public DataRowConfig()
        {
            Number = -1;
            DataItemLst = new List<string>();
        }
    }
}
