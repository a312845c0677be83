/*
 * A date picker that carries an Image name as a bindable string, empty by default; the code here
 * only stores that name and never reads it.
 */
using Xamarin.Forms;

namespace JalneTix.Controls
{
    public class CustomDatePicker : DatePicker
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(CustomDatePicker), string.Empty);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }
    }
}
