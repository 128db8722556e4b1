/*
 * Holds one sort option: Content is the label shown, SortType is the property path given to a
 * SortDescription, and Direction is its order, all set once in the constructor.
 */
using System.ComponentModel;

namespace ExtensionMangerUI
{
    public class SelectItem
    {
        public string Content
        {
            get;
            private set;
        }

        public string SortType
        {
            get;
            private set;
        }

        public ListSortDirection Direction
        {
            get;
            private set;
        }

        public SelectItem(string content,string property, ListSortDirection dir)
        {
            Content = content;
            SortType = property;
            Direction = dir;
        }
    }
}
