/*
 * Code-behind for the punch-in/out page; its constructor builds the page from its
 * build-time-compiled XAML.
 */
using Realms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PunchInOutPageView : ContentPage
    {
        public PunchInOutPageView ()
		{
			InitializeComponent ();
		}
	}
	
}
