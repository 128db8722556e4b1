/*
 * Holds the data passed around record-group work: event arguments naming a group and a
 * description, and a segment that gives the index range of one group to export.
 */
using System;
using System.ComponentModel;

namespace GARDERA.DRALAVIA.TimerRecord
{
    public class RecordGroupProgressChangedEventArgs : EventArgs
    {
        public int GroupNum { get; private set; }
        public string Description { get; private set; }
        public RecordGroupProgressChangedEventArgs(int groupNum,string description)
        {
            GroupNum = groupNum;
            Description = description;
        }

    }
    public class ExportGroupSegment
    {
        public int GroupNum { set; get; }
        public int StartIndex { set; get; }
        public int EndIndex { set; get; }
        public ExportGroupSegment()
        {
        }
    }
}
