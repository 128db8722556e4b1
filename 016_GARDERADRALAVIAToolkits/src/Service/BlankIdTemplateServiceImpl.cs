/*
 * Builds .xls workbooks with NPOI HSSF and writes them to a path: blank ID import templates with a
 * bold header row and resource-supplied example rows, a batch-read result sheet, and sheets filled
 * from a row-indexed dictionary. Every workbook starts in InitWorkBook, which stamps company and
 * subject metadata. The fixed templates create their own rows and split each example or message
 * string on '_' into consecutive cells. The dictionary path must run SetSheetStyle first, because
 * AddDatasToSheet, AddSimpleDatasToSheet and AddExampleData only fetch rows and cells that already
 * exist. Results come back as bool, with exception text available only through WriteToFile.
 */
using System;
using GARDERA.DRALAVIA.Toolkits.Interface;
using System.Collections.Generic;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using AdvancedConfigManager;
using GARDERA.DRALAVIA.Toolkits.Properties;
using EmbeddedResourceManager = GARDERA.DRALAVIA.Toolkits.Properties.Resources;
using NPOI.SS.UserModel;
using System.IO;

namespace GARDERA.DRALAVIA.Toolkits.Src.Service
{
    /// <summary>
    /// 空表号模板文件服务
    /// </summary>
    public class BlankIdTemplateServiceImpl : IBlankIdTemplateService
    {
        /// <summary>
        /// Writes a four-column template: resource headers (Number, SerialNumber, CommID,
        /// DLT645_DevInfo) followed by three example rows. Any existing file at path is deleted
        /// first. Any exception, such as a missing directory or a file held open elsewhere, makes
        /// the method return false with no detail.
        /// </summary>
        public bool Generate350IdTemplate(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                HSSFWorkbook workBook = InitWorkBook();

                // The sheet name here is the literal "Template", while the dictionary-based
                // methods use the Template resource.
                HSSFSheet hssfSheet = (HSSFSheet)workBook.CreateSheet("Template");

                // Widths are in 1/256 of a character, so 7 * 256 makes column 0 about seven
                // characters wide and column 3 about fifty.
                hssfSheet.SetColumnWidth(0, 7 * 256);
                hssfSheet.SetColumnWidth(1, 30 * 256);
                hssfSheet.SetColumnWidth(2, 20 * 256);
                hssfSheet.SetColumnWidth(3, 50 * 256);

                // One shared bordered, centered style is set as the default for columns 0 to 3.
                // The header cells below get their own copies instead.
                HSSFCellStyle hssfStyle = (HSSFCellStyle)workBook.CreateCellStyle();
                hssfStyle = CreateDefaultStyle(hssfStyle);

                hssfSheet.SetDefaultColumnStyle(0, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(1, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(2, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(3, hssfStyle);

                int cellIndex = 0;
                int rowIndex = 0;
                HSSFRow hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                var datas1 = new List<string>
                {
                    EmbeddedResourceManager.Number,
                    EmbeddedResourceManager.SerialNumber,
                    EmbeddedResourceManager.CommID,
                    EmbeddedResourceManager.DLT645_DevInfo
                };
                foreach (var item in datas1)
                {
                    HSSFCell cell = (HSSFCell)hssfRow.CreateCell(cellIndex);
                    cell.SetCellValue(item);
                    // Each header cell gets a new style and font, so making it bold leaves the
                    // shared column style unchanged. This adds one style and one font to the
                    // workbook per header.
                    HSSFCellStyle style = (HSSFCellStyle)workBook.CreateCellStyle();
                    style = CreateDefaultStyle(style);
                    HSSFFont font = (HSSFFont)workBook.CreateFont();
                    font.IsBold = true;
                    style.SetFont(font);
                    cell.CellStyle = style;
                    cellIndex++;
                }
                rowIndex++;
                var datas = new List<string>
                {
                    EmbeddedResourceManager.DeviceRemote_Example1,
                    EmbeddedResourceManager.DeviceRemote_Example2,
                    EmbeddedResourceManager.DeviceRemote_Example3
                };
                foreach(var ex in datas)
                {
                    hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                    int colIndex = 0;
                    // Each example string is split on '_' and its pieces fill columns from left to
                    // right. For example, "1_A_B" puts "1", "A" and "B" in cells 0, 1 and 2. A
                    // string with more pieces than headers runs past column 3.
                    var infs = ex.Split('_');
                    foreach (var item in infs)
                    {
                        HSSFCell cell = (HSSFCell)hssfRow.CreateCell(colIndex);
                        cell.SetCellValue(item);
                        colIndex++;
                    }
                    rowIndex++;
                }

                // The workbook is serialized into the new file, then the workbook and the stream
                // are closed. If Write throws, the catch returns false.
                FileStream stream = new FileStream(path, FileMode.Create);

                if (workBook != null && stream != null)
                {
                    workBook.Write(stream);
                    workBook.Close();
                    stream.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as Generate350IdTemplate, but with three columns headed Number,
        /// DLT645_CommAddr and DLT645_DevInfo, and with the DLT645 example strings.
        /// </summary>
        public bool Generate645IdTemplate(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                HSSFWorkbook workBook = InitWorkBook();

                HSSFSheet hssfSheet = (HSSFSheet)workBook.CreateSheet("Template");

                hssfSheet.SetColumnWidth(0, 7 * 256);
                hssfSheet.SetColumnWidth(1, 40 * 256);
                hssfSheet.SetColumnWidth(2, 30 * 256);

                HSSFCellStyle hssfStyle = (HSSFCellStyle)workBook.CreateCellStyle();
                hssfStyle = CreateDefaultStyle(hssfStyle);

                hssfSheet.SetDefaultColumnStyle(0, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(1, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(2, hssfStyle);

                int cellIndex = 0;
                int rowIndex = 0;
                HSSFRow hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                var datas1 = new List<string>
                {
                    EmbeddedResourceManager.Number,
                    EmbeddedResourceManager.DLT645_CommAddr,
                    EmbeddedResourceManager.DLT645_DevInfo
                };
                foreach (var item in datas1)
                {
                    HSSFCell cell = (HSSFCell)hssfRow.CreateCell(cellIndex);
                    cell.SetCellValue(item);
                    HSSFCellStyle style = (HSSFCellStyle)workBook.CreateCellStyle();
                    style = CreateDefaultStyle(style);
                    HSSFFont font = (HSSFFont)workBook.CreateFont();
                    font.IsBold = true;
                    style.SetFont(font);
                    cell.CellStyle = style;
                    cellIndex++;
                }
                rowIndex++;
                var datas = new List<string>
                {
                    EmbeddedResourceManager.DLT645_Example1,
                    EmbeddedResourceManager.DLT645_Example2,
                    EmbeddedResourceManager.DLT645_Example3
                };
                foreach (var ex in datas)
                {
                    hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                    int colIndex = 0;
                    var infs = ex.Split('_');
                    foreach (var item in infs)
                    {
                        HSSFCell cell = (HSSFCell)hssfRow.CreateCell(colIndex);
                        cell.SetCellValue(item);
                        colIndex++;
                    }
                    rowIndex++;
                }

                FileStream stream = new FileStream(path, FileMode.Create);

                if (workBook != null && stream != null)
                {
                    workBook.Write(stream);
                    workBook.Close();
                    stream.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes batch-read results as one bold header row of 31 fixed captions, then one row per
        /// msg entry, each split on '_' into cells in caption order. Any existing file is deleted
        /// first. Any exception, including one from a null msg, returns false.
        /// </summary>
        public bool Generate645BatchReadResult(string path, List<string> msg)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                HSSFWorkbook appWorkbook = InitWorkBook();

                HSSFSheet hssfSheet = (HSSFSheet)appWorkbook.CreateSheet("Template");

                // Column 0 holds the ID and is 30 characters wide, and columns 1 to 29 get 15. The
                // default style below also covers only columns 0 to 29, so the 31st caption lands
                // in column 30 with sheet defaults.
                hssfSheet.SetColumnWidth(0, 30 * 256);
                for (int i = 1; i < 30; ++i)
                    hssfSheet.SetColumnWidth(i, 15 * 256);

                HSSFCellStyle defaultColumnStyle = (HSSFCellStyle)appWorkbook.CreateCellStyle();
                defaultColumnStyle = CreateDefaultStyle(defaultColumnStyle);

                for (int i = 0; i < 30; ++i)
                    hssfSheet.SetDefaultColumnStyle(i, defaultColumnStyle);

                int cellIndex = 0;
                int rowIndex = 0;
                HSSFRow hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                // Values line up with captions only by position. A caption added or moved here
                // therefore shifts the meaning of every later column of the msg strings.
                var datas1 = new List<string>
                {
                    "ID",    // the ID have saved after Batch-reading, for hierarchical structure displaying
                    "当前电价",
                    "剩余金额",
                    "透支金额",
                    "剩余免费金额",
                    "冻结时间-年" ,
                    "冻结时间-月" ,
                    "冻结时间-日" ,
                    "冻结时间-时" ,
                    "冻结时间-分" ,
                    "(上一次)瞬时冻结正向有功总电能" ,
                    "(上一次)瞬时冻结正向有功费率1电能" ,
                    "(上一次)瞬时冻结正向有功费率2电能" ,
                    "(上一次)瞬时冻结正向有功费率3电能" ,
                    "(上一次)瞬时冻结正向有功费率4电能" ,
                    "本月账单-年"    ,
                    "本月账单-月"    ,
                    "本月账单-日"    ,
                    "本月账单-时"    ,
                    "本月账单-分"    ,
                    "总电费" ,
                    "正向有功电能" ,
                    "费率1正向有功电能" ,
                    "费率2正向有功电能",
                    "费率3正向有功电能" ,
                    "费率4正向有功电能" ,
                    "反向有功电能" ,
                    "费率1反向有功电能" ,
                    "费率2反向有功电能" ,
                    "费率3反向有功电能" ,
                    "费率4反向有功电能"
                };
                foreach (var item in datas1)
                {
                    HSSFCell cell = (HSSFCell)hssfRow.CreateCell(cellIndex);
                    cell.SetCellValue(item);

                    HSSFCellStyle style = (HSSFCellStyle)appWorkbook.CreateCellStyle();
                    style = CreateDefaultStyle(style);
                    HSSFFont font = (HSSFFont)appWorkbook.CreateFont();
                    font.IsBold = true;
                    style.SetFont(font);
                    cell.CellStyle = style;
                    cellIndex++;
                }
                rowIndex++;
                var datas = msg;
                foreach (var ex in datas)
                {
                    hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                    int colIndex = 0;
                    // A message with fewer pieces leaves its trailing columns empty, and one with
                    // more pieces writes beyond the captions.
                    var infs = ex.Split('_');
                    foreach (var item in infs)
                    {
                        HSSFCell cell = (HSSFCell)hssfRow.CreateCell(colIndex);
                        cell.SetCellValue(item);
                        colIndex++;
                    }
                    rowIndex++;
                }

                FileStream stream = new FileStream(path, FileMode.Create);

                if (appWorkbook != null && stream != null)
                {
                    appWorkbook.Write(stream);
                    appWorkbook.Close();
                    stream.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills a sheet from datas, whose keys are row indexes and whose lists are cell values
        /// starting at column 0. It then puts the examples in row 2 and writes the file. datas must
        /// contain key 1, since reading datas[1] throws KeyNotFoundException otherwise, and that
        /// list's length sets how many cells exist per row. Only the write step is guarded: errors
        /// while filling reach the caller, while write errors return false with the text in errMsg.
        /// </summary>
        public bool Generate350BatchMultyDownloadTemplate(string path, Dictionary<int, List<string>> datas, List<string> examples, out string errMsg)
        {
            errMsg = "";
            HSSFWorkbook workBook = InitWorkBook();
            HSSFSheet hssfSheet = (HSSFSheet)workBook.CreateSheet(EmbeddedResourceManager.Template);

            // This must run first because it creates rows 0 to 15 and their cells, and the fill
            // methods only look those up.
            SetSheetStyle(workBook, hssfSheet, datas[1]);

            AddDatasToSheet(hssfSheet, datas);
            // Runs after AddDatasToSheet, so the examples overwrite whatever datas put in row 2.
            AddExampleData(hssfSheet, examples);
            return WriteToFile(workBook, path, out errMsg);
        }

        /// <summary>
        /// Works like Generate350BatchMultyDownloadTemplate, but adds no examples and leaves cell
        /// (1, 0) as datas gave it. The write error text is discarded, so only the bool remains.
        /// </summary>
        public bool GenerateSimpleData(string path, Dictionary<int, List<string>> datas)
        {
            var no = "";
            HSSFWorkbook workBook = InitWorkBook();
            HSSFSheet hssfSheet = (HSSFSheet)workBook.CreateSheet(EmbeddedResourceManager.Template);

            SetSheetStyle(workBook, hssfSheet, datas[1]);
            AddSimpleDatasToSheet(hssfSheet, datas);
            return WriteToFile(workBook, path, out no);
        }

        /// <summary>
        /// Sets thin borders on all four sides, centering and a background color on the style
        /// passed in, and returns that same object.
        /// </summary>
        private HSSFCellStyle CreateDefaultStyle(HSSFCellStyle defaultStyle)
        {
            defaultStyle.BorderBottom = BorderStyle.Thin;
            defaultStyle.BorderLeft = BorderStyle.Thin;
            defaultStyle.BorderRight = BorderStyle.Thin;
            defaultStyle.BorderTop = BorderStyle.Thin;
            defaultStyle.Alignment = HorizontalAlignment.Center;
            defaultStyle.VerticalAlignment = VerticalAlignment.Center;
            defaultStyle.FillBackgroundColor = HSSFColor.LightBlue.Index;
            return defaultStyle;
        }

        /// <summary>
        /// Builds a three-column template like Generate645IdTemplate, with the middle header taken
        /// from columnName. The example rows are still the DLT645 example strings.
        /// </summary>
        private bool GenerateGeneralTemplate(string path, string columnName)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                HSSFWorkbook workBook = InitWorkBook();

                HSSFSheet hssfSheet = (HSSFSheet)workBook.CreateSheet("Template");

                hssfSheet.SetColumnWidth(0, 7 * 256);
                hssfSheet.SetColumnWidth(1, 40 * 256);
                hssfSheet.SetColumnWidth(2, 30 * 256);

                HSSFCellStyle hssfStyle = (HSSFCellStyle)workBook.CreateCellStyle();
                hssfStyle = CreateDefaultStyle(hssfStyle);

                hssfSheet.SetDefaultColumnStyle(0, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(1, hssfStyle);
                hssfSheet.SetDefaultColumnStyle(2, hssfStyle);

                int cellIndex = 0;
                int rowIndex = 0;
                HSSFRow hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                var datas1 = new List<string>
                {
                    EmbeddedResourceManager.Number,
                    columnName,
                    EmbeddedResourceManager.DLT645_DevInfo
                };
                foreach (var item in datas1)
                {
                    HSSFCell cell = (HSSFCell)hssfRow.CreateCell(cellIndex);
                    cell.SetCellValue(item);
                    HSSFCellStyle style = (HSSFCellStyle)workBook.CreateCellStyle();
                    style = CreateDefaultStyle(style);
                    HSSFFont font = (HSSFFont)workBook.CreateFont();
                    font.IsBold = true;
                    style.SetFont(font);
                    cell.CellStyle = style;
                    cellIndex++;
                }
                rowIndex++;
                var datas = new List<string>
                {
                    EmbeddedResourceManager.DLT645_Example1,
                    EmbeddedResourceManager.DLT645_Example2,
                    EmbeddedResourceManager.DLT645_Example3
                };
                foreach (var ex in datas)
                {
                    hssfRow = (HSSFRow)hssfSheet.CreateRow(rowIndex);
                    int colIndex = 0;
                    var infs = ex.Split('_');
                    foreach (var item in infs)
                    {
                        HSSFCell cell = (HSSFCell)hssfRow.CreateCell(colIndex);
                        cell.SetCellValue(item);
                        colIndex++;
                    }
                    rowIndex++;
                }

                FileStream stream = new FileStream(path, FileMode.Create);

                if (workBook != null && stream != null)
                {
                    workBook.Write(stream);
                    workBook.Close();
                    stream.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The arguments are overwritten at once, so their passed values never reach the workbook.
        /// Company becomes empty when OemConfig.IsEnabled and "GARDERA" otherwise, and subject
        /// comes from OemConfig.ObtainNewAppName. Both go into the document and summary property
        /// sets saved in the .xls file.
        /// </summary>
        private HSSFWorkbook InitWorkBook(string companyMsg = "GARDERA", string subject = "PMC-EasyConfig")
        {
            companyMsg = OemConfig.IsEnabled ? "" : "GARDERA";
            subject = OemConfig.ObtainNewAppName("PMC-EasyConfig");
            HSSFWorkbook workBook = new HSSFWorkbook();
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = companyMsg;
            workBook.DocumentSummaryInformation = dsi;
            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            si.Subject = subject;
            workBook.SummaryInformation = si;
            return workBook;
        }

        /// <summary>
        /// Copies each list into the row named by its key, starting at column 0. Rows and cells are
        /// fetched rather than created, so each key must be 0 to 15 and each list no longer than
        /// datas[1]. Otherwise GetRow or GetCell returns null and SetCellValue throws
        /// NullReferenceException. Afterwards cell (1, 0) is replaced with the No resource.
        /// </summary>
        private void AddDatasToSheet(HSSFSheet sheet, Dictionary<int, List<string>> datas)
        {
            foreach (var row in datas)
            {
                var rowIndex = row.Key;
                var rowCol = (HSSFRow)sheet.GetRow(rowIndex);
                var colIndex = 0;
                foreach (var value in row.Value)
                {
                    var cell = (HSSFCell)rowCol.GetCell(colIndex);
                    cell.SetCellValue(value);
                    colIndex++;
                }
            }
            var noRow = (HSSFRow)sheet.GetRow(1);
            var noCell = (HSSFCell)noRow.GetCell(0);
            noCell.SetCellValue(Resources.No);
        }

        /// <summary>
        /// Follows the same copying rules as AddDatasToSheet, but leaves cell (1, 0) untouched.
        /// </summary>
        private void AddSimpleDatasToSheet(HSSFSheet sheet, Dictionary<int, List<string>> datas)
        {
            foreach (var row in datas)
            {
                var rowIndex = row.Key;
                var rowCol = (HSSFRow)sheet.GetRow(rowIndex);
                var colIndex = 0;
                foreach (var value in row.Value)
                {
                    var cell = (HSSFCell)rowCol.GetCell(colIndex);
                    cell.SetCellValue(value);
                    colIndex++;
                }
            }
        }

        /// <summary>
        /// Returns false with an empty errMsg for a null workbook or an empty path. Otherwise it
        /// deletes any existing file, writes and closes. On any exception it returns false with
        /// ex.ToString() in errMsg.
        /// </summary>
        private bool WriteToFile(HSSFWorkbook workBook, string path, out string errMsg)
        {
            errMsg = "";
            try
            {
                if (workBook == null || String.IsNullOrEmpty(path))
                {
                    return false;
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                FileStream stream = new FileStream(path, FileMode.Create);

                if (workBook != null && stream != null)
                {
                    workBook.Write(stream);
                    workBook.Close();
                    stream.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                errMsg = ex.ToString();
                return false;
            }
        }

        /// <summary>
        /// Creates rows 0 to 15, each with one cell per entry of datas1, all sharing one bordered
        /// style; the fill methods later look up exactly these cells. Column widths follow the row
        /// counter: column 0 gets 2 * 5 * 256, about 10 characters, and columns 1 to 15 get 2 * 10
        /// * 256, about 20.
        /// </summary>
        private void SetSheetStyle(HSSFWorkbook workBook, HSSFSheet hssfSheet, List<string> datas1)
        {
            HSSFCellStyle hssfStyle = CreateDefaultStyle(workBook);

            for (int curRowIndex = 0; curRowIndex < 16; curRowIndex++)
            {
                IRow row = hssfSheet.CreateRow(curRowIndex);
                int colWidth = curRowIndex == 0 ? 5 : 10;
                hssfSheet.SetColumnWidth(curRowIndex, 2 * colWidth * 256);
                for (int curColIndex = 0; curColIndex < datas1.Count; curColIndex++)
                {
                    ICell cell = row.CreateCell(curColIndex);
                    cell.CellStyle = hssfStyle;
                }
            }
        }

        /// <summary>
        /// This overload creates the style in workBook itself and, unlike the other overload, sets
        /// no background color.
        /// </summary>
        private HSSFCellStyle CreateDefaultStyle(HSSFWorkbook workBook)
        {
            HSSFCellStyle defaultStyle = (HSSFCellStyle)workBook.CreateCellStyle();
            defaultStyle.BorderBottom = BorderStyle.Thin;
            defaultStyle.BorderLeft = BorderStyle.Thin;
            defaultStyle.BorderRight = BorderStyle.Thin;
            defaultStyle.BorderTop = BorderStyle.Thin;
            defaultStyle.Alignment = HorizontalAlignment.Center;
            defaultStyle.VerticalAlignment = VerticalAlignment.Center;
            return defaultStyle;
        }

        /// <summary>
        /// Writes the example strings into row 2 from column 0 in list order. For example, ["a",
        /// "b"] fills cells (2, 0) and (2, 1). Those cells must already exist, so the list can be
        /// no longer than datas[1], and an empty list writes nothing.
        /// </summary>
        private void AddExampleData(HSSFSheet sheet, List<string> examples)
        {
            foreach (var ex in examples)
            {
                int rowIndex = 2;
                var rowCol = (HSSFRow)sheet.GetRow(rowIndex);
                int colIndex = 0;
                foreach (var value in examples)
                {
                    var cell = (HSSFCell)rowCol.GetCell(colIndex);
                    cell.SetCellValue(value);
                    colIndex++;
                }
            }
        }

        /// <summary>
        /// Builds a three-column template through GenerateGeneralTemplate, with PQ_MQTT_CommSn as
        /// the middle header.
        /// </summary>
        public bool GeneratePqMqttSerialNumberTemplate(string path)
        {
            return GenerateGeneralTemplate(path, EmbeddedResourceManager.PQ_MQTT_CommSn);
        }
    }
}
