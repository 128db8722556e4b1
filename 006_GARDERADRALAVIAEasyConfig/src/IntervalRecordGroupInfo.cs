/*
 * Holds the settings and read progress for one group of interval records: the device model, the
 * variables and their data formats, the interval and its unit, the index and time ranges, and the
 * record counts. RecordTotalCount is the only member with logic.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    //记录组信息
    public class IntervalRecordGroupInfo
    {
        public IntervalRecordGroupInfo()
        {
            // A new group starts with interval unit "s" and empty, non-null lists; the lists can
            // be filled but not replaced, since their setters are private.
            this.IntervalTimeUnit = "s";
            this.Variables = new List<ParameterConfig>();
            this.VariableDataFormats = new List<DataFormat>();
        }

        //记录字段抄读有顺序时，必须先写记录号，再抄读
        public bool MustWriteIndexBeforeRead
        {
            get;
            set;
        }

        public string DeviceModel
        {
            get;
            set;
        }

        public double Frequency
        {
            get;
            set;
        }

        public int RecordCountInBuffer
        {
            get;
            set;
        }

        public int RecordTotalCount
        {
            get
            {
                // The accumulated count is capped at RecordMaxCount: accumulated 1500 with a
                // maximum of 1000 gives 1000, and accumulated 300 gives 300. The cast is reached
                // only when the count is at most RecordMaxCount, so the value fits in an int.
                if (RecordAccumulateCount <= RecordMaxCount)
                {
                    return (int)RecordAccumulateCount;
                }
                return RecordMaxCount;
            }
        }

        public int RecordMaxCount
        {
            get;
            set;
        }

        public uint RecordAccumulateCount
        {
            get;
            set;
        }

        //前、后抄读记录号
        public int StartIndex
        {
            get;
            set;
        }

        public int EndIndex
        {
            get;
            set;
        }

        public uint IntervalTime
        {
            get;
            set;
        }

        public string IntervalTimeUnit
        {
            get;
            set;
        }

        public List<ParameterConfig> Variables
        {
            get;
            private set;
        }

        public List<DataFormat> VariableDataFormats
        {
            get;
            private set;
        }

        public DateTime StartTime
        {
            get;
            set;
        }

        public DateTime EndTime
        {
            get;
            set;
        }
    }
}
