
/*
 * Code-behind for a XAML page compiled at build time, whose constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectJointCallView : ContentPage
    {
        public SelectJointCallView()
        {
            this.InitializeComponent();
        }
    }
}
