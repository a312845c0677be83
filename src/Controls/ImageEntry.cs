/*
 * A text entry that carries an image name and which side that image goes on, both as bindable
 * properties that the code here only stores.
 */
using Xamarin.Forms;

namespace JalneTix.Controls
{
    public enum ImageAlignment
    {
        Left,
        Right
    }

    public class ImageEntry : Entry
    {
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(ImageEntry), string.Empty);
        /// <summary>
        /// nameof here names a member that shares its name with the enum type; both give
        /// "ImageAlignment", so a binding by that name finds this property. Left is the default.
        /// </summary>
        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create(nameof(ImageAlignment), typeof(ImageAlignment), typeof(ImageEntry), ImageAlignment.Left);

        public string Image
        {
            get { return (string)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        public ImageAlignment ImageAlignment
        {
            get { return (ImageAlignment)GetValue(ImageAlignmentProperty); }
            set { SetValue(ImageAlignmentProperty, value); }
        }
    }
}
