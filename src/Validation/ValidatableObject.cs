/*
 * Holds a value and its rules. Validate runs every rule against the current value, then stores the
 * failed messages and the result, and raises change notifications so bound labels and borders
 * update.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JalneTix.Validation
{
    public class ValidatableObject<T> : INotifyPropertyChanged
    {
        T _value;
        List<string> _errors = new List<string>();
        /// <summary>
        /// Starts as true, so the value shows as valid until Validate first runs.
        /// </summary>
        bool _isValid = true;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public T Value
        {
            get { return _value; }
            // Setting a value does not revalidate; Validate must be called again to refresh Errors
            // and IsValid.
            set { _value = value; OnPropertyChanged(nameof(Value)); }
        }

        public List<string> Errors
        {
            get { return _errors; }
            set { _errors = value; OnPropertyChanged(nameof(Errors)); }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set { _isValid = value; OnPropertyChanged(nameof(IsValid)); }
        }

        public bool Validate()
        {
            // A new list is assigned each time so the Errors notification fires. For example, two
            // rules where only one fails give one message and set IsValid to false.
            Errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage).ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
