/*
 * Parses command-line flags against a comma-separated schema. In the schema, a bare letter is a
 * boolean flag, a letter followed by # takes an integer and a letter followed by * takes a string.
 * The constructor first builds one marshaler per schema letter and then walks the arguments, so
 * argument letters can be looked up in the marshaler dictionary. A dash token may bundle several
 * letters, and each letter's marshaler takes its value from the following tokens through a shared
 * index passed by ref. Callers then query Has and the typed getters by letter.
 */
using System;
using System.Collections.Generic;

namespace GARDERA.DRALAVIA.EasyConfig
{
    internal class CommandLineArgs
    {
        public CommandLineArgs(string schema, string[] args)
        {
            _argumentMarshalers = new Dictionary<char, IArgumentMarshaler>();
            _argumentsFound = new HashSet<char>();
            ParseSchema(schema);
            ParseArguments(args);
        }

        /// <summary>
        /// 解析Schema定义
        /// </summary>
        private void ParseSchema(string schema)
        {
            var schemaElements = schema.Split(',');
            foreach (var element in schemaElements)
            {
                var trimedElement = element.Trim();
                // Empty elements, such as the one between the commas in "l,,p#", are skipped after
                // trimming instead of raising an error.
                if (trimedElement.Length > 0)
                {
                    ParseSchemaElement(trimedElement);
                }
            }
        }
        /// <summary>
        /// 每个一个Schemaelement
        /// </summary>
        private void ParseSchemaElement(string element)
        {
            // The first character is the id and the rest chooses the type; "p#" gives id 'p' with
            // tail "#", an integer marshaler. A repeated letter silently replaces the earlier
            // marshaler.
            var elementId = element[0];
            var elementTail = element.Substring(1);

            if (!char.IsLetter(elementId))
            {
                throw new ArgumentException(string.Format("Invalid element Id {0}.", elementId));
            }

            if (elementTail.Length == 0)
            {
                _argumentMarshalers[elementId] = new BoolArgumentMarshaler();
            }
            else if (elementTail == "#")
            {
                _argumentMarshalers[elementId] = new IntArgumnetMarshaler();
            }
            else if (elementTail == "*")
            {
                _argumentMarshalers[elementId] = new StringArgumentMarshaler();
            }
            else
            {
                throw new ArgumentException(string.Format("The element {0} has invalid format {1}.", elementId, elementTail));
            }
        }

        /// <summary>
        /// 解析命令行参数
        /// </summary>
        private void ParseArguments(string[] args)
        {
            //遍历像这样“-first -second 30 test”的参数
            for (int currentIndex = 0; currentIndex < args.Length;)
            {
                //只遍历到第一个非-开头的字符串，其它将会被忽略
                string argument = args[currentIndex];
                // Parsing stops at the first token without a leading dash; in "-l -p 30 test", the
                // token "test" is left unparsed and raises no error.
                if (!argument.StartsWith("-"))
                {
                    break;
                }

                // The index moves past the flag token before its letters are handled, so
                // value-taking marshalers read the token right after the flag.
                ++currentIndex;
                ParseArgumentElement(argument, args, ref currentIndex);
            }
        }

        private void ParseArgumentElement(string element, string[] args, ref int currentIndex)
        {
            //遍历像“-first”的参数
            for (int i = 1; i < element.Length; i++)
            {
                // Bundled letters share one index: with schema "p#,d*" and args "-pd 30 dir", 'p'
                // reads "30" and advances, then 'd' reads "dir".
                char arg = element[i];

                //schema定义中没有定义的参数抛出异常
                if (!_argumentMarshalers.ContainsKey(arg))
                {
                    throw new ArgumentException(string.Format("{0} do not exist in the scheam.", arg));
                }

                //根据schema中定义的实例，来设置参数
                _argumentMarshalers[arg].SetArgument(args, ref currentIndex);
                //保存找到的参数，供外面使用
                _argumentsFound.Add(arg);
            }
        }

        public bool Has(char argId)
        {
            return _argumentsFound.Contains(argId);
        }

        public bool GetBoolean(char argId)
        {
            // The indexer throws KeyNotFoundException for a letter not in the schema. A letter
            // defined with another type, or one that was never passed, yields the default: false
            // here, 0 for integers and an empty string for strings.
            return BoolArgumentMarshaler.GetArgumentValue(_argumentMarshalers[argId]);
        }

        public int GetInteger(char argId)
        {
            return IntArgumnetMarshaler.GetArgumentValue(_argumentMarshalers[argId]);
        }

        public string GetString(char argId)
        {
            return StringArgumentMarshaler.GetArgumentValue(_argumentMarshalers[argId]);
        }

        /// <summary>
        /// Argument Schema集
        /// </summary>
        private readonly Dictionary<char, IArgumentMarshaler> _argumentMarshalers;

        /// <summary>
        /// 从参数列表中找到的参数
        /// </summary>
        private readonly HashSet<char> _argumentsFound;
    }

    internal class BoolArgumentMarshaler : IArgumentMarshaler
    {
        /// <summary>
        /// 有-就是true 因为schema定义的时候没有定义可接受值
        /// </summary>
        public void SetArgument(string[] args, ref int startIndex)
        {
            // Consumes no token, so the shared index is unchanged.
            _boolArgument = true;
        }

        public static bool GetArgumentValue(IArgumentMarshaler marshaler)
        {
            return (marshaler is BoolArgumentMarshaler) && ((BoolArgumentMarshaler)marshaler)._boolArgument;
        }

        private bool _boolArgument;
    }

    internal class IntArgumnetMarshaler : IArgumentMarshaler
    {
        /// <summary>
        /// Schema定义为接受int值
        /// </summary>
        public void SetArgument(string[] args, ref int startIndex)
        {
            // int.Parse throws FormatException on non-numeric text. Indexing throws when the flag
            // is the last token.
            _intArgument = int.Parse(args[startIndex]);
            startIndex++;
        }

        public static int GetArgumentValue(IArgumentMarshaler marshaler)
        {
            if ((marshaler is IntArgumnetMarshaler))
            {
                return ((IntArgumnetMarshaler)marshaler)._intArgument;
            }

            return 0;
        }

        private int _intArgument;
    }

    internal class StringArgumentMarshaler : IArgumentMarshaler
    {
        /// <summary>
        /// Schema定义为接受String值
        /// </summary>
        public void SetArgument(string[] args, ref int startIndex)
        {
            // The next token is taken as it is, even if it begins with a dash.
            _stringArgument = args[startIndex];
            startIndex++;
        }

        public static string GetArgumentValue(IArgumentMarshaler marshaler)
        {
            if (marshaler is StringArgumentMarshaler)
            {
                return ((StringArgumentMarshaler)marshaler)._stringArgument;
            }

            return string.Empty;
        }

        private string _stringArgument = string.Empty;
    }
}
