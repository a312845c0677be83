/*
 * Passes when the value is not null and its text is not blank. For example, "  " fails and 0
 * passes.
 */
namespace JalneTix.Validation
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            return value != null && !string.IsNullOrWhiteSpace(value.ToString());
        }
    }
}
