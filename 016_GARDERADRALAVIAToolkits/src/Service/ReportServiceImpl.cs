/*
 * Builds an .xlsx report by streaming rows into one or more worksheets over several calls.
 * InitConfigReport deletes any file at the path and creates the package: a workbook, an empty
 * sheet list and a fixed style table whose cell format indices 1 to 5 are used by every cell
 * written later. Each WriteDataToConfigReport call adds one worksheet per new sheet name, or
 * reuses the writer already open for that name. It writes optional header rows and a column title
 * row once, then appends data rows and records the row position. The call with isEnd set, or with
 * an empty list, closes every open writer, saves and closes the package, so it must come last.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;

using OpenXmlCell = DocumentFormat.OpenXml.Spreadsheet.Cell;
using OpenXmlColumn = DocumentFormat.OpenXml.Spreadsheet.Column;
using OpenXmlColumnData = DocumentFormat.OpenXml.Spreadsheet.Columns;
using OpenXmlAlignment = DocumentFormat.OpenXml.Spreadsheet.Alignment;
using OpenXmlCellFormat = DocumentFormat.OpenXml.Spreadsheet.CellFormat;
using OpenXmlRow = DocumentFormat.OpenXml.Spreadsheet.Row;
using OpenXmlSheetData = DocumentFormat.OpenXml.Spreadsheet.SheetData;
using OpenXmlWorksheet = DocumentFormat.OpenXml.Spreadsheet.Worksheet;
using System.Text.RegularExpressions;
using GARDERA.DRALAVIA.Toolkits.Src.Entity;

using AdvancedConfigManager;


using GARDERA.DRALAVIA.Toolkits.Interface;

namespace GARDERA.DRALAVIA.Toolkits.Src.Service
{
    public class ReportServiceImpl : IReportService
    {
        /// <summary>
        /// Package and workbook part created by InitializeWorkbook. Every worksheet and style part
        /// is added to them, and the final WriteDataToConfigReport call saves and closes them.
        /// </summary>
        private DocumentFormat.OpenXml.Packaging.SpreadsheetDocument _spreadsheetDocument;
        private DocumentFormat.OpenXml.Packaging.WorkbookPart _workbookPart;

        /// <summary>
        /// Target file path, set by InitConfigReport before the package is created at that
        /// location.
        /// </summary>
        private string _path;

        /// <summary>
        /// Counts the rows already written per sheet, so the next row's 1-based RowIndex is this
        /// value plus one. The key is the raw SheetConfig.Name, not the cleaned sheet name, and the
        /// entry count also supplies the SheetId of newly created sheets.
        /// </summary>
        Dictionary<string, uint> _sheetRowIndexDict = new Dictionary<string, uint>(); // 设置不同页报表当前行的位置
        /// <summary>
        /// The SAX writer for each sheet stays open across calls, with its Worksheet and SheetData
        /// elements unclosed, until the final call ends and closes it.
        /// </summary>
        Dictionary<string, DocumentFormat.OpenXml.OpenXmlWriter> _sheetWriter = new Dictionary<string, DocumentFormat.OpenXml.OpenXmlWriter>(); // 不同页的报表写入
        /// <summary>
        /// A value of 1 means the sheet was created with a Header. At close time that makes the
        /// first two rows be merged across columns A to D.
        /// </summary>
        Dictionary<string, int> _sheetWriterNeedMerge = new Dictionary<string, int>(); // 不同页的报表写入是否需要合并多行

        /// <summary>
        /// Must be called before WriteDataToConfigReport. Any exception from deleting the old file
        /// or creating the package is caught and returned as false with the exception text in msg.
        /// </summary>
        public bool InitConfigReport(string path, out string msg)
        {
            try
            {
                // Removing an existing file first means the report never mixes old content with
                // the new workbook.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                this._path = path;
                InitializeWorkbook();
                msg = "初始化报表workbook成功";
                return true;
            }
            catch (System.Exception e)
            {
                msg = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates the package at _path, fills in the document properties and adds an empty
        /// workbook with its style part. It is called only from InitConfigReport.
        /// </summary>
        private void InitializeWorkbook()
        {
            //固定生成为xlsx
            this._spreadsheetDocument = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Create(_path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
            // The document subject comes from OemConfig, with the given name passed in as the
            // default application name.
            this._spreadsheetDocument.PackageProperties.Subject = OemConfig.ObtainNewAppName("PMC-EasyConfig");
            this._spreadsheetDocument.AddExtendedFilePropertiesPart();
            this._spreadsheetDocument.ExtendedFilePropertiesPart.Properties = new DocumentFormat.OpenXml.ExtendedProperties.Properties();
            // The Company property is an empty string when OemConfig.IsEnabled is true, and a
            // fixed name otherwise.
            this._spreadsheetDocument.ExtendedFilePropertiesPart.Properties.Company =
                new DocumentFormat.OpenXml.ExtendedProperties.Company(OemConfig.IsEnabled ? "" : "GARDERA");
            this._workbookPart = this._spreadsheetDocument.AddWorkbookPart();
            this._workbookPart.Workbook = new DocumentFormat.OpenXml.Spreadsheet.Workbook();
            // The Sheets collection must exist here because WriteDataToConfigReport reads
            // Workbook.Sheets and appends a Sheet entry for each new worksheet.
            this._workbookPart.Workbook.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Sheets());

            // Styles are created before any worksheet so that StyleIndex values 1 to 5, used by
            // the Write methods, refer to existing cell formats.
            CreateGlobalStyles();
        }

        /// <summary>
        /// Can be called repeatedly with batches of sheets. A name seen before continues on its
        /// open writer at the stored row position. A new name gets a worksheet part, a Sheet entry,
        /// format and column settings, optional header rows and a title row. Data rows follow in
        /// both cases. An invalid name or a failure while creating a sheet returns false at once,
        /// and sheets earlier in the list keep what they already wrote. With isEnd true or an empty
        /// list, the workbook is finished and closed, so later calls cannot write.
        /// </summary>
        public bool WriteDataToConfigReport(List<SheetConfig> configSheets, out string msg, bool isEnd)
        {
            msg = "写报表数据成功";

            DocumentFormat.OpenXml.Spreadsheet.Sheets sheets = this._workbookPart.Workbook.Sheets;

            foreach (SheetConfig paramGroup in configSheets)
            {
                string sheetName = paramGroup.Name;

                // check sheet name
                sheetName = new Regex("[\\[:\\/\\?\\\\\\*\\]]").Replace(sheetName, String.Empty);
                // The regex strips the characters [ ] : / ? \ * before the length check. For
                // example, "A/B" becomes "AB". Names still longer than 31 characters stop the
                // whole call with false.
                if (sheetName.Length > 31)
                {
                    msg = String.Format("The length of group name '{0}' can not be greater than 31", sheetName);
                    return false;
                }

                DocumentFormat.OpenXml.OpenXmlWriter writer = null;
                // A first call for a name starts its row counter at 0. The counter is keyed by the
                // raw name, while the existence check below compares the cleaned name.
                if (!_sheetRowIndexDict.ContainsKey(paramGroup.Name))//防止新建的报表
                {
                    _sheetRowIndexDict.Add(paramGroup.Name, 0);
                }
                uint rowIndex = _sheetRowIndexDict[paramGroup.Name];

                try
                {
                    // 如果sheet已经存在了，则不去创建了
                    if (this._workbookPart.Workbook.Descendants<DocumentFormat.OpenXml.Spreadsheet.Sheet>().Any
                        (o => (string)o.Name == sheetName))
                    {
                        // An existing sheet already has its Worksheet and SheetData elements open
                        // on this writer. Only data rows are appended to it, without repeating
                        // headers or titles.
                        writer = this._sheetWriter[(string)paramGroup.Name];
                    }
                    else
                    {
                        // ！用sax方式！
                        DocumentFormat.OpenXml.Packaging.WorksheetPart worksheetPart = this._workbookPart.AddNewPart<DocumentFormat.OpenXml.Packaging.WorksheetPart>();
                        // OpenXmlWriter streams XML straight into the part instead of building a
                        // DOM. Elements must therefore be written strictly in schema order and
                        // ended in reverse order.
                        writer = DocumentFormat.OpenXml.OpenXmlWriter.Create(worksheetPart);

                        _sheetWriter[paramGroup.Name] = writer;//保存新建的报表

                        var ws = new DocumentFormat.OpenXml.Spreadsheet.Worksheet();
                        // The counter entry for this name was added above, so the count gives 1
                        // for the first new sheet, 2 for the second, and so on.
                        var sheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet()
                        {
                            Id = this._workbookPart.GetIdOfPart(worksheetPart),
                            SheetId = (uint)_sheetRowIndexDict.Count,
                            Name = sheetName,
                        };

                        sheets.Append(sheet);

                        // The Worksheet start element is left open here and is ended only in the
                        // final call's close loop.
                        writer.WriteStartElement(ws); // Worksheet

                        // Parameter sheets get a Columns block, and it has to be written after
                        // SheetFormatProperties and before SheetData to follow the worksheet
                        // element order. Other row types only set a default column width of 15.
                        if (paramGroup.RowType == RowConfigType.kParameter)
                        {
                            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties()
                            {
                                CustomHeight = true,
                                BaseColumnWidth = (uint)8,
                                DefaultRowHeight = 20
                            });//设置基础列宽

                            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.Columns()); // 先，是报表的列设置
                            // Column numbers are 1-based, so columns B, C and D get widths 40, 20
                            // and 30. These are the columns that hold the name, value and remark
                            // of parameter rows.
                            writer.WriteElement(CreateColumnData(2, 2, 40)); // 宽度设置设置为40
                            writer.WriteElement(CreateColumnData(3, 3, 20));
                            writer.WriteElement(CreateColumnData(4, 4, 30));
                            writer.WriteEndElement(); // 列设置结束
                        }
                        else {
                            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.SheetFormatProperties()
                            {
                                CustomHeight = true,
                                BaseColumnWidth = (uint)8,
                                DefaultRowHeight = 20,
                                DefaultColumnWidth = 15
                            }); //设置基础列宽
                        }

                        // The flag is set whenever a Header object exists, even if both of its
                        // strings are blank and no header row gets written.
                        _sheetWriterNeedMerge[paramGroup.Name] = paramGroup.Header != null ? 1 : 0;

                        DocumentFormat.OpenXml.Spreadsheet.SheetData sheetData = new DocumentFormat.OpenXml.Spreadsheet.SheetData();

                        // SheetData stays open so that later calls can append rows. The close loop
                        // ends it.
                        writer.WriteStartElement(sheetData);
                        
                        if (paramGroup.Header != null)
                        {
                            // Starting from row counter 0, a main header goes to row 1 and a sub
                            // header to row 2. Each is skipped if blank, in which case the
                            // following rows move up.
                            WriteSheetMainHeader(writer, ref rowIndex, paramGroup.Header.MainHeader);
                            WriteSheetSubHeader(writer, ref rowIndex, paramGroup.Header.SubHeader);
                        }
                        
                        // The title row is written even when there is no header. With both header
                        // rows present it becomes row 3, and data starts at row 4.
                        WriteTableTitle(writer, ref rowIndex, paramGroup.TableTitles);

                        _sheetRowIndexDict[paramGroup.Name] = rowIndex;
                    }
                }
                catch (System.Exception ee) 
                {
                    msg = ee.Message;
                    return false;
                }
                
                
                // Any exception thrown while writing data rows is outside the try block, so it
                // reaches the caller instead of being returned in msg.
                WriteSheetConfigItems(writer, ref rowIndex, paramGroup);
                _sheetRowIndexDict[paramGroup.Name] = rowIndex;
                
            }

            // An empty list also counts as the end signal, so passing no sheets finishes the
            // workbook.
            if (isEnd || configSheets.Count == 0)
            {
                

                // The counter dictionary is empty only if no sheet was created since the last
                // close. A placeholder worksheet is added because a workbook needs at least one
                // sheet.
                if (_sheetRowIndexDict.Count == 0) // 就算是空表，也需要创建一个
                {
                    DocumentFormat.OpenXml.Packaging.WorksheetPart dummyPart = this._workbookPart.AddNewPart<DocumentFormat.OpenXml.Packaging.WorksheetPart>();
                    dummyPart.Worksheet = new DocumentFormat.OpenXml.Spreadsheet.Worksheet(
                                            new DocumentFormat.OpenXml.Spreadsheet.SheetData());

                    // With no entries in the counter, Count + 1 gives SheetId 1 for the
                    // placeholder named "sheet1".
                    var sheet = new DocumentFormat.OpenXml.Spreadsheet.Sheet()
                    {
                        Id = this._workbookPart.GetIdOfPart(dummyPart),
                        SheetId = (uint)_sheetRowIndexDict.Count + 1,
                        Name = "sheet1",
                    };

                    sheets.Append(sheet);
                }
                else
                {
                    // The counters are dropped here because the writers they belong to are about
                    // to be closed.
                    _sheetRowIndexDict.Clear();
                    // 保存各个不同页的数据
                    foreach (var entry in _sheetWriter)
                    {
                        // The first WriteEndElement closes SheetData. MergeCells must come after
                        // SheetData and inside Worksheet, which is why the merge is written
                        // between the two end calls.
                        entry.Value.WriteEndElement();
                        // 如果有表头，那么合并MainHeader和Subheader
                        if (_sheetWriterNeedMerge[entry.Key] == 1)
                        {
                            MergeBothMainSubHeader(entry.Value);
                        }
                        // The second WriteEndElement closes the Worksheet element opened when the
                        // sheet was created. Close then flushes the writer into its part.
                        entry.Value.WriteEndElement();
                        entry.Value.Close();
                    }
                    // 销毁信息
                    _sheetWriter.Clear();
                    _sheetWriterNeedMerge.Clear();
                }


                // Sheet entries were added to the in-memory workbook DOM, so the workbook is saved
                // before the package is closed.
                this._workbookPart.Workbook.Save();
                this._spreadsheetDocument.Close(); // 这一行比起到保存的作用更像是关闭
            }
            return true;
        }

        /// <summary>
        /// 初始化Workbook文件中Styles的类型
        /// </summary>
        private void CreateGlobalStyles()
        {
            // The ids assigned here by position are referenced by number in the cell formats below
            // and by the StyleIndex values in the Write methods. Reordering any list shifts those
            // numbers.
            DocumentFormat.OpenXml.Packaging.WorkbookStylesPart newWorkbookStylesPart = this._workbookPart.AddNewPart<DocumentFormat.OpenXml.Packaging.WorkbookStylesPart>();
            newWorkbookStylesPart.Stylesheet = new DocumentFormat.OpenXml.Spreadsheet.Stylesheet();

            #region FONT SETTING
            //Set the Font
            newWorkbookStylesPart.Stylesheet.Fonts = new DocumentFormat.OpenXml.Spreadsheet.Fonts();
            // Font ids follow append order: 0 is 11pt, 1 is bold 20pt, 2 is 15pt and 3 is bold
            // 13pt white. Count has to match the four appended fonts.
            newWorkbookStylesPart.Stylesheet.Fonts.Count = 4;
            DocumentFormat.OpenXml.Spreadsheet.Font font_1 = new DocumentFormat.OpenXml.Spreadsheet.Font();
            font_1.FontName = new DocumentFormat.OpenXml.Spreadsheet.FontName();
            font_1.FontName.Val = "Calibri";
            font_1.FontSize = new DocumentFormat.OpenXml.Spreadsheet.FontSize();
            font_1.FontSize.Val = 11;
            DocumentFormat.OpenXml.Spreadsheet.Font font_2 = new DocumentFormat.OpenXml.Spreadsheet.Font();
            font_2.FontName = new DocumentFormat.OpenXml.Spreadsheet.FontName();
            font_2.FontName.Val = "Calibri";
            font_2.Bold = new DocumentFormat.OpenXml.Spreadsheet.Bold() { Val = true };
            font_2.FontSize = new DocumentFormat.OpenXml.Spreadsheet.FontSize();
            font_2.FontSize.Val = 20;
            DocumentFormat.OpenXml.Spreadsheet.Font font_3 = new DocumentFormat.OpenXml.Spreadsheet.Font();
            font_3.FontName = new DocumentFormat.OpenXml.Spreadsheet.FontName();
            font_3.FontName.Val = "Calibri";
            font_3.FontSize = new DocumentFormat.OpenXml.Spreadsheet.FontSize();
            font_3.FontSize.Val = 15;
            DocumentFormat.OpenXml.Spreadsheet.Font font_4 = new DocumentFormat.OpenXml.Spreadsheet.Font();
            font_4.FontName = new DocumentFormat.OpenXml.Spreadsheet.FontName();
            font_4.FontName.Val = "Calibri";
            font_4.Bold = new DocumentFormat.OpenXml.Spreadsheet.Bold() { Val = true };
            font_4.FontSize = new DocumentFormat.OpenXml.Spreadsheet.FontSize();
            font_4.FontSize.Val = 13;
            // White text on font 3 is meant to sit on the solid fill used for table titles.
            font_4.Color = new DocumentFormat.OpenXml.Spreadsheet.Color()
            {
                Rgb = DocumentFormat.OpenXml.HexBinaryValue.FromString("FFFFFFFF")
            };
            newWorkbookStylesPart.Stylesheet.Fonts.AppendChild(font_1);
            newWorkbookStylesPart.Stylesheet.Fonts.AppendChild(font_2);
            newWorkbookStylesPart.Stylesheet.Fonts.AppendChild(font_3);
            newWorkbookStylesPart.Stylesheet.Fonts.AppendChild(font_4);
            #endregion

            #region FILL SETTING
            // 表头背景色设置
            newWorkbookStylesPart.Stylesheet.Fills = new DocumentFormat.OpenXml.Spreadsheet.Fills();

            // This solid pattern becomes fill id 2, the background of the table title format.
            DocumentFormat.OpenXml.Spreadsheet.PatternFill patternFill = new DocumentFormat.OpenXml.Spreadsheet.PatternFill()
            {
                PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid
            };
            patternFill.ForegroundColor = new DocumentFormat.OpenXml.Spreadsheet.ForegroundColor()
            {
                Rgb = DocumentFormat.OpenXml.HexBinaryValue.FromString("FF3366FF")
            };

            // Fill ids 0 and 1 hold the none and gray125 patterns that spreadsheet applications
            // expect in those positions. That is why the custom fill is appended third.
            newWorkbookStylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill()
            {
                PatternFill = new DocumentFormat.OpenXml.Spreadsheet.PatternFill()
                {
                    PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.None
                }
            });
            newWorkbookStylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill()
            {
                PatternFill = new DocumentFormat.OpenXml.Spreadsheet.PatternFill()
                {
                    PatternType = DocumentFormat.OpenXml.Spreadsheet.PatternValues.Gray125
                }
            });
            newWorkbookStylesPart.Stylesheet.Fills.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Fill()
            {
                PatternFill = patternFill
            });
            // The count of 3 matches the three appended fills.
            newWorkbookStylesPart.Stylesheet.Fills.Count = 3;
            #endregion

            #region BORDER SETTING
            //边框线的类型
            newWorkbookStylesPart.Stylesheet.Borders = new DocumentFormat.OpenXml.Spreadsheet.Borders();
            // A single empty border at id 0 is what every cell format's BorderId refers to.
            newWorkbookStylesPart.Stylesheet.Borders.Count = 1;
            newWorkbookStylesPart.Stylesheet.Borders.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.Border());
            #endregion

            #region STYLE BY ORDER
            //正式定义Styles
            //1. Style 定义
            newWorkbookStylesPart.Stylesheet.CellStyleFormats = new DocumentFormat.OpenXml.Spreadsheet.CellStyleFormats();
            // One empty cell style format at id 0 is what the FormatId = 0 of each cell format
            // below points to.
            newWorkbookStylesPart.Stylesheet.CellStyleFormats.Count = 1;
            newWorkbookStylesPart.Stylesheet.CellStyleFormats.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat() { });

            //2. CellFormat对应的Cell 结构定义 
            newWorkbookStylesPart.Stylesheet.CellFormats = new DocumentFormat.OpenXml.Spreadsheet.CellFormats();

            // For blank cells // Index总为0
            newWorkbookStylesPart.Stylesheet.CellFormats.AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
            {
            });

            // For Main Header Index = 1
            DocumentFormat.OpenXml.Spreadsheet.CellFormat mainHeaderCell = newWorkbookStylesPart.Stylesheet.CellFormats.
                AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    FormatId = 0, // The ID of the style's cell format.
                    FontId = 1,   // The ID of the Font applied to the style.
                    BorderId = 0,
                    FillId = 0,
                    ApplyFill = true // 设置样式已经生效
                });
            // Alignment
            mainHeaderCell.AppendChild(new OpenXmlAlignment()
            {
                Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center,
                Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center
            });

            // For Sub Header Index = 2
            DocumentFormat.OpenXml.Spreadsheet.CellFormat subHeaderCell = newWorkbookStylesPart.Stylesheet.CellFormats.
                AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    FormatId = 0, // The ID of the style's cell format.
                    FontId = 2,   // The ID of the Font applied to the style.
                    BorderId = 0,
                    FillId = 0,
                    ApplyFill = true
                });
            // Alignment
            subHeaderCell.AppendChild(new OpenXmlAlignment()
            {
                Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Center,
                Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center
            });

            // For Table Title Index = 3
            DocumentFormat.OpenXml.Spreadsheet.CellFormat tableTitleCell = newWorkbookStylesPart.Stylesheet.CellFormats.
                AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    FormatId = 0, // The ID of the style's cell format.
                    FontId = 3,   // The ID of the Font applied to the style.
                    BorderId = 0,
                    FillId = 2,
                    ApplyFill = true
                });
            // Alignment
            tableTitleCell.AppendChild(new OpenXmlAlignment()
            {
                Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left,
                Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center
            });

            // For Table Content Index = 4
            DocumentFormat.OpenXml.Spreadsheet.CellFormat contentCell = newWorkbookStylesPart.Stylesheet.CellFormats.
                AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    FormatId = 0, // The ID of the style's cell format.
                    FontId = 0,   // The ID of the Font applied to the style.
                    BorderId = 0,
                    FillId = 0,
                    ApplyFill = true
                });
            // Alignment
            contentCell.AppendChild(new OpenXmlAlignment()
            {
                Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left,
                Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center,
                WrapText = true
            });

            // For PARAMETER Content Index = 5
            DocumentFormat.OpenXml.Spreadsheet.CellFormat parameterContentCell = newWorkbookStylesPart.Stylesheet.CellFormats.
                AppendChild(new DocumentFormat.OpenXml.Spreadsheet.CellFormat()
                {
                    FormatId = 0, // The ID of the style's cell format.
                    FontId = 0,   // The ID of the Font applied to the style.
                    BorderId = 0,
                    FillId = 0,
                    ApplyFill = true
                });
            // Alignment
            parameterContentCell.AppendChild(new OpenXmlAlignment()
            {
                Horizontal = DocumentFormat.OpenXml.Spreadsheet.HorizontalAlignmentValues.Left,
                Vertical = DocumentFormat.OpenXml.Spreadsheet.VerticalAlignmentValues.Center
            });
            // Formats 0 to 5 line up with the StyleIndex values in the Write methods. For example,
            // title cells use 3 (font 3 on fill 2), and remarks use 4, the only format with
            // wrapped text.
            newWorkbookStylesPart.Stylesheet.CellFormats.Count = 6; //Blank, MainHeader, SubHeader, TableTitle, Content, ParameterContent
            #endregion

            // Saves the stylesheet into its part right away, separately from the workbook save
            // done at close.
            newWorkbookStylesPart.Stylesheet.Save();
        }

        /// <summary>
        /// 写入报表主标题
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="title"></param>
        private void WriteSheetMainHeader(DocumentFormat.OpenXml.OpenXmlWriter writer, ref uint rowIndex, string title)
        {
            // A blank title writes nothing and leaves rowIndex unchanged, so the sub header and
            // title move up a row.
            if (String.IsNullOrWhiteSpace(title))//为空时，不写入标题
            {
                return;
            }

            // RowIndex is 1-based while the counter holds rows already written. For example, a
            // counter of 0 produces row 1.
            var rowElement = new DocumentFormat.OpenXml.Spreadsheet.Row()
            {
                RowIndex = (uint)(rowIndex + 1),
                CustomHeight = true,
                Height = 40,
            };

            writer.WriteStartElement(rowElement);

            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
            {
                CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(title),
                DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                StyleIndex = 1
            });

            writer.WriteEndElement();

            // Advancing the shared counter lets the caller's next row land directly below.
            rowIndex++;
        }

        /// <summary>
        /// 写入报表副标题（目前是指报表版本号）
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="rowIndex"></param>
        /// <param name="version"></param>
        private void WriteSheetSubHeader(DocumentFormat.OpenXml.OpenXmlWriter writer, ref uint rowIndex, string version)
        {
            // Like the main header, a blank value writes no row and leaves the counter as it is.
            if (String.IsNullOrWhiteSpace(version))//为空时，不写入标题
            {
                return;
            }
            var rowElement = new DocumentFormat.OpenXml.Spreadsheet.Row()
            {
                RowIndex = (uint)(rowIndex + 1),
                CustomHeight = true,
                Height = 25,
            };

            writer.WriteStartElement(rowElement);

            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
            {
                CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(version),
                DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                StyleIndex = 2
            });
            writer.WriteEndElement();

            rowIndex++;
        }

        /// <summary>
        /// 合并表格首行的MainHeader和SubHeader
        /// </summary>
        /// <param name="writer"></param>
        private void MergeBothMainSubHeader(DocumentFormat.OpenXml.OpenXmlWriter writer)
        {
            // Writes a MergeCells block with fixed ranges A1:D1 and A2:D2. Rows 1 and 2 are merged
            // even when a header string was blank and some other row occupies that position. It
            // must be written after SheetData has ended and before the Worksheet ends.
            writer.WriteStartElement(new DocumentFormat.OpenXml.Spreadsheet.MergeCells()
            {
                Count = 2 // 两行
            });
            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.MergeCell()
            {
                Reference = new DocumentFormat.OpenXml.StringValue("A1:D1"),
            });
            writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.MergeCell()
            {
                Reference = new DocumentFormat.OpenXml.StringValue("A2:D2"),
            });
            writer.WriteEndElement();
        }

        /// <summary>
        /// 写入表格列标题
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="rowIndex"></param>
        /// <param name="titles"></param>
        private void WriteTableTitle(DocumentFormat.OpenXml.OpenXmlWriter writer, ref uint rowIndex, List<string> titles)
        {
            // Writes one row with one cell per title, with no cell references, so titles fill
            // columns A, B, C in list order using style 3.
            var rowElement = new DocumentFormat.OpenXml.Spreadsheet.Row()
            {
                RowIndex = (uint)(rowIndex + 1),
                CustomHeight = true,
                Height = 20,
            };

            writer.WriteStartElement(rowElement);

            // An empty list still writes an empty row and advances the counter.
            foreach (var title in titles)
            {
                writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                {
                    CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(title),
                    DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                    StyleIndex = 3
                });
            }
            rowIndex++;

            writer.WriteEndElement();
        }

        /// <summary>
        /// 将一个sheet对应的 IDictionary<RowConfigBase, List<string>> 写入至excel
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="rowIndex"></param>
        /// <param name="paras"></param>
        private void WriteSheetConfigItems(DocumentFormat.OpenXml.OpenXmlWriter writer, ref uint rowIndex, SheetConfig paras)
        {
            // Writes one row per entry in paras.Rows, advancing rowIndex once per row. The RowType
            // of the whole sheet decides which cells each row gets.
            foreach (RowConfigBase rc in paras.Rows)
            {
                var rowElement = new DocumentFormat.OpenXml.Spreadsheet.Row()
                {
                    RowIndex = (uint)(rowIndex + 1),
                };
                writer.WriteStartElement(rowElement);

                bool tmp = true;

                // A Number above 0 is written as a numeric first cell, in style 4, only for
                // parameter and realtime sheets. Historical sheets never get this cell.
                if (rc.Number > 0)
                {
                    if (paras.RowType == RowConfigType.kParameter || paras.RowType == RowConfigType.kRealtimeData)
                    {
                        writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                        {
                            CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(rc.Number.ToString()),
                            DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Number,
                            StyleIndex = 4
                        });

                        tmp = false;
                    }
                }
                if (paras.RowType == RowConfigType.kParameter)
                {
                    // Cells carry no column reference, so parameter rows without a number need
                    // this empty first cell. It keeps Name, Value and Remark in the widened
                    // columns B, C and D.
                    if (tmp)
                    { // 必须要多写一个空值出来
                        writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                        {
                            CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(""),
                            DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        });
                    }

                    // Parameter sheets rely on every row being a RowConfig. A null Value is
                    // written as an empty string.
                    RowConfig tmpR = rc as RowConfig;

                    writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                    {
                        CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(tmpR.Name),
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        StyleIndex = 5
                    });

                    writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                    {
                        CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(tmpR.Value ?? ""),
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        StyleIndex = 5
                    });
                    // The remark uses style 4, which wraps text inside the 30-wide column D.
                    writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                    {
                        CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(tmpR.Remark),
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        StyleIndex = 4
                    });
                }
                else if (paras.RowType == RowConfigType.kHistoricalData)
                {
                    // Historical rows are DataRowConfig, and each string in DataItemLst fills the
                    // next column from A onward.
                    DataRowConfig dc = rc as DataRowConfig;
                    foreach (string item in dc.DataItemLst)
                    {
                        writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                        {
                            CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(item),
                            DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                            StyleIndex = 5
                        });
                    }
                }
                else if (paras.RowType == RowConfigType.kRealtimeData)
                {
                    // Realtime rows write Name and Value with no placeholder cell. When Number is
                    // 0 or less, Name therefore starts in column A instead of B.
                    RowConfig tmpR = rc as RowConfig;

                    writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                    {
                        CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(tmpR.Name),
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        StyleIndex = 5
                    });

                    writer.WriteElement(new DocumentFormat.OpenXml.Spreadsheet.Cell()
                    {
                        CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(tmpR.Value ?? ""),
                        DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String,
                        StyleIndex = 5
                    });
                }
                // The counter moves once per data row, however many cells the row received.
                rowIndex++;
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// 创建列属性
        /// </summary>
        /// <param name="startColumnIndex"></param>
        /// <param name="endColumnIndex"></param>
        /// <param name="columnWidth"></param>
        /// <returns></returns>
        private DocumentFormat.OpenXml.Spreadsheet.Column CreateColumnData(UInt32 StartColumnIndex, UInt32 EndColumnIndex, double ColumnWidth)
        {
            // Min and Max are 1-based column numbers and the range is inclusive. CustomWidth marks
            // the width as set explicitly.
            return new DocumentFormat.OpenXml.Spreadsheet.Column
            {
                Min = StartColumnIndex,
                Max = EndColumnIndex,
                Width = (double)ColumnWidth,
                CustomWidth = true
            };
        }
    }
}
