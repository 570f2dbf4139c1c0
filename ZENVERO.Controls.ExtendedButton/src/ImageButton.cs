/*
 * Extends the WPF Button with dependency properties for an image (side, margin, size), a corner
 * radius, and brushes, images and text for the hover, pressed and disabled states. The class does
 * nothing visual with them itself; their effect comes from the default style found through the
 * style key set in the static constructor. The hover and disabled images fall back to FcImage when
 * null, and the two pressed brushes fall back to FcOverColor. Coercion callbacks supply each
 * fallback, and change callbacks on the source properties re-run coercion so the fallback follows
 * later changes. The instance constructor coerces the pressed brushes once, because WPF does not
 * coerce default values on its own.
 */
using System.Windows;
using System.Windows.Media;

namespace ZENVERO.Controls.ExtendedButton
{
    /// <summary>
    /// Bouton avec image
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(true)]
    public class ImageButton : System.Windows.Controls.Button
    {
        #region Déclaration des propriétés
        /// <summary>
        /// Position de l'image L=left/R=Right
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Coté de l'image L=left/R=Right")]
        public string FcImageSide
        {
            // Like every wrapper here, this only forwards to GetValue and SetValue. XAML, bindings
            // and styles set the dependency property directly, so any check added to a wrapper
            // would be skipped. Any string is accepted; nothing restricts the value to "L" or "R".
            get { return (string)GetValue(FcImageSideProperty); }
            set { SetValue(FcImageSideProperty, value); }
        }

        /// <summary>
        /// Image source
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("ImageSource de l'image")]
        public System.Windows.Media.ImageSource FcImage
        {
            // Setting this runs Thenchanged, which re-coerces FcOverImage and FcDisableImage so
            // that either one left null shows this image.
            get { return (System.Windows.Media.ImageSource)GetValue(FcImageProperty); }
            set { SetValue(FcImageProperty, value); }
        }

        /// <summary>
        /// Action quand on actualise l'image
        /// </summary>
        /// <param name="d">L'objet appelant</param>
        /// <param name="value">La valeur de l'image</param>
        private static void Thenchanged(DependencyObject d, DependencyPropertyChangedEventArgs value)
        {
            ((ImageButton)d).CoerceValue(FcDisableImageProperty);
            ((ImageButton)d).CoerceValue(FcOverImageProperty);
        }

        /// <summary>
        /// Marge entre l'image et le texte
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Marge Image/Texte")]
        public double FcImageMargin
        {
            // Defaults to 10 from the registration metadata. No validation applies, so negative or
            // NaN values are stored as given.
            get { return (double)GetValue(FcImageMarginProperty); }
            set { SetValue(FcImageMarginProperty, value); }
        }

        /// <summary>
        /// Hauteur de l'image
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Hauteur de l'image")]
        public double FcImageHeight
        {
            // Defaults to NaN, which is the value WPF uses for an unset Width or Height. Neither
            // this nor FcImageWidth is coerced or validated.
            get { return (double)GetValue(FcImageHeightProperty); }
            set { SetValue(FcImageHeightProperty, value); }
        }

        /// <summary>
        /// Largeur de l'image
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Largeur de l'image")]
        public double FcImageWidth
        {
            get { return (double)GetValue(FcImageWidthProperty); }
            set { SetValue(FcImageWidthProperty, value); }
        }

        /// <summary>
        /// Rayon des coins
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Rayon de coin")]
        public double FcCornerRadius
        {
            // Stored as a plain double with default 0, not as a CornerRadius struct.
            get { return (double)GetValue(FcCornerRadiusProperty); }
            set { SetValue(FcCornerRadiusProperty, value); }
        }

        /// <summary>
        /// Couleur du bouton en survol
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur de survol")]
        public System.Windows.Media.Brush FcOverColor
        {
            // Defaults to LightBlue. Each change runs ThenColorChanged, which re-coerces both
            // pressed brushes so any that are left null follow this brush.
            get { return (System.Windows.Media.Brush)GetValue(FcOverColorProperty); }
            set { SetValue(FcOverColorProperty, value); }
        }

        /// <summary>
        /// Action quand on actualise la couleur
        /// </summary>
        /// <param name="d">L'objet appelant</param>
        /// <param name="value">La valeur de la couleur</param>
        private static void ThenColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs value)
        {
            ((ImageButton)d).CoerceValue(FcPressedBackColorProperty);
            ((ImageButton)d).CoerceValue(FcPressedBorderColorProperty);
        }

        /// <summary>
        /// Image de survol
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Image de survol")]
        public System.Windows.Media.ImageSource FcOverImage
        {
            // Reading returns the coerced value. It is therefore FcImage when no hover image is
            // set, and null only when both are null.
            get { return (System.Windows.Media.ImageSource)GetValue(FcOverImageProperty); }
            set { SetValue(FcOverImageProperty, value); }
        }

        /// <summary>
        /// Image quand disabled
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Image quand disabled")]
        public System.Windows.Media.ImageSource FcDisableImage
        {
            // Setting this also runs Thenchanged, which re-evaluates coercion for this property
            // and for FcOverImage.
            get { return (System.Windows.Media.ImageSource)GetValue(FcDisableImageProperty); }
            set { SetValue(FcDisableImageProperty, value); }
        }

        /// <summary>
        /// On reprend la valeur de l'image normale si l'image est null
        /// </summary>
        /// <param name="d">L'objet appelant</param>
        /// <param name="value">La valeur de l'image</param>
        /// <returns>La valeur de l'image</returns>
        private static object CoerceValue(DependencyObject d, object value)
        {
            // Null means no specific image was given, so the current FcImage is returned instead;
            // a non-null value is kept unchanged. Example: with FcOverImage null and FcImage = A,
            // the effective FcOverImage is A. Setting FcImage to B then makes it B through
            // Thenchanged.
            if (value == null)
            {
                // The cast holds because this callback is registered only in ImageButton metadata.
                // The returned image becomes the effective value while the stored base value stays
                // null, so a later FcImage change can coerce again.
                value = ((ImageButton)d).FcImage;
            }
            return value;
        }

        /// <summary>
        /// Couleur du texte quand en survol
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur text de survol")]
        public System.Windows.Media.Brush FcOverTextColor
        {
            get { return (System.Windows.Media.Brush)GetValue(FcOverTextColorProperty); }
            set { SetValue(FcOverTextColorProperty, value); }
        }

        /// <summary>
        /// Texte quand disabled
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Texte quand disabled")]
        public string FcDisableContent
        {
            // Plain string with a null default; no fallback or coercion applies.
            get { return (string)GetValue(FcDisableContentProperty); }
            set { SetValue(FcDisableContentProperty, value); }
        }
        /// <summary>
        /// Couleur du texte quand disabled
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur text disabled")]
        public System.Windows.Media.Brush FcDisableTextColor
        {
            // Defaults to DarkGray and has no fallback to another brush.
            get { return (System.Windows.Media.Brush)GetValue(FcDisableTextColorProperty); }
            set { SetValue(FcDisableTextColorProperty, value); }
        }

        /// <summary>
        /// Couleur de fond quand disabled
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur text de survol")]
        public System.Windows.Media.Brush FcDisableBackgroundColor
        {
            // Defaults to LightGray, the same default as FcDisableBorderColor.
            get { return (System.Windows.Media.Brush)GetValue(FcDisableBackgroundColorProperty); }
            set { SetValue(FcDisableBackgroundColorProperty, value); }
        }

        /// <summary>
        /// Couleur de bordure quand disabled
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur text de survol")]
        public System.Windows.Media.Brush FcDisableBorderColor
        {
            get { return (System.Windows.Media.Brush)GetValue(FcDisableBorderColorProperty); }
            set { SetValue(FcDisableBorderColorProperty, value); }
        }

        /// <summary>
        /// Couleur de fond quand enfoncé
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur Pressed BackGround")]
        public System.Windows.Media.Brush FcPressedBackBorderColor
        {
            // The wrapper name matches the registered name "FcPressedBackBorderColor", which is
            // the name XAML uses, even though the field is called FcPressedBackColorProperty.
            get { return (System.Windows.Media.Brush)GetValue(FcPressedBackColorProperty); }
            set { SetValue(FcPressedBackColorProperty, value); }
        }

        /// <summary>
        /// Couleur de bordure quand enfoncé
        /// </summary>
        [System.ComponentModel.Category("Fc"), System.ComponentModel.Description("Couleur Pressed Border")]
        public System.Windows.Media.Brush FcPressedBorderColor
        {
            // Like the pressed background, this reads as FcOverColor while its own value is null.
            get { return (System.Windows.Media.Brush)GetValue(FcPressedBorderColorProperty); }
            set { SetValue(FcPressedBorderColorProperty, value); }
        }

        /// <summary>
        /// On reprend la valeur de la couleur de survol s'il elle est absente
        /// </summary>
        /// <param name="d">L'objet appelant</param>
        /// <param name="value">La valeur de la couleur</param>
        /// <returns>La valeur de la couleur</returns>
        private static object CoerceBackValue(DependencyObject d, object value)
        {
            // Null means no pressed colour was chosen, so the current FcOverColor is used.
            // Example: a new button has FcOverColor LightBlue, so both pressed brushes read
            // LightBlue. Setting FcOverColor to Red turns both Red, while a pressed brush set
            // locally to Green stays Green.
            if (value == null)
            {
                value = ((ImageButton)d).FcOverColor;
            }
            return value;
        }

        /// <summary>
        /// The default is "L", and the description lists only "L" and "R" as values.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FcImageSideProperty = DependencyProperty.Register("FcImageSide", typeof(string),
                  typeof(ImageButton), new FrameworkPropertyMetadata("L"));
        /// <summary>
        /// FcImage has no coercion of its own. Its change callback Thenchanged drives the fallback
        /// of the two dependent images.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FcImageProperty = DependencyProperty.Register("FcImage", typeof(ImageSource),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null, Thenchanged));
        public static readonly System.Windows.DependencyProperty FcImageMarginProperty = DependencyProperty.Register("FcImageMargin", typeof(double),
                  typeof(ImageButton), new PropertyMetadata((double)10));
        public static readonly System.Windows.DependencyProperty FcImageHeightProperty = DependencyProperty.Register("FcImageHeight", typeof(double),
                  typeof(ImageButton), new PropertyMetadata(double.NaN));
        public static readonly System.Windows.DependencyProperty FcImageWidthProperty = DependencyProperty.Register("FcImageWidth", typeof(double),
                  typeof(ImageButton), new PropertyMetadata(double.NaN));
        public static readonly System.Windows.DependencyProperty FcCornerRadiusProperty = DependencyProperty.Register("FcCornerRadius", typeof(double),
                  typeof(ImageButton), new PropertyMetadata((double)0));
        public static readonly System.Windows.DependencyProperty FcOverColorProperty = DependencyProperty.Register("FcOverColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new PropertyMetadata(System.Windows.Media.Brushes.LightBlue, ThenColorChanged));
        /// <summary>
        /// Coercion only, with no change callback, so changing the hover image affects no other
        /// property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FcOverImageProperty = DependencyProperty.Register("FcOverImage", typeof(ImageSource),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null, null, CoerceValue));
        /// <summary>
        /// Has both a change callback and coercion. Setting it re-runs coercion for itself and for
        /// FcOverImage through Thenchanged.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FcDisableImageProperty = DependencyProperty.Register("FcDisableImage", typeof(ImageSource),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null, Thenchanged, CoerceValue));
        public static readonly System.Windows.DependencyProperty FcOverTextColorProperty = DependencyProperty.Register("FcOverTextColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new PropertyMetadata(System.Windows.Media.Brushes.Black));
        public static readonly System.Windows.DependencyProperty FcDisableContentProperty = DependencyProperty.Register("FcDisableContent", typeof(string),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null));
        public static readonly System.Windows.DependencyProperty FcDisableTextColorProperty = DependencyProperty.Register("FcDisableTextColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new PropertyMetadata(System.Windows.Media.Brushes.DarkGray));
        public static readonly System.Windows.DependencyProperty FcDisableBackgroundColorProperty = DependencyProperty.Register("FcDisableBackgroundColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new PropertyMetadata(System.Windows.Media.Brushes.LightGray));
        public static readonly System.Windows.DependencyProperty FcDisableBorderColorProperty = DependencyProperty.Register("FcDisableBorderColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new PropertyMetadata(System.Windows.Media.Brushes.LightGray));
        /// <summary>
        /// Passes an explicit CoerceValueCallback, while the next registration passes the method
        /// group. Both bind the same CoerceBackValue.
        /// </summary>
        public static readonly System.Windows.DependencyProperty FcPressedBackColorProperty = DependencyProperty.Register("FcPressedBackBorderColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null, null, new CoerceValueCallback(CoerceBackValue)));
        public static readonly System.Windows.DependencyProperty FcPressedBorderColorProperty = DependencyProperty.Register("FcPressedBorderColor", typeof(System.Windows.Media.Brush),
                  typeof(ImageButton), new FrameworkPropertyMetadata(null, null, CoerceBackValue));


        #endregion
        /// <summary>
        /// Runs once for the type, before its first use.
        /// </summary>
        static ImageButton()
        {
            // Without this override the control would keep Button's default style key, and a style
            // keyed by the ImageButton type would not be used as its default.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// Applies the pressed colour fallback to the default values.
        /// </summary>
        public ImageButton()
        {
            // WPF does not call coerce callbacks for default values, so without these calls the
            // pressed brushes would read null until FcOverColor changed. This CoerceValue is the
            // inherited one-argument DependencyObject method, not the static callback of the same
            // name. The images need no such step: FcImage defaults to null, so their fallback
            // would be null anyway.
            this.CoerceValue(FcPressedBackColorProperty);
            this.CoerceValue(FcPressedBorderColorProperty);
        }
    }
}
