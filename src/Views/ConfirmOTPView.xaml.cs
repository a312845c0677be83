/*
 * Code-behind for a page where a one-time code is typed one character per entry box; each of the
 * first three text-changed handlers moves focus forward once its box holds text, and refocuses the
 * same box when it is emptied.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmOTPView : ContentPage
    {
        public ConfirmOTPView()
        {
            InitializeComponent();
        }

        private void EntryOtp1_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typing "7" makes the text non-empty, so focus jumps ahead; deleting it leaves an
            // empty string, so focus stays.
            if(!string.IsNullOrEmpty(entryOtp1.Text))
            {
                entryOtp2.Focus();
            }
            else
            {
                entryOtp1.Focus();
            }
        }

        private void EntryOtp2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(entryOtp2.Text))
            {
                entryOtp3.Focus();
            }
            else
            {
                entryOtp2.Focus();
            }
        }
        /// <summary>
        /// Filling the third box hands focus to entryOtp4.
        /// </summary>
        private void EntryOtp3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(entryOtp3.Text))
            {
                entryOtp4.Focus();
            }
            else
            {
                entryOtp3.Focus();
            }
        }
    }
}
