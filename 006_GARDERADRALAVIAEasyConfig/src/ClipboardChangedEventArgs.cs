/*
 * Carries the project clipboard before and after a change to the handlers of a clipboard change;
 * both are fixed at construction, and handlers can only read them.
 */
using System;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>表示项目剪贴板内容发生变化的事件参数</summary>
    public class ClipboardChangedEventArgs : EventArgs
    {
        /// <summary>变化前的剪贴板，可为null</summary>
        public ProjectItemClipboard OldClipboard { get; private set; }

        /// <summary>变化后的剪贴板，可为null</summary>
        public ProjectItemClipboard NewClipboard { get; private set; }

        public ClipboardChangedEventArgs(ProjectItemClipboard oldClipboard, ProjectItemClipboard newClipboard)
        {
            OldClipboard = oldClipboard;
            NewClipboard = newClipboard;
        }
    }
}
