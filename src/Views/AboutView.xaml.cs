/*
 * Code-behind for the About page, whose XAML layout InitializeComponent compiles in and loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : ContentPage
    {
        public AboutView()
        {
            InitializeComponent();
        }
    }
}
