/*
 * Code-behind for the report page; its constructor only builds the compiled XAML layout through
 * InitializeComponent.
 */
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportView : ContentPage
    {

        public ReportView()
        {
            InitializeComponent();
            
        }
    }
}
