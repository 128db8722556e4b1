/*
 * Extends DataGrid so editing starts as soon as the current cell changes, except in cells that
 * hold a Button or CheckBox. When a cell enters edit mode, a ComboBox editor opens its drop-down,
 * and a TextBox editor gets all its text selected and receives focus; the first display column is
 * left as it is. Built-in column sorting is suppressed. Return moves the selection down to the
 * next visible row in the same column, replacing the grid's default Enter handling.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARDERA.DRALAVIA.EasyConfig;
using Application = System.Windows.Application;

namespace GARDERA.DRALAVIA.ControlLibrary
{
    public class CustomDataGrid : DataGrid
    {
        public CustomDataGrid()
        {
            this.CurrentCellChanged += this.OnCurrentCellChanged;
            this.BeginningEdit += this.OnBeginningEdit;
            this.PreparingCellForEdit += this.OnPreparingCellForEdit;
            this.Sorting += this.OnSorting;
        }

        private void OnCurrentCellChanged(object sender, EventArgs eventArgs)
        {
            this.BeginEdit();
        }

        private void OnBeginningEdit(object sender, DataGridBeginningEditEventArgs args)
        {
            // Finding a Button or CheckBox inside the cell's displayed content cancels the edit
            // that BeginEdit started, so these cells stay in display mode.
            FrameworkElement content = args.Column.GetCellContent(args.Row);

            // If the current cell has a Button, cancel the current edit.
            var button = content.VisualDownwardSearch<Button>();
            if (button != null)
            {
                args.Cancel = true;
            }

            // If the current cell has a CheckBox, cancel the current edit.
            var checkBox = content.VisualDownwardSearch<CheckBox>();
            if (checkBox != null)
            {
                args.Cancel = true;
            }
        }

        private void OnPreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs arg)
        {
            // If the current cell is in the first column, return directly
            if (arg.Column.DisplayIndex == 0)
            {
                return;
            }

            // When a cell has been chosen to be edit and the following control is ComboBox, 
            // open the ComboBox once if it has.
            var comboBox = arg.EditingElement.VisualDownwardSearch<ComboBox>();
            if (comboBox != null)
            {
                comboBox.IsDropDownOpen = true;
            }
            else
            {
                // If the following control is NumericBox, select all number automatically 
                // when the user begin to edit.
                var textBox = arg.EditingElement.VisualDownwardSearch<TextBox>();
                if (textBox != null)
                {
                    textBox.SelectAll();

                    textBox.Focus();
                }
            }
        }

        private void OnSorting(object sender, DataGridSortingEventArgs arg)
        {
            // Marking the event handled stops DataGrid from sorting its items, whichever column
            // header is clicked.
            arg.Handled = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return does nothing on the last item. Otherwise, rows after the selection are
                // scanned until one is visible or has no generated container. For example,
                // SelectedIndex 2 with row 3 collapsed and row 4 shown selects row 4.
                int currentIndex = this.SelectedIndex;

                if (currentIndex != this.Items.Count - 1)
                {
                    DataGridRow row;
                    do
                    {
                        row = this.GetRow(currentIndex + 1);
                        // ContainerFromIndex returns null past the end or for rows not yet
                        // generated, which also ends the loop.
                        if (row == null || row.IsVisible)
                        {
                            break;
                        }

                        currentIndex++;
                    }
                    while (true);

                    if (row != null && this.CurrentColumn != null)
                    {
                        FrameworkElement fw = this.CurrentColumn.GetCellContent(row);
                        if (fw != null)
                        {
                            var cell = (DataGridCell)fw.Parent;
                            if (cell != null)
                            {
                                row.IsSelected = true;
                                cell.Focus();
                            }
                        }
                    }
                }
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        private DataGridRow GetRow(int index)
        {
            // The index is not range-checked here; an index with no container comes back as null.
            var row = (DataGridRow)this.ItemContainerGenerator.ContainerFromIndex(index);
            return row;
        }
    }
}
