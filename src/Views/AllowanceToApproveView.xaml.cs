/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AllowanceToApproveView : ContentPage
	{
		public AllowanceToApproveView()
		{
			// Builds the XAML-declared controls, which stay unset until this runs.
			InitializeComponent();
		}
	}
}
