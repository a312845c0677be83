/*
 * A text entry with three bindable settings that the code here only stores: whether the error
 * border shows, the colour of that border, and whether the soft keyboard opens on focus.
 */
using Xamarin.Forms;

namespace JalneTix.Controls
{
    public class ExtendedEntry : Entry
    {
        public static readonly BindableProperty IsBorderErrorVisibleProperty = BindableProperty.Create(nameof(IsBorderErrorVisible), typeof(bool), typeof(ExtendedEntry), false);
        public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(nameof(BorderErrorColor), typeof(Color), typeof(ExtendedEntry), Color.Transparent);
        /// <summary>
        /// Defaults to true, unlike the error flag, so a page must set it to false to change it.
        /// </summary>
        public static readonly BindableProperty IsShowSoftInputOnFocusProperty = BindableProperty.Create(nameof(IsShowSoftInputOnFocus), typeof(bool), typeof(ExtendedEntry), true);

        public bool IsBorderErrorVisible
        {
            get { return (bool)GetValue(IsBorderErrorVisibleProperty); }
            set { SetValue(IsBorderErrorVisibleProperty, value); }
        }

        public Color BorderErrorColor
        {
            get { return (Color)GetValue(BorderErrorColorProperty); }
            set { SetValue(BorderErrorColorProperty, value); }
        }

        public bool IsShowSoftInputOnFocus
        {
            get { return (bool)GetValue(IsShowSoftInputOnFocusProperty); }
            set { SetValue(IsShowSoftInputOnFocusProperty, value); }
        }
    }
}
