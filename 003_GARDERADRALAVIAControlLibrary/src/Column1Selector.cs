/*
 * Chooses a cell template per grid row: rows with sub-rows get BtnTemplate, and rows without get
 * TextTemplate.
 */
using System;
using System.Net.Mime;
using System.Windows;
using System.Windows.Controls;



namespace GARDERA.DRALAVIA.ControlLibrary
{
    public class Column1Selector : DataTemplateSelector
    {
        public DataTemplate BtnTemplate { get; set; }

        public DataTemplate TextTemplate { get; set; }

        public override DataTemplate SelectTemplate(Object item, DependencyObject container)
        {
            //根据Item的数据类型来选择有哪个模板
            RowDataViewModel content = item as RowDataViewModel;

            if (content != null)
            {
                // Count > 0 means even a single sub-row switches the cell to the button template.
                if (content.SubRowDataViewModels.Count > 0)
                {
                    return BtnTemplate;
                }
                else
                {
                    return TextTemplate;
                }
            }
            else
            {
                // Items that are not a RowDataViewModel get no template from this selector.
                return null;
            }
        }
    }
}
