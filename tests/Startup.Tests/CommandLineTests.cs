using System;
using GARDERA.DRALAVIA.EasyConfig;
using Xunit;

namespace Startup.Tests
{
    /// <summary>
    /// The file given on the command line is read with the schema "o*" SingleInstanceApplicationWrapper
    /// uses at the first start and for each later start handed on to the running program (the wrapper
    /// itself holds WPF fields and cannot be loaded under Mono).
    /// </summary>
    public class CommandLineTests
    {
        [Fact]
        public void TheOptionGivesTheFileAndAPlainFirstArgumentEndsTheOptions()
        {
            CommandLineArgs withOption = new CommandLineArgs("o*", new[] { "-o", @"C:\data\plant.eproj", "other.ecfg" });
            CommandLineArgs plain = new CommandLineArgs("o*", new[] { "meter.ecfg", "-o", "other.ecfg" });

            Assert.True(withOption.Has('o'));
            Assert.Equal(@"C:\data\plant.eproj", withOption.GetString('o'));
            // The wrapper then takes the first argument as the file.
            Assert.False(plain.Has('o'));
            Assert.Equal(string.Empty, plain.GetString('o'));
        }

        [Fact]
        public void AnUnknownOptionOrAMissingValueFails()
        {
            Assert.Throws<ArgumentException>(() => new CommandLineArgs("o*", new[] { "-x", "meter.ecfg" }));
            Assert.Throws<IndexOutOfRangeException>(() => new CommandLineArgs("o*", new[] { "-o" }));
        }
    }
}
