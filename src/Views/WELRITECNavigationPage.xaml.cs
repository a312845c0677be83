/*
 * Wraps a root page in a Xamarin.Forms navigation stack with compiled XAML; only the root-page
 * constructor sets a blue bar with white text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WELRITECNavigationPage : NavigationPage
    {
        public WELRITECNavigationPage()
        {
            InitializeComponent();
        }

        public WELRITECNavigationPage(Page root) : base(root)
        {
            InitializeComponent();

            // Set after InitializeComponent, so these colours override any bar colours the XAML
            // assigns.
            BarBackgroundColor = Color.FromHex("#2196F3");
            BarTextColor = Color.White;
        }
    }
}
