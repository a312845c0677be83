/*
 * Unit checks of the validation rules, the first-error converter and the repository's address
 * rebasing, run without the phone host.
 */
using System.Collections.Generic;
using System.Windows.Input;
using JalneTix;
using JalneTix.Constants;
using JalneTix.Converter;
using JalneTix.Services;
using JalneTix.Validation;
using Xamarin.Forms;
using Xunit;

namespace JalneTix.Tests
{
    public class RulesTests
    {
        [Fact]
        public void ValidatableObjectCollectsTheMessagesOfFailedRules()
        {
            var mobile = new ValidatableObject<string>();
            mobile.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Mobile is required." });
            mobile.Validations.Add(new IsValidMobileDigitRule<string> { ValidationMessage = "Enter valid mobile number" });

            // With no value both rules fail and Errors lists their messages in the order the rules
            // were added; '98a1' passes the first rule and fails only the digit rule, and ten
            // digits pass both.
            Assert.False(mobile.Validate());
            Assert.Equal(new[] { "Mobile is required.", "Enter valid mobile number" }, mobile.Errors);

            mobile.Value = "98a1";
            Assert.False(mobile.Validate());
            Assert.Equal(new[] { "Enter valid mobile number" }, mobile.Errors);

            mobile.Value = "9811111111";
            Assert.True(mobile.Validate());
            Assert.True(mobile.IsValid);
            Assert.Empty(mobile.Errors);
        }

        [Fact]
        public void NotNullOrEmptyRuleRefusesBlankText()
        {
            var rule = new IsNotNullOrEmptyRule<string>();
            // Whitespace-only text counts as empty.
            Assert.False(rule.Check("   "));
            Assert.True(rule.Check("Pune"));
        }

        [Fact]
        public void FirstValidationErrorConverterShowsTheFirstMessage()
        {
            var converter = new FirstValidationErrorConverter();
            Assert.Equal("City is required.", converter.Convert(new List<string> { "City is required.", "other" }, typeof(string), null, null));
            // An empty message list converts to null.
            Assert.Null(converter.Convert(new List<string>(), typeof(string), null, null));
        }

        [Fact]
        public void GenericRepositoryKeepsPathAndQueryOnTheSetting()
        {
            // Rebase keeps the path and query and takes scheme, host and port from this setting,
            // whatever host the incoming URL names.
            AppSettings.ApiBaseUrl = "http://127.0.0.1:5999/";
            Assert.Equal("http://127.0.0.1:5999/api/UserMappings?id=101&level=0",
                GenericRepository.Rebase("https://welritec-api.example/api/UserMappings?id=101&level=0").ToString());
            Assert.Equal("http://127.0.0.1:5999/api/Client", GenericRepository.Rebase("https://api.example/api/Client").ToString());
        }
    }
}
