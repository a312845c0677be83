/*
 * Five attached properties, each with a static Get and Set pair that reads or writes the value on
 * any bindable object. XAML sets them through the attached name, such as ShadowEffect.HasShadow,
 * on views that are not otherwise related to this class.
 */
using Xamarin.Forms;

namespace JalneTix.Controls
{
    /// <summary>
    /// Attached shadow settings that a platform renderer draws; the shared code only holds them.
    /// </summary>
    public static class ShadowEffect
    {
        public static readonly BindableProperty HasShadowProperty = BindableProperty.CreateAttached("HasShadow", typeof(bool), typeof(ShadowEffect), false);
        /// <summary>
        /// Color.Default is the value that means no colour was chosen.
        /// </summary>
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);
        /// <summary>
        /// Radius defaults to 1.0 and both offsets default to 0.0. A view that sets only HasShadow
        /// therefore gets radius 1 with no offset.
        /// </summary>
        public static readonly BindableProperty RadiusProperty = BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), 1.0);
        public static readonly BindableProperty DistanceXProperty = BindableProperty.CreateAttached("DistanceX", typeof(double), typeof(ShadowEffect), 0.0);
        public static readonly BindableProperty DistanceYProperty = BindableProperty.CreateAttached("DistanceY", typeof(double), typeof(ShadowEffect), 0.0);

        /// <summary>
        /// The Get and Set names must match the attached names passed to CreateAttached
        /// ("HasShadow" and so on) for XAML to find them. Each cast expects the stored value to
        /// have the type declared for its property.
        /// </summary>
        public static bool GetHasShadow(BindableObject view) => (bool)view.GetValue(HasShadowProperty);
        public static void SetHasShadow(BindableObject view, bool value) => view.SetValue(HasShadowProperty, value);
        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);
        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);
        public static double GetDistanceX(BindableObject view) => (double)view.GetValue(DistanceXProperty);
        public static void SetDistanceX(BindableObject view, double value) => view.SetValue(DistanceXProperty, value);
        public static double GetDistanceY(BindableObject view) => (double)view.GetValue(DistanceYProperty);
        public static void SetDistanceY(BindableObject view, double value) => view.SetValue(DistanceYProperty, value);
    }
}
