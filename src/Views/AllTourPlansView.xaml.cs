/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllTourPlansView : ContentPage
    {
        public AllTourPlansView()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
