/*
 * DataGrid column that builds each cell from a named template resource: display and edit modes
 * each name their own DataTemplate or DataTemplateSelector. The cell is a ContentControl whose
 * content is bound to the column binding's path on the row item, so the template decides how the
 * value looks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GARDERA.DRALAVIA.EasyConfig
{
    /// <summary>
    /// 自定义列
    /// </summary>
    public class TemplateBoundColumn : DataGridBoundColumn
    {
        /// <summary>
        /// 元素模板
        /// </summary>
        public String ElementTemplateName
        {
            get;
            set;
        }

        /// <summary>
        /// 编辑元素模板
        /// </summary>
        public String EditingElementTemplateName
        {
            get;
            set;
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, Object dataItem)
        {
            return GenerateGridElement(cell, dataItem, ElementTemplateName);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateGridElement(cell, dataItem, EditingElementTemplateName);
        }

        private FrameworkElement GenerateGridElement(DataGridCell cell, object dataItem, String dataTemplateName)
        {
            // The column's Binding must be a Binding, as the cast needs it; only its path is
            // reused, with the row item as the explicit source.
            var binding = new Binding(((Binding)Binding).Path.Path) { Source = dataItem };
            var contentControl = new ContentControl();
            // FindResource throws when the key is not found, so both template names must name
            // resources the cell can reach.
            var resource = cell.FindResource(dataTemplateName);
            if (resource is DataTemplate)
            {
                contentControl.ContentTemplate = (DataTemplate)resource;
            }
            else if (resource is DataTemplateSelector)
            {
                // A resource that is neither a template nor a selector leaves the ContentControl
                // showing its bound value with no template.
                contentControl.ContentTemplateSelector = (DataTemplateSelector)resource;
            }
            contentControl.SetBinding(ContentControl.ContentProperty, binding);
            return contentControl;
        }
    }
}
