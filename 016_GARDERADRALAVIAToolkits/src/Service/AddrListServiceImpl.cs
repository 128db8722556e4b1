/*
 * Reads an Excel workbook from disk, either the legacy binary .xls format through NPOI's
 * HSSFWorkbook or the Open XML .xlsx format through the Open XML SDK. It turns chosen columns into
 * an address list, an address-to-value map or a set of per-row parameter tables. Each public
 * method opens the file and reads its first two bytes to pick the format. It stores the opened
 * workbook in one of two fields and then calls a private reader that works only through that
 * field, so the field must be set before the reader runs. The readers come in .xls/.xlsx pairs
 * that apply the same rules to each format, and they report problems through the out message with
 * a null result.
 */
namespace GARDERA.DRALAVIA.Toolkits.Src.Service
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Interface;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using CellType = NPOI.SS.UserModel.CellType;

    /// <summary>
    /// Holds no configuration of its own, only the workbook most recently opened by a public
    /// method, which the private readers and GetXCellValue then use.
    /// </summary>
    public class AddrListServiceImpl : IAddrListService
    {
        /// <summary>
        /// Set by the public methods for .xls files just before an NPOI-based reader is called;
        /// each such call replaces it.
        /// </summary>
        private IWorkbook _workbook;
        /// <summary>
        /// Set for .xlsx files before an Open XML reader is called. GetXCellValue also reads it to
        /// reach the shared string table, so that helper can only be used while a call has this
        /// pointing at an open document.
        /// </summary>
        private WorkbookPart _workbookPart;

        /// <summary>
        /// 0-1
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public List<string> GetAddressList(string path, string sheetName, out string msg)
        {
            // Returns the second-column values of the named sheet (the first sheet if no sheet has
            // that name) as strings. On failure it returns null, with msg explaining why.
            try
            {
                msg = "";
                // 打开流
                var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                // The reader is used only to pull the first two bytes one at a time for the format
                // check.
                var r = new BinaryReader(fileStream);
                //读取前两位判断是HSSFWorkbook，还是XSSFWorkbook，或者两个都不是，如果不是则返回异常提示
                string fileCode = "";
                for (int i = 0; i < 2; i++)
                {
                    // Each byte is appended as its decimal text with no separator, so bytes 80 and
                    // 75 give "8075" and bytes 208 and 207 give "208207", the two values compared
                    // below.
                    fileCode += r.ReadByte().ToString();
                }
                // In this branch the file is opened a second time by path in read-only mode (the
                // false argument), so the FileStream above served only for the header check.
                if (fileCode == "8075") //xlsx格式
                {
                    // 以指定的路径打开一个 SpreadsheetDocument
                    using (var xDoc = SpreadsheetDocument.Open(path, false))
                    {
                        // Must be assigned before the reader call, because the reader reaches the
                        // workbook only through this field.
                        _workbookPart = xDoc.WorkbookPart;
                        var result = _getAddressXList(sheetName, out msg);
                        // Both closes run before the return; leaving the using block also disposes
                        // xDoc.
                        xDoc.Close();
                        fileStream.Close();
                        return result;
                    }
                }
                else if (fileCode == "208207") //xls格式
                {
                    // For .xls the stream that is already open is handed to NPOI instead of
                    // reopening the path.
                    _workbook = new HSSFWorkbook(fileStream);
                    var result = _getAddressList(sheetName, out msg);
                    _workbook.Close();
                    fileStream.Close();
                    return result;
                }
                else
                {
                    // Neither byte pattern matched, so the stream is closed and the method falls
                    // through to return null with a format message.
                    fileStream.Close();
                    msg = "不是excel格式文件！";
                }
            }
            catch (Exception ex)
            {
                // Failures to open or parse the file, such as a missing path or a file held by
                // another process, land here; msg carries the exception text.
                msg = ex.Message;
            }
            // Reached from the catch and from the unknown-format branch; a reader's own null
            // result is returned earlier, inside its branch, with the reader's message.
            return null;
        }

        /// <summary>
        /// 0-1-2
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetDevRomoteAddressList(string path, string sheetName, out string msg)
        {
            // Uses the same open-and-detect sequence as GetAddressList. It reads column 2 as keys
            // and column 3 as values into a dictionary, returning null with msg on any error.
            try
            {
                msg = "";
                // 打开流
                var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                var r = new BinaryReader(fileStream);
                //读取前两位判断是HSSFWorkbook，还是XSSFWorkbook，或者两个都不是，如果不是则返回异常提示
                string fileCode = "";
                for (int i = 0; i < 2; i++)
                {
                    fileCode += r.ReadByte().ToString();
                }
                if (fileCode == "8075") //xlsx格式
                {
                    // 以指定的路径打开一个 SpreadsheetDocument
                    using (var xDoc = SpreadsheetDocument.Open(path, false))
                    {
                        // Must be set before _getXDevRomteCommInfo runs, since that reader takes
                        // the workbook from this field.
                        _workbookPart = xDoc.WorkbookPart;
                        var result = _getXDevRomteCommInfo(sheetName, out msg);
                        xDoc.Close();
                        fileStream.Close();
                        return result;
                    }
                }
                else if (fileCode == "208207") //xls格式
                {
                    // Same stream reuse as the other .xls branches; _getDevRomteCommInfo reads
                    // from this field.
                    _workbook = new HSSFWorkbook(fileStream);
                    var result = _getDevRomteCommInfo(sheetName, out msg);
                    _workbook.Close();
                    fileStream.Close();
                    return result;
                }
                else
                {
                    fileStream.Close();
                    msg = "不是excel格式文件！";
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// 遥控
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        public Dictionary<int, Dictionary<string, string>> GetBatchMultyDownloadParamList(string path, string sheetName, out string msg)
        {
            // Uses the same sequence again, producing one header-keyed dictionary per data row,
            // keyed by that row's position.
            try
            {
                msg = "";
                // 打开流
                var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                var r = new BinaryReader(fileStream);
                //读取前两位判断是HSSFWorkbook，还是XSSFWorkbook，或者两个都不是，如果不是则返回异常提示
                string fileCode = "";
                for (int i = 0; i < 2; i++)
                {
                    fileCode += r.ReadByte().ToString();
                }
                if (fileCode == "8075") //xlsx格式
                {
                    // 以指定的路径打开一个 SpreadsheetDocument
                    using (var xDoc = SpreadsheetDocument.Open(path, false))
                    {
                        // Must be set before _getXRc350Param, which also resolves header and cell
                        // text through GetXCellValue and therefore through this field.
                        _workbookPart = xDoc.WorkbookPart;
                        var result = _getXRc350Param(sheetName, out msg);
                        xDoc.Close();
                        fileStream.Close();
                        return result;
                    }
                }
                else if (fileCode == "208207") //xls格式
                {
                    _workbook = new HSSFWorkbook(fileStream);
                    var result = _getRc350Param(sheetName, out msg);
                    _workbook.Close();
                    fileStream.Close();
                    return result;
                }
                else
                {
                    fileStream.Close();
                    msg = "不是excel格式文件！";
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Takes no sheet name: both readers it calls use the first worksheet.
        /// </summary>
        public List<string> GetPqMqttSerialNumberList(string path, out string msg)
        {
            try
            {
                msg = "";
                // 打开流
                var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                var r = new BinaryReader(fileStream);
                //读取前两位判断是HSSFWorkbook，还是XSSFWorkbook，或者两个都不是，如果不是则返回异常提示
                string fileCode = "";
                for (int i = 0; i < 2; i++)
                {
                    fileCode += r.ReadByte().ToString();
                }
                if (fileCode == "8075") //xlsx格式
                {
                    // 以指定的路径打开一个 SpreadsheetDocument
                    using (var xDoc = SpreadsheetDocument.Open(path, false))
                    {
                        _workbookPart = xDoc.WorkbookPart;
                        var result = _getPqSerialNumberX(out msg);
                        xDoc.Close();
                        fileStream.Close();
                        return result;
                    }
                }
                else if (fileCode == "208207") //xls格式
                {
                    _workbook = new HSSFWorkbook(fileStream);
                    var result = _getPqSerialNumber(out msg);
                    _workbook.Close();
                    fileStream.Close();
                    return result;
                }
                else
                {
                    fileStream.Close();
                    msg = "不是excel格式文件！";
                }
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第一张表序号一列 xlsx格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private List<string> _getPqSerialNumberX(out string msg)
        {
            // Collects the second cell of every row after the first in the first worksheet part.
            // Any non-empty value that is not an unsigned 64-bit integer aborts the whole list
            // with a row message.
            var databuf = new List<string>();
            msg = "";
            try
            {
                // First() throws on a package with no worksheet parts; the catch below turns that
                // into msg and a null result.
                var workSheetPart = _workbookPart.WorksheetParts.First();
                // 共享字符串表
                var stringTablePart = _workbookPart.SharedStringTablePart;
                if (workSheetPart != null)
                {
                    var rows = workSheetPart.Worksheet.Descendants<Row>().ToList();
                    // Starts at index 1 to skip the header row. r indexes the list of row
                    // elements, and r + 1 is reported as the row number, so the fourth element (r
                    // = 3) is reported as row 4.
                    for (int r = 1; r < rows.Count(); r++)
                    {
                        var row = rows.ElementAt(r);
                        if (row != null)
                        {
                            // 根据A1,B1格式得到指定列
                            var cell = row.Descendants<Cell>().ElementAt(1);
                            if (cell != null && cell.CellValue != null)
                            {
                                var val = cell.CellValue.InnerText;
                                // Text cells store an index into the shared string table instead
                                // of the text itself; a stored value of "3" is replaced by the
                                // fourth shared string.
                                if (cell.DataType != null && cell.DataType == CellValues.SharedString)
                                {
                                    val = stringTablePart.SharedStringTable.ChildElements[int.Parse(val)].InnerText;
                                }
                                if (!string.IsNullOrEmpty(val))
                                {
                                    try
                                    {
                                        // Parsed only to validate; the result is discarded and the
                                        // original text is stored. Values such as "-1", "12a" or
                                        // anything above 18446744073709551615 fail and return null
                                        // for the whole sheet.
                                        UInt64.Parse(val);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("表单的{0}行2列数据错误！",
                                            r + 1);
                                        return null;
                                    }
                                    databuf.Add(val);
                                }
                            }
                        }
                    }
                    // Empty cells are skipped without a message, so the list can be shorter than
                    // the row count or even empty.
                    return databuf;
                }
                msg = string.Format("表单不存在！");
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第一张表序号一列 xls格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private List<string> _getPqSerialNumber(out string msg)
        {
            // Applies the same rules as _getPqSerialNumberX to the first sheet of an .xls
            // workbook.
            var databuf = new List<string>();
            msg = "";
            try
            {
                var sheet = _workbook.GetSheetAt(0);
                if (sheet != null)
                {
                    // Begins one row after FirstRowNum to skip the header and includes LastRowNum,
                    // which NPOI gives as a 0-based index, so a sheet using rows 0–10 reads rows
                    // 1–10.
                    for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                    {
                        // 根据A1,B1格式得到指定行
                        var row = sheet.GetRow(r);
                        // 根据A1,B1格式得到指定列式
                        var cell = row.GetCell(row.FirstCellNum + 1);
                        // The column is taken relative to the row's first used cell, so a row
                        // whose first cell is in column C reads column D.
                        if (cell != null)
                        {
                            // Numeric cells are formatted with the invariant culture and added
                            // without the UInt64 check, so 1001 becomes "1001"; only text cells
                            // are validated.
                            if (cell.CellType == CellType.Numeric)
                            {
                                databuf.Add(cell.NumericCellValue.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Every non-numeric cell goes through StringCellValue; blank cells
                                // yield empty text and are skipped below.
                                string val = cell.StringCellValue;
                                if (!string.IsNullOrEmpty(val))
                                {
                                    try
                                    {
                                        UInt64.Parse(val);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("表单的{0}行2列数据错误！",
                                            r + 1);
                                        return null;
                                    }
                                    databuf.Add(val);
                                }
                            }
                        }
                    }
                    return databuf;
                }
                msg = string.Format("表单不存在");
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第二张表地址一列 xls格式
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private List<string> _getAddressList(string sheetName, out string msg)
        {
            // Applies the same rules as _getPqSerialNumber to the sheet named sheetName. Messages
            // name the requested sheet even when the first sheet was used instead.
            var databuf = new List<string>();
            msg = "";
            try
            {
                var sheet = _workbook.GetSheet(sheetName);
                if (sheet == null)
                {
                    // GetSheet returns null for an unknown name, so a misspelt name reads sheet 0
                    // without any message.
                    sheet = _workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                    {
                        // 根据A1,B1格式得到指定行
                        var row = sheet.GetRow(r);
                        // 根据A1,B1格式得到指定列式
                        var cell = row.GetCell(row.FirstCellNum + 1);
                        if (cell != null)
                        {
                            if (cell.CellType == CellType.Numeric)
                            {
                                databuf.Add(cell.NumericCellValue.ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                string val = cell.StringCellValue;
                                if (!string.IsNullOrEmpty(val))
                                {
                                    try
                                    {
                                        UInt64.Parse(val);
                                    }
                                    catch (Exception ex)
                                    {
                                        // r is the 0-based sheet row index, so r + 1 matches the
                                        // row number shown in Excel.
                                        msg = string.Format("表单{0}的{1}行2列数据错误！",
                                            sheetName, r + 1);
                                        return null;
                                    }
                                    databuf.Add(val);
                                }
                            }
                        }
                    }
                    return databuf;
                }
                msg = string.Format("表单{0}不存在", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第二张表地址一列 xlsx格式
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private List<string> _getAddressXList(string sheetName, out string msg)
        {
            // The .xlsx counterpart of _getAddressList: it uses the sheet named sheetName when one
            // exists and otherwise falls back to the first worksheet part.
            var databuf = new List<string>();
            msg = "";
            try
            {
                // 表单列表
                var sheets = _workbookPart.Workbook.Descendants<Sheet>().ToList();
                WorksheetPart workSheetPart;
                if (sheets.Any(o => o.Name == sheetName))
                {
                    var id = sheets.First(o => o.Name == sheetName).Id;
                    workSheetPart = (WorksheetPart)_workbookPart.GetPartById(id);
                }
                else
                {
                    // Falls back to the first worksheet part enumerated from the package.
                    workSheetPart = _workbookPart.WorksheetParts.First();
                }
                // 共享字符串表
                var stringTablePart = _workbookPart.SharedStringTablePart;
                if (workSheetPart != null)
                {
                    var rows = workSheetPart.Worksheet.Descendants<Row>().ToList();
                    for (int r = 1; r < rows.Count(); r++)
                    {
                        var row = rows.ElementAt(r);
                        if (row != null)
                        {
                            // 根据A1,B1格式得到指定列
                            var cell = row.Descendants<Cell>().ElementAt(1);
                            if (cell != null && cell.CellValue != null)
                            {
                                var val = cell.CellValue.InnerText;
                                if (cell.DataType != null && cell.DataType == CellValues.SharedString)
                                {
                                    // Same shared-string lookup as in the other .xlsx readers: the
                                    // stored number is an index into the table.
                                    val = stringTablePart.SharedStringTable.ChildElements[int.Parse(val)].InnerText;
                                }
                                if (!string.IsNullOrEmpty(val))
                                {
                                    try
                                    {
                                        UInt64.Parse(val);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("表单{0}的{1}行2列数据错误！",
                                            sheetName, r + 1);
                                        return null;
                                    }
                                    databuf.Add(val);
                                }
                            }
                        }
                    }
                    return databuf;
                }
                msg = string.Format("表单{0}不存在！", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第2._1张表地址一列，第2._2张表蒸发器物理输出通信类型一列 xls格式
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private Dictionary<string, string> _getDevRomteCommInfo(string sheetName, out string msg)
        {
            // Builds a map from the column-2 address to the column-3 value for the named or first
            // sheet. Column 2 must parse as UInt64 and column 3 as a byte. A row whose column 3 is
            // missing or empty is left out, and a repeated address makes Dictionary.Add throw,
            // which the catch turns into msg and a null result.
            var databuf = new Dictionary<string, string>();
            msg = "";
            try
            {
                var sheet = _workbook.GetSheet(sheetName);
                if (sheet == null)
                {
                    sheet = _workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
                    {
                        // 根据A1,B1格式得到指定行
                        var row = sheet.GetRow(r);
                        // 根据A1,B1格式得到指定列式
                        var cell1 = row.GetCell(row.FirstCellNum + 1);
                        // cell2 is null for a row without a third cell; such a row contributes
                        // nothing to the map.
                        var cell2 = row.GetCell(row.FirstCellNum + 2);
                        if (cell1 != null)
                        {
                            // val2 first holds the column-2 text and is reused below for column 3.
                            string val2;
                            if (cell1.CellType == CellType.Numeric)
                            {
                                val2 = cell1.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                val2 = cell1.StringCellValue;
                                if (string.IsNullOrEmpty(val2))
                                {
                                    // An empty text cell in column 2 skips the row without looking
                                    // at column 3.
                                    continue;
                                }
                            }
                            // Numeric cells are checked here too, unlike in the address-list
                            // readers, so a numeric 12.5 becomes "12.5" and fails.
                            try
                            {
                                UInt64.Parse(val2);
                            }
                            catch (Exception ex)
                            {
                                msg = string.Format("表单{0}的{1}行2列数据错误！",
                                    sheetName, r + 1);
                                return null;
                            }
                            // key2 keeps the address before val2 is cleared for column 3.
                            string key2 = val2;
                            val2 = "";
                            if (cell2 != null)
                            {
                                if (cell2.CellType == CellType.Numeric)
                                {
                                    val2 = cell2.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                                }
                                else
                                {
                                    val2 = cell2.StringCellValue;
                                }
                                if (!string.IsNullOrEmpty(val2))
                                {
                                    try
                                    {
                                        // byte.Parse limits the value to 0–255: "7" passes, while
                                        // "256" or "-1" fail with a column-3 message.
                                        byte.Parse(val2);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("表单{0}的{1}行3列数据错误！",
                                            sheetName, r + 1);
                                        return null;
                                    }
                                    string val1 = val2;
                                    // Add rather than the indexer, so a duplicate address throws
                                    // instead of silently overwriting the earlier value.
                                    databuf.Add(key2, val1);
                                }
                            }
                        }
                    }
                    return databuf;
                }
                msg = string.Format("表单{0}不存在", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        /// <summary>
        /// 读取第2._1张表地址一列，第2._2张表蒸发器物理输出通信类型一列 xlsx格式
        /// </summary>
        /// <param name="sheetName"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private Dictionary<string, string> _getXDevRomteCommInfo(string sheetName, out string msg)
        {
            // The .xlsx counterpart of _getDevRomteCommInfo, with the same column rules, sheet
            // fallback and duplicate-key behaviour.
            var databuf = new Dictionary<string, string>();
            msg = "";
            try
            {
                // 表单列表
                var sheets = _workbookPart.Workbook.Descendants<Sheet>().ToList();
                WorksheetPart workSheetPart;
                if (sheets.Any(o => o.Name == sheetName))
                {
                    var id = sheets.First(o => o.Name == sheetName).Id;
                    workSheetPart = (WorksheetPart)_workbookPart.GetPartById(id);
                }
                else
                {
                    workSheetPart = _workbookPart.WorksheetParts.First();
                }
                // 共享字符串表
                var stringTablePart = _workbookPart.SharedStringTablePart;
                if (workSheetPart != null)
                {
                    var rows = workSheetPart.Worksheet.Descendants<Row>().ToList();
                    for (int r = 1; r < rows.Count(); r++)
                    {
                        var row = rows.ElementAt(r);
                        if (row != null)
                        {
                            var cell1 = row.Descendants<Cell>().ElementAt(1);
                            // Both ElementAt calls run before any check, so a row with fewer than
                            // three cell elements throws and ends the read through the catch.
                            var cell2 = row.Descendants<Cell>().ElementAt(2);
                            if (cell1 != null && cell1.CellValue != null)
                            {
                                var val2 = cell1.CellValue.InnerText;
                                if (cell1.DataType != null && cell1.DataType == CellValues.SharedString)
                                {
                                    val2 = stringTablePart.SharedStringTable.ChildElements[
                                        int.Parse(val2)].InnerText;
                                }
                                // An empty column 2 skips the row without reading column 3.
                                if (!string.IsNullOrEmpty(val2))
                                {
                                    try
                                    {
                                        UInt64.Parse(val2);
                                    }
                                    catch (Exception ex)
                                    {
                                        msg = string.Format("表单{0}的{1}行2列数据错误！", sheetName, r + 1);
                                        return null;
                                    }
                                    string key2 = val2;
                                    // Column 3 is read only after column 2 has passed validation,
                                    // and it goes through the same shared-string lookup.
                                    val2 = cell2.CellValue.InnerText;
                                    if (cell2.DataType != null && cell2.DataType == CellValues.SharedString)
                                    {
                                        val2 = stringTablePart.SharedStringTable.ChildElements[int.Parse(val2)].InnerText;
                                    }
                                    if (!string.IsNullOrEmpty(val2))
                                    {
                                        try
                                        {
                                            byte.Parse(val2);
                                        }
                                        catch (Exception ex)
                                        {
                                            msg = string.Format("表单{0}的{1}行3列数据错误！",
                                                sheetName, r + 1);
                                            return null;
                                        }
                                        string val1 = val2;
                                        databuf.Add(key2, val1);
                                    }
                                }
                            }
                        }
                    }
                    return databuf;
                }
                msg = string.Format("表单{0}不存在！", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        // RC-350遥控 指令组 相关参数配置表
        private Dictionary<int, Dictionary<string, string>> _getXRc350Param(string sheetName, out string msg)
        {
            // Turns each data row into a dictionary keyed by the header text of its column. Row 0
            // supplies the headers and row 1 is skipped. Rows from index 2 on become entries keyed
            // by their index in the row list, and the first column of every row is left out.
            var databuf = new Dictionary<int, Dictionary<string, string>>();
            msg = "";
            try
            {
                // 表单列表
                var sheets = _workbookPart.Workbook.Descendants<Sheet>().ToList();
                WorksheetPart workSheetPart;
                if (sheets.Any(o => o.Name == sheetName))
                {
                    var id = sheets.First(o => o.Name == sheetName).Id;
                    workSheetPart = (WorksheetPart)_workbookPart.GetPartById(id);
                }
                else
                {
                    workSheetPart = _workbookPart.WorksheetParts.First();
                }
                if (workSheetPart != null)
                {
                    var rows = workSheetPart.Worksheet.Descendants<Row>().ToList();
                    var row0 = rows.ElementAt(0);
                    // Headers go through GetXCellValue so that shared strings resolve to text;
                    // unlike the values, headers are not trimmed.
                    var head = row0.Descendants<Cell>().ToList().Select(c => GetXCellValue(c)).ToList();
                    for (int r = 2; r < rows.Count(); r++)
                    {
                        var valueDic = new Dictionary<string, string>();
                        var row = rows.ElementAt(r);
                        var cells = row.Descendants<Cell>().ToList();
                        // c starts at 1 to leave out the first column. head[c] pairs each cell
                        // with the header at the same position, so a row with more cells than the
                        // header throws and ends the read.
                        for (int c = 1; c < cells.Count(); c++)
                        {
                            var cell = cells[c];
                            var key1 = GetXCellValue(cell);
                            // A header repeated across columns triggers this on its second
                            // occurrence; headers ["No","A","A"] fail at c = 2.
                            if (valueDic.Keys.Contains(head[c]))
                            {
                                msg = string.Format("same register code :{0}", cells[c]);
                                return null;
                            }
                            // With headers ["No","Addr","Cmd"] and the row ["1"," 5 ","on"], the
                            // result is {"Addr":"5","Cmd":"on"}.
                            valueDic.Add(head[c], key1.Trim());
                        }
                        // The key is r, the position in the row list, so the first data row has
                        // key 2.
                        databuf.Add(r, valueDic);
                    }
                    return databuf;
                }
                msg = string.Format("表单{0}不存在！", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        private Dictionary<int, Dictionary<string, string>> _getRc350Param(string sheetName, out string msg)
        {
            // The .xls counterpart of _getXRc350Param: headers come from row 0, data starts two
            // rows after FirstRowNum, and the first column is left out.
            var databuf = new Dictionary<int, Dictionary<string, string>>();
            msg = "";
            try
            {
                var sheet = _workbook.GetSheet(sheetName);
                if (sheet == null)
                {
                    sheet = _workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    var row0 = sheet.GetRow(0);
                    // Skips FirstCellNum entries of the row's cell list and takes LastCellNum −
                    // FirstCellNum of them; LastCellNum is one past the last cell index, so cells
                    // at indices 0–3 give Take(4).
                    var head = row0.Cells.Skip(row0.FirstCellNum).Take(row0.LastCellNum - row0.FirstCellNum).Select(c=>GetCellValue(c)).ToList();
                    // Keys in the result are sheet row indices, so with FirstRowNum 0 the first
                    // entry is keyed 2.
                    for (int r = sheet.FirstRowNum + 2; r <= sheet.LastRowNum; r++)
                    {
                        var valueDic = new Dictionary<string, string>();
                        var row = sheet.GetRow(r);
                        var cells =
                            row.Cells.Skip(row.FirstCellNum).Take(row.LastCellNum - row.FirstCellNum).ToList();
                        for (int c = 1; c < cells.Count(); c++)
                        {
                            var cell = cells[c];
                            var key1 = GetCellValue(cell);
                            // A repeated header fails on its second column, the same as in the
                            // .xlsx reader.
                            if (valueDic.Keys.Contains(head[c]))
                            {
                                msg = string.Format("包含相同项:{0} ", (cells[c]));
                                return null;
                            }

                            // Values are trimmed before storing; a numeric 5 becomes "5" through
                            // GetCellValue.
                            valueDic.Add(head[c], key1.Trim());
                        }
                        databuf.Add(r, valueDic);
                    }
                        return databuf;
                }
                msg = string.Format("表单{0}不存在！", sheetName);
            }
            catch (Exception e)
            {
                msg = e.Message;
            }
            return null;
        }

        private string GetXCellValue(Cell cell)
        {
            // Missing cells and cells without a value element read as empty text.
            if (cell == null || cell.CellValue == null)
            {
                return string.Empty;
            }
            var val = cell.CellValue.InnerText;
            // Only shared-string cells are resolved. Numbers and booleans return their stored text
            // as is, so a boolean true reads "1".
            if (cell.DataType != null && cell.DataType == CellValues.SharedString)
            {
                var stringTablePart = _workbookPart.SharedStringTablePart;
                val = stringTablePart.SharedStringTable.ChildElements[int.Parse(val)].InnerText;
            }
            return val;
        }

        private string GetCellValue(ICell cell)
        {
            // A missing cell reads as empty text, so callers can treat absent and blank cells
            // alike.
            if (cell == null)
            {
                return "";
            }

            // The invariant culture keeps "." as the decimal separator whatever the machine's
            // locale, so 0.5 reads "0.5".
            if (cell.CellType == CellType.Numeric)
            {
                return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                // Every other cell type goes through StringCellValue; a blank cell gives empty
                // text.
                string val = cell.StringCellValue;
                return val;
            }

        }


    }
}
