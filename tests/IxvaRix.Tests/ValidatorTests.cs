/*
 * Exercises the static VerifySources rules through VerifyRuleInfo.Check, which takes the value by
 * ref and can replace it with a converted one. It also exercises Validator, which runs its list of
 * rules over a value and collects the errors.
 */
using IxvaRix.Base;
using IxvaRix.Base.Entity;
using Xunit;

namespace IxvaRix.Tests
{
    /// <summary>
    /// The verify rules and their And/Or chaining.
    /// </summary>
    public class ValidatorTests
    {
        [Fact]
        public void PortRuleConvertsAndChecksTheRange()
        {
            // Surrounding spaces are accepted, and on success the string is replaced by the
            // integer 8080.
            object port = " 8080 ";
            Assert.True(VerifyRuleInfo.Check(VerifySources.ClientPort, ref port));
            Assert.Equal(8080, port);

            // 70000 is above 65535, the largest port, so the range check fails.
            object tooBig = "70000";
            Assert.False(VerifyRuleInfo.Check(VerifySources.ClientPort, ref tooBig));
            Assert.Equal(IxvaRix.Base.Properties.Resources.ValidatorClientPort, VerifySources.ClientPort.RuleMessage);

            object text = "80a";
            Assert.False(VerifyRuleInfo.Check(VerifySources.ClientPort, ref text));
        }

        [Fact]
        public void AddressRuleTakesAnIpOrAHostName()
        {
            object ip = "192.168.0.10";
            object host = "broker.example.com";
            // The underscore and the '!' make this neither an IP nor a valid host name.
            object bad = "bad_host!";
            object url = "http://platform.example";
            // PlatformUrl requires the scheme that ClientAddress does not.
            object noScheme = "platform.example";

            Assert.True(VerifyRuleInfo.Check(VerifySources.ClientAddress, ref ip));
            Assert.True(VerifyRuleInfo.Check(VerifySources.ClientAddress, ref host));
            Assert.False(VerifyRuleInfo.Check(VerifySources.ClientAddress, ref bad));
            Assert.True(VerifyRuleInfo.Check(VerifySources.PlatformUrl, ref url));
            Assert.False(VerifyRuleInfo.Check(VerifySources.PlatformUrl, ref noScheme));
        }

        [Fact]
        public void IpWithMaskNeedsAValidPrefix()
        {
            object withMask = "10.1.2.0/24";
            object noMask = "10.1.2.0";
            // 40 exceeds the 32 bits of an IPv4 address; a value with no prefix at all fails too.
            object badPrefix = "10.1.2.0/40";

            Assert.True(VerifyRuleInfo.Check(VerifySources.IpMask, ref withMask));
            Assert.False(VerifyRuleInfo.Check(VerifySources.IpMask, ref noMask));
            Assert.False(VerifyRuleInfo.Check(VerifySources.IpMask, ref badPrefix));
        }

        [Fact]
        public void FirstFailingAndRuleIsTheOnlyError()
        {
            var validator = new Validator();
            validator.Rules.Add(new LengthValidator(1, 3, "length"));
            validator.Rules.Add(new NotEmptyValidator("empty"));

            // Four characters break the 1-to-3 length rule, so the single error carries that
            // rule's message.
            var result = validator.Validate("abcd");

            Assert.False(result.IsValid);
            Assert.Single(result.Errors);
            Assert.Equal("length", result.Errors[0].ErrorMessage);
            Assert.True(validator.Validate(null).IsValid);
        }
    }
}
