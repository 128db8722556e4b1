using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using GARDERA.DRALAVIA.Toolkits.Interface;
using GARDERA.DRALAVIA.Toolkits.Src.Service;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace Parts.Tests
{
    /// <summary>
    /// The Excel ID templates and address lists of a batch download: 016's
    /// BlankIdTemplateServiceImpl writes a template, the user fills it, AddrListServiceImpl reads it
    /// back, with the sheet names 006 passes ("模板" for the batch download, "Template" for 645 reads).
    /// </summary>
    public class IdListExcelTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "Parts.Tests.Excel." + Guid.NewGuid().ToString("N"));

        public IdListExcelTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        private static void EditXls(string path, Action<ISheet> edit)
        {
            HSSFWorkbook workbook;
            using (var stream = File.OpenRead(path))
            {
                workbook = new HSSFWorkbook(stream);
            }
            edit(workbook.GetSheetAt(0));
            using (var stream = new FileStream(path, FileMode.Create))
            {
                workbook.Write(stream);
            }
        }

        private static List<string> Cells(IRow row)
        {
            return row.Cells.Select(c => c.StringCellValue).ToList();
        }

        [Fact]
        public void Id_templates_filled_in_by_the_user_are_read_back_as_address_lists()
        {
            IBlankIdTemplateService templates = new BlankIdTemplateServiceImpl();
            IAddrListService lists = new AddrListServiceImpl();
            string msg;

            // Gateway template: number, serial number, comm id, device info; the user adds a device.
            string gatewayIds = Path.Combine(_directory, "gateways.xls");
            Assert.True(templates.Generate350IdTemplate(gatewayIds));
            EditXls(gatewayIds, sheet =>
            {
                Assert.Equal("Template", sheet.SheetName);
                Assert.Equal(4, sheet.GetRow(0).Cells.Count);
                var row = sheet.CreateRow(4);
                row.CreateCell(0).SetCellValue(4);
                row.CreateCell(1).SetCellValue(100000004d);
                row.CreateCell(2).SetCellValue(9);
                row.CreateCell(3).SetCellValue("Meter 4");
            });

            var gateways = lists.GetDevRomoteAddressList(gatewayIds, "模板", out msg);

            Assert.Equal("", msg);
            Assert.NotNull(gateways);
            Assert.Equal(4, gateways.Count);
            Assert.Equal("9", gateways["100000004"]);

            // DLT645 template: number, comm address, device info, read with the sheet name BatchRead645 passes.
            string meterIds = Path.Combine(_directory, "meters.xls");
            Assert.True(templates.Generate645IdTemplate(meterIds));
            EditXls(meterIds, sheet =>
            {
                var row = sheet.CreateRow(4);
                row.CreateCell(0).SetCellValue("4");
                row.CreateCell(1).SetCellValue("000000000044");
            });

            var meters = lists.GetAddressList(meterIds, "Template", out msg);

            Assert.Equal("", msg);
            Assert.Equal(new List<string> { "000000000001", "000000000002", "000000000003", "000000000044" }, meters);
        }

        /// <summary>Writes an .xlsx with one sheet of text cells, as a user's own list would be.</summary>
        private static void WriteXlsx(string path, string sheetName, params string[][] rows)
        {
            using (var document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                var sheetData = new SheetData();
                foreach (var values in rows)
                {
                    sheetData.AppendChild(new Row(values.Select(v => new Cell { DataType = CellValues.String, CellValue = new DocumentFormat.OpenXml.Spreadsheet.CellValue(v) })));
                }
                worksheetPart.Worksheet = new Worksheet(sheetData);
                workbookPart.Workbook.AppendChild(new Sheets(new Sheet
                {
                    Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = 1, Name = sheetName
                }));
            }
        }

        [Fact]
        public void Address_lists_skip_blank_ids_and_refuse_bad_ids_duplicate_columns_and_other_files()
        {
            IAddrListService lists = new AddrListServiceImpl();
            string msg;

            // .xlsx list: a blank id is skipped, ids keep their text.
            string good = Path.Combine(_directory, "good.xlsx");
            WriteXlsx(good, "模板", new[] { "No.", "Id" }, new[] { "1", "100000001" }, new[] { "2", "" }, new[] { "3", "0100000003" });
            Assert.Equal(new List<string> { "100000001", "0100000003" }, lists.GetAddressList(good, "模板", out msg));
            Assert.Equal("", msg);

            // An id that is no number stops the import and names its row and column.
            string bad = Path.Combine(_directory, "bad.xlsx");
            WriteXlsx(bad, "模板", new[] { "No.", "Id" }, new[] { "1", "100000001" }, new[] { "2", "SN-2" });
            Assert.Null(lists.GetAddressList(bad, "模板", out msg));
            Assert.Equal("表单模板的3行2列数据错误！", msg);

            // A parameter sheet whose head names one register twice is refused.
            string parameters = Path.Combine(_directory, "params.xls");
            var workbook = new HSSFWorkbook();
            var sheet = workbook.CreateSheet("Template");
            string[][] rows = { new[] { "No.", "SN", "SN" }, new[] { "No.", "Serial", "Serial" }, new[] { "1", "100000001", "100000002" } };
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    row.CreateCell(c).SetCellValue(rows[r][c]);
                }
            }
            using (var stream = new FileStream(parameters, FileMode.Create))
            {
                workbook.Write(stream);
            }
            Assert.Null(lists.GetBatchMultyDownloadParamList(parameters, "Template", out msg));
            Assert.StartsWith("包含相同项", msg);

            // A file that is no workbook at all.
            string text = Path.Combine(_directory, "ids.csv");
            File.WriteAllText(text, "1,100000001\n");
            Assert.Null(lists.GetAddressList(text, "模板", out msg));
            Assert.Equal("不是excel格式文件！", msg);
        }
    }
}
