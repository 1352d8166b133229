using System.Windows;
using System.Windows.Controls;

namespace BusyIndicator
{
    public enum IndicatorType
    {
        Bar,
        Blocks,
        Cogs,
        ColorDots,
        Cupertino,
        Dashes,
        DotCircle,
        Ellipse,
        Piston,
        Ring,
        Swirl
    }

    /// <summary>
    /// Represents a busy indicator control with a selectable animation type.
    /// </summary>
     public class Indicator : Control
    {
        /// <summary>
        /// Identifies the IndicatorType dependency property.
        /// </summary>
        public static readonly DependencyProperty IndicatorTypeProperty =
            DependencyProperty.Register("IndicatorType", typeof(IndicatorType), typeof(Indicator), new PropertyMetadata(IndicatorType.Ellipse));

        /// <summary>
        /// Gets or sets type of the indicator. This is a dependency property.
        /// </summary>
        public IndicatorType IndicatorType
        {
            get { return (IndicatorType)GetValue(IndicatorTypeProperty); }
            set { SetValue(IndicatorTypeProperty, value); }
        }

        /// <summary>
        /// Initializes static members of the <see cref="Indicator" /> class.
        /// </summary>
        static Indicator()
        {
            // Points the default style key at this type so the theme style keyed by Indicator
            // supplies the template. Without it the control has no template to show.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Indicator), new FrameworkPropertyMetadata(typeof(Indicator)));
        }

        /// <summary>
        /// Called when the template is applied; switches the main grid to the active state.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template must contain an element named MainGrid that defines an Active state.
            // The bool result of the state change is ignored, so a missing state fails silently.
            VisualStateManager.GoToElementState(GetTemplateChild("MainGrid") as FrameworkElement, "Active", true);
        }
    }
}
