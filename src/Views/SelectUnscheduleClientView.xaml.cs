/*
 * Xamarin.Forms page whose XAML layout is compiled at build time; the constructor only loads that
 * markup.
 */
using JalneTix.Models;
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUnscheduleClientView : ContentPage
    {
        public SelectUnscheduleClientView()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
