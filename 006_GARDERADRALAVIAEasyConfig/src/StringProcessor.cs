/*
 * Static text helpers for the UI. They shorten a path to fit a width, measure text in the main
 * window's font, build a text data template from XAML, pick an unused file name, and add or strip
 * prefixes and look up resource strings. ShortenPathWidth takes its width measure as a delegate,
 * so StringWidth can be passed in as that measure.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;
using GARDERA.ZENRIREX.Framework.Presentation;

namespace GARDERA.DRALAVIA.EasyConfig
{
    public static class StringProcessor
    {
        public static string ShortenPathWidth(string path, float maxWidth, Func<string, float> measureStringWidth)
        {
            // A path without a separator is returned unchanged, however wide it is.
            int index = path.IndexOf(Path.DirectorySeparatorChar);
            if (index < 0)
            {
                return path;
            }

            // The prefix keeps the path up to and including the first separator, then "...", e.g.
            // "C:\" becomes "C:\...".
            var result = new StringBuilder(path, 0, index + 1, path.Length + 3);
            result.Append("...");
            int prefixLength = result.Length;
            // Extension length keeps the ".txt" part out of the middle trimming; a path with no
            // extension gives 0.
            int extesion = Path.GetExtension(path).Length;

            const int uninitialized = -1;
            int otherwise = uninitialized;
            string resultPath = path;

            // Each pass first drops one more leading folder, e.g. "C:\a\b\file.txt" gives
            // "C:\...\b\file.txt", then "C:\...\file.txt". The result may still be wider than
            // maxWidth when trimming runs out.
            while (measureStringWidth.Invoke(resultPath) > maxWidth)
            {
                if (index < 0)
                {
                    // The count is the file name's characters, including the inner "...", without
                    // the separator and extension. Stopping at 3 leaves just the ellipsis, e.g.
                    // "C:\......txt".
                    if (result.Length - prefixLength - 1 - extesion <= 3)
                    {
                        break;
                    }
                    // Characters are removed alternately right and left of the inner ellipsis.
                    // otherwise points at its middle dot and moves back one when a character on
                    // its left goes. Trace: "fi...e" then "f...e" then "f..." then "...".
                    if ((result.Length - prefixLength - 1 - extesion)%2 == 1)
                    {
                        result.Remove(otherwise + 2, 1);
                    }
                    else
                    {
                        result.Remove(otherwise - 2, 1);
                        otherwise--;
                    }
                }
                else
                {
                    index = path.IndexOf(Path.DirectorySeparatorChar, index + 1);
                    if (index >= 0)
                    {
                        result.Length = prefixLength;
                        result.Append(path, index, path.Length - index);
                    }
                    else
                    {
                        result.Length = prefixLength;
                        result.Append(path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar)));
                        // Marks the middle of the file name. For "C:\...\file.txt", 15-6-1-4 = 4
                        // and 4/2 = 2, so otherwise = 9, the 'l'. That character is replaced by
                        // "...", giving "C:\...\fi...e.txt".
                        otherwise = prefixLength + 1 + (result.Length - prefixLength - 1 - extesion)/2;
                        result.Remove(otherwise, 1);
                        result.Insert(otherwise, "...");
                        otherwise++;
                    }
                }
                resultPath = result.ToString();
            }

            return resultPath;
        }

        public static float StringWidth(string path)
        {
            float pathWidth;
            try
            {
                // With no maximum width set, the text is measured as laid out with its own line
                // breaks, in the main window's font family and size.
                var formattedText = new FormattedText(
                    path,
                    CultureInfo.InvariantCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(WorkbenchSingleton.MainWindow.FontFamily.ToString()),
                    WorkbenchSingleton.MainWindow.FontSize,
                    Brushes.Black);
                pathWidth = (float)formattedText.Width;
            }
            catch (Exception)
            {
                // Any failure is rethrown as a plain Exception carrying a message from the
                // resources.
                throw new Exception(Properties.Resources.Exception_CalcStrWidth);
            }
            return pathWidth;
        }

        
        public static double GetStringHeight(string str)
        {
            double strHeight;
            try
            {
                FormattedText formattedText =
                    new FormattedText(str,
                        CultureInfo.InvariantCulture,
                        FlowDirection.LeftToRight,
                        new Typeface(WorkbenchSingleton.MainWindow.FontFamily.ToString()),
                        WorkbenchSingleton.MainWindow.FontSize,
                        Brushes.Black);
                 // Height covers every line, so a string with line breaks reports the height of
                 // all its lines.
                 strHeight = formattedText.Height;
            }
            catch (Exception)
            {
                throw new Exception(Properties.Resources.Exception_CalcStrHeight);
            }
            return strHeight;
        }

        public static DataTemplate CreateTextBlockReader(string path)
        {
            XNamespace ns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            // The XAML is built in the WPF presentation namespace. "{Binding }" binds the
            // TextBlock to the whole data item, left-aligned, vertically centred, with a left
            // margin of 2.
            XElement template = new XElement(ns + "DataTemplate",
                    new XElement(ns + "Grid",
                        new XElement(ns + "TextBlock",
                            new XAttribute("Text", "{Binding }"),
                            new XAttribute("HorizontalAlignment",
                                           "Left"),
                            new XAttribute("VerticalAlignment",
                                           "Center"),
                            new XAttribute("Margin",
                                           "2,0,0,0")
                        )
                    )
                  );
            XmlReader reader = template.CreateReader();
            // The as-cast gives null instead of throwing if the parsed root is not a DataTemplate.
            DataTemplate dataTemplate = XamlReader.Load(reader) as DataTemplate; 
            return dataTemplate;
        }

        /// <summary>
        /// 获取文件的默认名称
        /// </summary>
        /// <param name="path">文件所在路径</param>
        /// <param name="defaultName">文件默认名称</param>
        /// <param name="extension">文件扩展名</param>
        /// <returns>文件的默认名称</returns>
        public static string DefaultFileName(string path, string defaultName, string extension)
        {
            bool exist = true;  //文件是否存在
            int number = 1;     //文件重名编号
            string result = "";

            // Tries "Report", then "Report (2)", "Report (3)" and so on until no file with that
            // name and extension exists in path. The result has no extension.
            while (exist)
            {
                string name = number == 1 ? defaultName : string.Format("{0} ({1})", defaultName, number);
                string fullname = Path.Combine(path, name + extension);
                if (File.Exists(fullname))
                    number++;
                else
                {
                    exist = false;
                    result = name;
                }
            }

            return result;
        }

        /// <summary>
        /// 添加前缀至字符串的起始位置
        /// </summary>
        /// <param name="content">字符串内容</param>
        /// <param name="prefix">前缀</param>
        /// <returns>处理后的字符串</returns>
        public static string AddPrefix(string content, string prefix)
        {
            string result = content;
            // The check ignores case, so "ABc" with prefix "ab" is unchanged, while "c" becomes
            // "abc".
            if (!content.ToLowerInvariant().StartsWith(prefix.ToLowerInvariant()))
            {
                result = prefix + content;
            }
            return result;
        }

        /// <summary>
        /// 去除字符串起始位置的指定前缀
        /// </summary>
        /// <param name="content">字符串内容</param>
        /// <param name="prefix">前缀</param>
        /// <returns>处理后的字符串</returns>
        public static string RemovePrefix(string content, string prefix)
        {
            string result = content;
            if (content.ToLowerInvariant().StartsWith(prefix.ToLowerInvariant()))
            {
                // Case is ignored, but prefix.Length characters are cut from content itself. So
                // "PreName" with prefix "pre" gives "Name".
                result = content.Remove(0, prefix.Length);
            }
            return result;
        }

        /// <summary>
        /// Looks the text up as a resource key of the program and returns the text itself when
        /// no resource holds that key.
        /// </summary>
        public static string Localize(this string text)
        {
            // A null Resources.Culture makes ResourceManager use the current UI culture.
            return Properties.Resources.ResourceManager.GetString(text, Properties.Resources.Culture) ?? text;
        }
    }
}
