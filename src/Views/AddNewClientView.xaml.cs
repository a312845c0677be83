/*
 * Code-behind for a XAML page compiled at build time; its constructor only loads the markup.
 */
using JalneTix.Controls;
using JalneTix.Converter;
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewClientView : ContentPage
    {
        public AddNewClientView()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
