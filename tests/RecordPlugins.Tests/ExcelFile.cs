/*
 * Reads a workbook that the program wrote into lists of cell texts, one list per row, across all
 * sheets in order, so that tests can search them.
 */
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace RecordPlugins.Tests
{
    /// <summary>The text of every non-empty row of every sheet of a workbook the program wrote.</summary>
    internal static class ExcelFile
    {
        public static List<List<string>> Rows(string path)
        {
            var rows = new List<List<string>>();
            using (var stream = File.OpenRead(path))
            {
                // WorkbookFactory works out the workbook format from the stream, and DataFormatter
                // gives each cell's text as it is formatted for display.
                IWorkbook workbook = WorkbookFactory.Create(stream);
                var formatter = new DataFormatter();
                for (int s = 0; s < workbook.NumberOfSheets; s++)
                {
                    ISheet sheet = workbook.GetSheetAt(s);
                    for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                    {
                        IRow row = sheet.GetRow(r);
                        // Rows without stored cells come back null and are skipped.
                        if (row == null)
                        {
                            continue;
                        }
                        var cells = new List<string>();
                        // LastCellNum is one past the last cell index, and gaps become empty
                        // strings so that each text keeps its column: cells at 0 and 2 give three
                        // texts with an empty middle one.
                        for (int c = 0; c < row.LastCellNum; c++)
                        {
                            ICell cell = row.GetCell(c);
                            cells.Add(cell == null ? string.Empty : formatter.FormatCellValue(cell));
                        }
                        // Rows whose cells are all empty are dropped.
                        if (cells.Exists(t => t.Length > 0))
                        {
                            rows.Add(cells);
                        }
                    }
                }
            }
            return rows;
        }
    }
}
