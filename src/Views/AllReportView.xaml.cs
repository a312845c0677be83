/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using JalneTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllReportView : ContentPage
    {
        public AllReportView()
        {
            // Builds the page from its compiled XAML before any named element is used.
            InitializeComponent();
        }
    }
}
