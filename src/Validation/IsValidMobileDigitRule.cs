using System.Linq;

namespace JalneTix.Validation
{
    /// <summary>
    /// Digits only; the length is not checked, so a long value can still overflow where it is converted to a number.
    /// </summary>
    public class IsValidMobileDigitRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            var text = value?.ToString();
            return !string.IsNullOrEmpty(text) && text.All(char.IsDigit);
        }
    }
}
