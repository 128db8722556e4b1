/*
 * Chooses a TreeView item style from the node's data. A TreeItemViewModel with a null or empty
 * Icon gets NoImageStyle, one with an icon gets HasImageStyle, and any other item gets null. Both
 * styles are plain settable properties, so an unset one also yields null.
 */
using System.Windows.Controls;
using System.Windows;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 树节点的样式选择器；让treeView能够根据节点数据情况选择不同的
    /// 树形节点样式。
    /// </summary>
    public class TreeNodeStyleSelector : StyleSelector
    {
        /// <summary>
        /// 具有图标的节点的样式。
        /// </summary>
        public Style HasImageStyle
        {
            get;
            set;
        }

        /// <summary>
        /// 不使用图标的节点的型样式。
        /// </summary>
        public Style NoImageStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Only the item decides the style; the container is never read.
        /// </summary>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            TreeItemViewModel cItem = item as TreeItemViewModel;
            if (cItem != null)
            {
                // An empty string counts as no icon, just like null.
                if (string.IsNullOrEmpty(cItem.Icon))
                {
                    return NoImageStyle;
                }
                else
                {
                    return HasImageStyle;
                }
            }
            else return null;
        }
    }
}
