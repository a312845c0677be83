/*
 * Code-behind for a XAML-compiled page whose constructor only builds the page from its markup.
 */
using JalneTix.Controls;
using JalneTix.Converter;
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnscheduleCallView : ContentPage
    {
        public UnscheduleCallView()
        {
            // Without this call the page's markup-defined content is never created.
            InitializeComponent();
        }
    }
}
