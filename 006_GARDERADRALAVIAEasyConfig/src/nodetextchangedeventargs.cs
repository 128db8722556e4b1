/*
 * Cancellable event data that carries a node's new text plus an AdjustPosition flag; both Cancel
 * and AdjustPosition start false.
 */
using System.ComponentModel;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public class NodeTextChangedEventArgs : CancelEventArgs
    {
        public string NewNodeText
        {
            get;
            private set;
        }

        public bool AdjustPosition { get; set; }

        public NodeTextChangedEventArgs(string nodeText)
        {
            Cancel = false;
            NewNodeText = nodeText;
            AdjustPosition = false;
        }
    }
}
