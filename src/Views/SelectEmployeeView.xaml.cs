/*
 * Code-behind for a XAML page whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectEmployeeView : ContentPage
	{
		public SelectEmployeeView()
		{
			// Builds the page from its XAML before any named element is used.
			InitializeComponent();
		}
	}
}
