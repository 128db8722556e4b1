/*
 * Writes and reads comma-separated text in UTF-8, quoting cells so that commas, quotes and line
 * breaks survive a round trip. SaveCsv writes either a DataTable with a header line or header-less
 * rows of strings to a caller's stream. OpenCsv turns a file back into a DataTable whose first
 * line names the columns. It joins physical lines while a quote is open and hands each record to
 * SplitCsvLine, which undoes SaveCsv's quoting. Exceptions raised after the streams are open are
 * logged through LogHelper, not rethrown, and the streams are closed in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using IxvaRix.Base.Bll;

namespace IxvaRix.Base
{
    /// <summary>
    /// Csv文件操作帮助类（表格存储和Excel格式类似）
    /// </summary>
    public static class CsvFileHelper
    {
        /// <summary>
        /// 将DataTable转换为Csv文件
        /// </summary>
        /// <param name="dt">DataTable对象</param>
        /// <param name="fileName">要存储到的文件路径</param>
        public static void SaveCsv(DataTable dt, string fileName)
        {
            FileInfo fi = new FileInfo(fileName);
            // The missing folder is created first so the FileStream can open; FileMode.Create
            // overwrites an existing file.
            if (fi.Directory != null && !fi.Directory.Exists)
            {
                fi.Directory.Create();
            }
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Create,
                                           System.IO.FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
            try
            {
                string data = "";
                // Column names are joined by commas as they are, without quoting.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    data += dt.Columns[i].ColumnName;
                    if (i < dt.Columns.Count - 1)
                    {
                        data += ",";
                    }
                }
                sw.WriteLine(data);
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    data = "";
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        string str = dt.Rows[i][j].ToString();
                        // Quotes are doubled first, then the cell is wrapped if it holds a comma,
                        // quote, CR or LF; e.g. a"b becomes "a""b" and x,y becomes "x,y", while
                        // DBNull turns into an empty cell through ToString.
                        str = str.Replace("\"", "\"\"");
                        if (str.Contains(',') || str.Contains('"') || str.Contains('\r') ||
                            str.Contains('\n'))
                        {
                            str = string.Format("\"{0}\"", str);
                        }

                        data += str;
                        if (j < dt.Columns.Count - 1)
                        {
                            data += ",";
                        }
                    }
                    sw.WriteLine(data);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged; the file keeps the lines written before the exception.
                LogHelper.WriteToFile(MethodInfo.GetCurrentMethod(), LogType.ToFileError, ex);
            }
            finally
            {
                // Closing the writer first flushes its buffered text into the file.
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Writes no header, only the cells of each RowModel, with the same quoting as the
        /// DataTable overload; fileName only decides which folder is created, the text goes to fs,
        /// and this method closes fs, so the caller hands over the stream.
        /// </summary>
        public static void SaveCsv(List<RowModel> rows, string fileName, FileStream fs)
        {
            FileInfo fi = new FileInfo(fileName);
            if (fi.Directory != null && !fi.Directory.Exists)
            {
                fi.Directory.Create();
            }
            StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);
            try
            {
                string data;
                for (int i = 0; i < rows.Count; i++)
                {
                    data = "";
                    for (int j = 0; j < rows[i].rows.Count; j++)
                    {
                        // A null cell makes Replace throw; the exception is logged and that row
                        // and the rows after it are not written.
                        string str = rows[i].rows[j];
                        str = str.Replace("\"", "\"\"");
                        if (str.Contains(',') || str.Contains('"') || str.Contains('\r') ||
                            str.Contains('\n'))
                        {
                            str = string.Format("\"{0}\"", str);
                        }

                        data += str;
                        if (j < rows[i].rows.Count - 1)
                        {
                            data += ",";
                        }
                    }
                    sw.WriteLine(data);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteToFile(MethodInfo.GetCurrentMethod(), LogType.ToFileError, ex);
            }
            finally
            {
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// 读取Csv文件
        /// </summary>
        /// <param name="fileName">Csv文件路径</param>
        /// <returns>DateTable</returns>
        public static DataTable OpenCsv(string fileName)
        {
            Encoding encoding = Encoding.UTF8;
            DataTable dt = new DataTable();
            // The file must exist: opening happens before the try, so a missing file throws to the
            // caller.
            FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            StreamReader sr = new StreamReader(fs, encoding);
            try
            {
                string str;
                string[] str1 = null;
                string[] strHeader = null;

                int length = 0;
                bool first = true;
                while ((str = sr.ReadLine()) != null)
                {
                    if (first)
                    {
                        // The header is split on every comma without quote handling, matching
                        // SaveCsv's unquoted column names; its field count fixes how many cells
                        // each data row fills.
                        strHeader = str.Split(new[] { ',' });
                        first = false;
                        length = strHeader.Length;
                        for (int i = 0; i < length; i++)
                        {
                            DataColumn dc = new DataColumn(strHeader[i]);
                            dt.Columns.Add(dc);
                        }
                    }
                    else
                    {
                        // A quoted cell may hold a line break, so lines are joined while a quote is
                        // still open.
                        while (str.Count(c => c == '"') % 2 == 1 && sr.Peek() >= 0)
                        {
                            // An odd quote count means a quoted cell is still open, because
                            // escaped quotes come in pairs; e.g. 1,"a and the next line b" join
                            // into one record with two quotes, and joining stops. Joins use
                            // Environment.NewLine, so a lone LF inside a cell comes back as the
                            // platform newline.
                            str += Environment.NewLine + sr.ReadLine();
                        }
                        //一次读取一行，按逗号拆分
                        str1 = SplitCsvLine(str);
                        DataRow dr = dt.NewRow();
                        // Only as many cells as the header has are copied: extra fields are
                        // dropped, and a shorter record throws IndexOutOfRangeException, which is
                        // logged and ends reading with the rows loaded so far.
                        for (int j = 0; j < length; j++)
                        {
                            dr[j] = (str1[j]);//将str1[j]添加到data表
                        }
                        dt.Rows.Add(dr);
                    }
                }
                // The sort is set only on DefaultView, and only when a data row was read; the
                // table's own rows stay in file order, and the values compare as strings because
                // each column is created without a type.
                if (str1 != null && str1.Length > 0)
                {
                    dt.DefaultView.Sort = strHeader[0] + " asc";
                }
            }
            catch (Exception ex)
            {
                // On failure the table is returned as far as it was filled.
                LogHelper.WriteToFile(MethodInfo.GetCurrentMethod(), LogType.ToFileError, ex);
            }
            finally
            {
                dt.Dispose();
                sr.Close();
                fs.Close();
            }
            return dt;
        }

        /// <summary>
        /// Splits one record on the commas outside quotes, as SaveCsv writes it: a quoted cell loses
        /// its quotes and a doubled quote inside it becomes one.
        /// </summary>
        private static string[] SplitCsvLine(string line)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                // Inside quotes a doubled quote adds one quote and skips the second; e.g. "a""b",c
                // gives the fields a"b and c.
                if (quoted && c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    // Any other quote toggles the quoted state and is not kept in the field.
                    quoted = !quoted;
                }
                else if (c == ',' && !quoted)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            // The last field is added after the loop, so an empty line yields one empty field and
            // a trailing comma yields a trailing empty field.
            fields.Add(field.ToString());
            return fields.ToArray();
        }
    }

    /// <summary>
    /// One output line for the list overload of SaveCsv; its rows list holds the cells of that line
    /// in column order.
    /// </summary>
    public class RowModel
    {
        public List<string> rows { get; set; }
    }
}
