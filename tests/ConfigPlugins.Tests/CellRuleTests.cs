using System.Collections.Generic;
using GARDERA.DRALAVIA.ControlLibrary;
using Xunit;

namespace ConfigPlugins.Tests
{
    /// <summary>
    /// The checks of 003's ControlRegex that the grid's text and IP cells run on every edit, set up
    /// as ParamConfigGridViewModel sets them up from a StringConfig (CharacterTextBoxViewModel) and
    /// for an IP struct (IpTextBoxViewModel). The cells themselves save through a method that names
    /// WPF types, which Mono can't load; the numeric cells' ContinuousNumberVerify binds through
    /// WPF's PropertyPath and can't be built there either.
    /// </summary>
    public class CellRuleTests
    {
        [Fact]
        public void TextLongerThanItsBytesOrHoldingAnIllegalCharacterIsRefused()
        {
            var verify = new CustomStringVerify
            {
                CanNull = false,
                ValidChars = new List<char>(),
                UnExceptChars = new List<char> { '#', ';' },
                ByteCount = 4,
                EncodingStr = "GB2312"
            };

            Assert.True(verify.CheckValidation("中文"));
            Assert.False(verify.CheckValidation("中文a"));
            Assert.False(verify.CheckValidation("a#"));
            Assert.False(verify.CheckValidation(null));
        }

        [Fact]
        public void OnlyDigitsOfTheHexCellAreAccepted()
        {
            // CharacterTextBoxViewModel's hex constructor: hex digits of either case only.
            var verify = new CustomStringVerify
            {
                CanNull = false,
                ValidChars = new List<char> { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'a', 'b', 'c', 'd', 'e', 'f' },
                UnExceptChars = new List<char>(),
                ByteCount = 0
            };

            Assert.True(verify.CheckValidation("1aF0"));
            Assert.False(verify.CheckValidation("1G"));
        }

        [Fact]
        public void AddressWithAPartAbove255IsRefused()
        {
            var verify = new IpVerify();

            Assert.True(verify.CheckValidation("192.168.1.254"));
            Assert.False(verify.CheckValidation("192.168.1.256"));
            Assert.False(verify.CheckValidation("192.168.1"));
        }
    }
}
