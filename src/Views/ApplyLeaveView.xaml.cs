/*
 * Code-behind for a Xamarin.Forms page with build-time-compiled XAML; the constructor only loads
 * that layout.
 */
using JalneTix.Controls;
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApplyLeaveView : ContentPage
    {
        public ApplyLeaveView()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
