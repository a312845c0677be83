/*
 * Code-behind for a build-time-compiled XAML page whose constructor loads its markup-defined
 * layout.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Acr.UserDialogs;
using Autofac;

namespace JalneTix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ApprovedLeavesView : ContentPage
	{
		public ApprovedLeavesView ()
		{
			// Without this call the page shows none of its XAML controls.
			InitializeComponent ();
		}
	}
}
