/*
 * Declares attached properties that let XAML attach two images (IMG and IMGD), a width and a
 * height (IMGW, IMGH) and a default-size flag to any element, each binding two-way by default.
 * Each property is read and written through static Get/Set pairs, which WPF's attached-property
 * syntax finds by name.
 */
using System.Windows.Media;
namespace DalriLin.Common.Helpers
{
    using System.Windows;
    using System.Windows.Media;

   /// <summary>
   /// All members are static; the type serves as the owner passed to each RegisterAttached call.
   /// </summary>
   public class ButtonContentHelper : DependencyObject
    {
       #region IMG
        /// <summary>
        /// The registered name "IMG" must match the GetIMG/SetIMG pair for XAML to resolve the
        /// attached property; the default image is null.
        /// </summary>
        public static readonly DependencyProperty IMGProperty =
            DependencyProperty.RegisterAttached("IMG", typeof(ImageSource), typeof(ButtonContentHelper),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static ImageSource GetIMG(DependencyObject d)
        {
            return (ImageSource)d.GetValue(IMGProperty);
        }

        /// <summary>
        /// Although placed in the IMG region, this setter writes IMGDProperty, pairing with GetIMGD
        /// below.
        /// </summary>
        public static void SetIMGD(DependencyObject d, ImageSource value)
        {
            d.SetValue(IMGDProperty, value); 
        }
       #endregion
        #region IMGD
        public static readonly DependencyProperty IMGDProperty =
            DependencyProperty.RegisterAttached("IMGD", typeof(ImageSource), typeof(ButtonContentHelper),
                new FrameworkPropertyMetadata(null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static ImageSource GetIMGD(DependencyObject d)
        {
            return (ImageSource)d.GetValue(IMGDProperty);
        }


        /// <summary>
        /// This setter pairs with GetIMG and writes IMGProperty.
        /// </summary>
        public static void SetIMG(DependencyObject d, ImageSource value)
        {

            d.SetValue(IMGProperty, value);
        }
        #endregion
        #region IMGW
        /// <summary>
        /// The default is boxed as double because WPF rejects a default whose type differs from the
        /// property type; an int 1 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty IMGWProperty =
           DependencyProperty.RegisterAttached("IMGW", typeof(double), typeof(ButtonContentHelper),
               new FrameworkPropertyMetadata((double)1,
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetIMGW(DependencyObject d)
        {
            return (double)d.GetValue(IMGWProperty);
        }

        public static void SetIMGW(DependencyObject d, double value)
        {
            d.SetValue(IMGWProperty, value);
        }
        #endregion
        #region IMGH
        /// <summary>
        /// Height defaults to 1, like IMGW.
        /// </summary>
        public static readonly DependencyProperty IMGHProperty =
           DependencyProperty.RegisterAttached("IMGH", typeof(double), typeof(ButtonContentHelper),
               new FrameworkPropertyMetadata((double)1,
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetIMGH(DependencyObject d)
        {
            return (double)d.GetValue(IMGHProperty);
        }

        public static void SetIMGH(DependencyObject d, double value)
        {
            d.SetValue(IMGHProperty, value);
        }
        #endregion
        #region IMGDeafultSize
        /// <summary>
        /// Defaults to true until an element sets it to false.
        /// </summary>
        public static readonly DependencyProperty IMGDeafultSizeProperty =
           DependencyProperty.RegisterAttached("IMGDeafultSize", typeof(bool), typeof(ButtonContentHelper),
               new FrameworkPropertyMetadata((bool)true,
                   FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetIMGDeafultSize(DependencyObject d)
        {
            return (bool)d.GetValue(IMGDeafultSizeProperty);
        }

        public static void SetIMGDeafultSize(DependencyObject d, bool value)
        {
            d.SetValue(IMGDeafultSizeProperty, value);
        }
	#endregion
	}
}
