/*
 * Supplies a Freezable proxy that carries one bound object, plus several static holder classes of
 * attached dependency properties that XAML can set on any DependencyObject. Each attached property
 * pairs a public static DependencyProperty field with static GetX and SetX methods, which XAML
 * looks up by name when it meets the Owner.X syntax. Every attached property here is registered
 * with BindsTwoWayByDefault, so a binding on it that names no Mode writes changes back to its
 * source. Several classes register the same property names; these stay separate properties because
 * each registration has its own owner type.
 */
using System.Windows;
using System.Windows.Input;

namespace Termostat.Common.Helpers
{
    /// <summary>
    /// Holds one object in its Data dependency property. Because it is a Freezable, an instance
    /// placed in a resource dictionary can take part in bindings and inherit the DataContext of the
    /// element that owns the resources, so other bindings can reach that data through the resource.
    /// </summary>
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable requires this override to create a blank instance of the same type when the
        /// proxy is cloned, so it must return a BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        /// <summary>
        /// Registered as an ordinary, not attached, property of any object type with a null
        /// default, so Data reads null until a value or binding supplies one.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new PropertyMetadata(null));

        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue. XAML and bindings set the dependency
        /// property directly, so logic added to this getter or setter would be skipped on those
        /// paths.
        /// </summary>
        public object Data
        {
            get
            {
                return GetValue(DataProperty);
            }
            set
            {
                SetValue(DataProperty, value);
            }
        }
    }


    /// <summary>
    /// Owner of the single attached string Content2, which defaults to the empty string rather than
    /// null.
    /// </summary>
    internal class CheckBoxContentHelper
    {
        /// <summary>
        /// The registered name "Content2" has to match GetContent2 and SetContent2 for XAML to
        /// resolve the attached property, so renaming one of the three without the others breaks
        /// that lookup.
        /// </summary>
        public static readonly DependencyProperty Content2Property =
            DependencyProperty.RegisterAttached("Content2", typeof(string),
                typeof(CheckBoxContentHelper), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The cast to string cannot fail on a stored value, because SetValue accepts only values
        /// of the registered type, or null, and throws on anything else.
        /// </summary>
        public static string GetContent2(DependencyObject d) { return (string)d.GetValue(Content2Property); }
        public static void SetContent2(DependencyObject d, string value) { d.SetValue(Content2Property, value); }
    }



    /// <summary>
    /// Holds three attached properties, Content3, PreContent and PreContentW, all empty or zero by
    /// default. Its PreContentW is a float, unlike the double PreContentW of the other holder
    /// classes.
    /// </summary>
    internal class CheckBoxContentHelper2
    {
        public static readonly DependencyProperty Content3Property =
            DependencyProperty.RegisterAttached("Content3", typeof(string),
                typeof(CheckBoxContentHelper2), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetContent3(DependencyObject d) { return (string)d.GetValue(Content3Property); }
        public static void SetContent3(DependencyObject d, string value) { d.SetValue(Content3Property, value); }



        /// <summary>
        /// This PreContent is a different property from the PreContent registered on
        /// CheckBoxContentHelper2_1, CheckBoxContentHelper2_2 and TextBoxContentHelper, so a value
        /// set through one owner is not seen through another.
        /// </summary>
        public static readonly DependencyProperty PreContentProperty =
            DependencyProperty.RegisterAttached("PreContent", typeof(string),
                typeof(CheckBoxContentHelper2), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetPreContent(DependencyObject d) { return (string)d.GetValue(PreContentProperty); }
        public static void SetPreContent(DependencyObject d, string value) { d.SetValue(PreContentProperty, value); }

        /// <summary>
        /// The default 0.0f has to be a float to match typeof(float). A double or int literal here
        /// would make the registration throw when the class is first used, because a default value
        /// must be of the property type.
        /// </summary>
        public static readonly DependencyProperty PreContentWProperty =
           DependencyProperty.RegisterAttached("PreContentW", typeof(float),
               typeof(CheckBoxContentHelper2), new FrameworkPropertyMetadata(0.0f, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static float GetPreContentW(DependencyObject d) { return (float)d.GetValue(PreContentWProperty); }
        public static void SetPreContentW(DependencyObject d, float value) { d.SetValue(PreContentWProperty, value); }
    }


    /// <summary>
    /// Groups seven attached properties: the strings Content_2, PreContent and msgonCH, the double
    /// PreContentW, and the bools ShowPreContentBorder, HasChanged and NeedShowLamp. All members
    /// are static and store values on the element passed to each accessor, so no instance of this
    /// class holds any of them.
    /// </summary>
    public class CheckBoxContentHelper2_1 : System.Windows.DependencyObject
    {
        /// <summary>
        /// Unlike the other string properties in the file, Content_2 defaults to the literal text
        /// "Content_2", so an element with no value set reads that text instead of an empty string.
        /// </summary>
        public static readonly DependencyProperty Content_2Property =
         DependencyProperty.RegisterAttached("Content_2", typeof(string),
             typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata("Content_2", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetContent_2(DependencyObject d) { return (string)d.GetValue(Content_2Property); }
        public static void SetContent_2(DependencyObject d, string value) { d.SetValue(Content_2Property, value); }


        public static readonly DependencyProperty PreContentProperty =
            DependencyProperty.RegisterAttached("PreContent", typeof(string),
                typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetPreContent(DependencyObject d) { return (string)d.GetValue(PreContentProperty); }
        public static void SetPreContent(DependencyObject d, string value) { d.SetValue(PreContentProperty, value); }

        /// <summary>
        /// PreContentW defaults to 90.0. The d suffix keeps the default a double, matching
        /// typeof(double) as registration requires.
        /// </summary>
        public static readonly DependencyProperty PreContentWProperty =
           DependencyProperty.RegisterAttached("PreContentW", typeof(double),
               typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(90.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetPreContentW(DependencyObject d) { return (double)d.GetValue(PreContentWProperty); }
        public static void SetPreContentW(DependencyObject d, double value) { d.SetValue(PreContentWProperty, value); }

        /// <summary>
        /// ShowPreContentBorder starts false, while HasChanged and NeedShowLamp below start true,
        /// so an element that never sets them reads false, true and true.
        /// </summary>
        public static readonly DependencyProperty ShowPreContentBorderProperty =
                      DependencyProperty.RegisterAttached("ShowPreContentBorder", typeof(bool),
                          typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static void SetShowPreContentBorder(DependencyObject d, bool value) { d.SetValue(ShowPreContentBorderProperty, value); }
        public static bool GetShowPreContentBorder(DependencyObject d) { return (bool)d.GetValue(ShowPreContentBorderProperty); }



        public static readonly DependencyProperty HasChangedProperty =
                      DependencyProperty.RegisterAttached("HasChanged", typeof(bool),
                          typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetHasChanged(DependencyObject d) { return (bool)d.GetValue(HasChangedProperty); }
        public static void SetHasChanged(DependencyObject d, bool value) { d.SetValue(HasChangedProperty, value); }




        public static readonly DependencyProperty NeedShowLampProperty =
                      DependencyProperty.RegisterAttached("NeedShowLamp", typeof(bool),
                          typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetNeedShowLamp(DependencyObject d) { return (bool)d.GetValue(NeedShowLampProperty); }
        public static void SetNeedShowLamp(DependencyObject d, bool value) { d.SetValue(NeedShowLampProperty, value); }




        /// <summary>
        /// XAML is case-sensitive, so the registered name "msgonCH" and the accessor names
        /// GetmsgonCH and SetmsgonCH must keep exactly this casing.
        /// </summary>
        public static readonly DependencyProperty msgonCHProperty =
                      DependencyProperty.RegisterAttached("msgonCH", typeof(string),
                          typeof(CheckBoxContentHelper2_1), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetmsgonCH(DependencyObject d) { return (string)d.GetValue(msgonCHProperty); }
        public static void SetmsgonCH(DependencyObject d, string value) { d.SetValue(msgonCHProperty, value); }
    }
    /// <summary>
    /// Repeats every attached property of CheckBoxContentHelper2_1 under its own owner type and
    /// adds ContentW. Because the owners differ, values set through 2_1 and 2_2 on the same element
    /// are stored separately.
    /// </summary>
    public class CheckBoxContentHelper2_2 : System.Windows.DependencyObject
    {
        public static readonly DependencyProperty Content_2Property =
         DependencyProperty.RegisterAttached("Content_2", typeof(string),
             typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata("Content_2", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetContent_2(DependencyObject d) { return (string)d.GetValue(Content_2Property); }
        public static void SetContent_2(DependencyObject d, string value) { d.SetValue(Content_2Property, value); }


        public static readonly DependencyProperty PreContentProperty =
            DependencyProperty.RegisterAttached("PreContent", typeof(string),
                typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetPreContent(DependencyObject d) { return (string)d.GetValue(PreContentProperty); }
        public static void SetPreContent(DependencyObject d, string value) { d.SetValue(PreContentProperty, value); }

        public static readonly DependencyProperty PreContentWProperty =
           DependencyProperty.RegisterAttached("PreContentW", typeof(double),
               typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(90.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetPreContentW(DependencyObject d) { return (double)d.GetValue(PreContentWProperty); }
        public static void SetPreContentW(DependencyObject d, double value) { d.SetValue(PreContentWProperty, value); }

        /// <summary>
        /// ContentW has the same double type and 90.0 default as PreContentW in this class.
        /// </summary>
        public static readonly DependencyProperty ContentWProperty =
                     DependencyProperty.RegisterAttached("ContentW", typeof(double),
                         typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(90.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetContentW(DependencyObject d) { return (double)d.GetValue(ContentWProperty); }
        public static void SetContentW(DependencyObject d, double value) { d.SetValue(ContentWProperty, value); }



        public static readonly DependencyProperty ShowPreContentBorderProperty =
                      DependencyProperty.RegisterAttached("ShowPreContentBorder", typeof(bool),
                          typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static void SetShowPreContentBorder(DependencyObject d, bool value) { d.SetValue(ShowPreContentBorderProperty, value); }
        public static bool GetShowPreContentBorder(DependencyObject d) { return (bool)d.GetValue(ShowPreContentBorderProperty); }



        /// <summary>
        /// Changing a default here affects only CheckBoxContentHelper2_2.HasChanged; the same-named
        /// property on the other owners keeps its own default of true.
        /// </summary>
        public static readonly DependencyProperty HasChangedProperty =
                      DependencyProperty.RegisterAttached("HasChanged", typeof(bool),
                          typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetHasChanged(DependencyObject d) { return (bool)d.GetValue(HasChangedProperty); }
        public static void SetHasChanged(DependencyObject d, bool value) { d.SetValue(HasChangedProperty, value); }




        public static readonly DependencyProperty NeedShowLampProperty =
                      DependencyProperty.RegisterAttached("NeedShowLamp", typeof(bool),
                          typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetNeedShowLamp(DependencyObject d) { return (bool)d.GetValue(NeedShowLampProperty); }
        public static void SetNeedShowLamp(DependencyObject d, bool value) { d.SetValue(NeedShowLampProperty, value); }




        public static readonly DependencyProperty msgonCHProperty =
                      DependencyProperty.RegisterAttached("msgonCH", typeof(string),
                          typeof(CheckBoxContentHelper2_2), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetmsgonCH(DependencyObject d) { return (string)d.GetValue(msgonCHProperty); }
        public static void SetmsgonCH(DependencyObject d, string value) { d.SetValue(msgonCHProperty, value); }
    }


    /// <summary>
    /// Along with its own PreContent, PreContentW, ShowPreContentBorder, HasChanged, NeedShowLamp
    /// and msgonCH, this owner holds two ICommand slots, CMD_Redo and CMD_Undo, and two int slots,
    /// PrevValue and nextValue.
    /// </summary>
    public class TextBoxContentHelper : System.Windows.DependencyObject
    {
        /// <summary>
        /// CMD_Redo defaults to null, so code that reads it through GetCMD_Redo has to handle a
        /// missing command before calling Execute or CanExecute.
        /// </summary>
        public static readonly DependencyProperty CMD_RedoProperty = 
            DependencyProperty.RegisterAttached
            (
            "CMD_Redo", typeof(ICommand),
            typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );
        public static void SetCMD_Redo(DependencyObject d, ICommand value) { d.SetValue(CMD_RedoProperty, value); }
        /// <summary>
        /// The reference cast to ICommand passes null through unchanged, so an element with no
        /// value set yields null rather than an exception.
        /// </summary>
        public static ICommand GetCMD_Redo(DependencyObject d) { return (ICommand)d.GetValue(CMD_RedoProperty); }


        public static readonly DependencyProperty CMD_UndoProperty =
            DependencyProperty.RegisterAttached
            (
            "CMD_Undo", typeof(ICommand),
            typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );
        public static void SetCMD_Undo(DependencyObject d, ICommand value) { d.SetValue(CMD_UndoProperty, value); }
        public static ICommand GetCMD_Undo(DependencyObject d) { return (ICommand)d.GetValue(CMD_UndoProperty); }


        /// <summary>
        /// The literal 0 is an int, which matches typeof(int) as registration requires, and
        /// GetPrevValue unboxes the stored value as int.
        /// </summary>
        public static readonly DependencyProperty PrevValueProperty =
            DependencyProperty.RegisterAttached
            (
            "PrevValue", typeof(int),
            typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );
        public static void SetPrevValue(DependencyObject d, int value) { d.SetValue(PrevValueProperty, value); }
        public static int GetPrevValue(DependencyObject d) { return (int)d.GetValue(PrevValueProperty); }


        /// <summary>
        /// The name is registered as "nextValue" with a lower-case n, so XAML has to write
        /// TextBoxContentHelper.nextValue exactly, and the accessors carry the same casing.
        /// </summary>
        public static readonly DependencyProperty nextValueProperty =
            DependencyProperty.RegisterAttached
            (
            "nextValue", typeof(int),
            typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault)
            );
        public static void SetnextValue(DependencyObject d, int value) { d.SetValue(nextValueProperty, value); }
        public static int GetnextValue(DependencyObject d) { return (int)d.GetValue(nextValueProperty); }




        public static readonly DependencyProperty PreContentProperty =
            DependencyProperty.RegisterAttached("PreContent", typeof(string),
                typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetPreContent(DependencyObject d) { return (string)d.GetValue(PreContentProperty); }
        public static void SetPreContent(DependencyObject d, string value) { d.SetValue(PreContentProperty, value); }

        /// <summary>
        /// This has the same 90.0 default as the checkbox holders but a different owner, so a value
        /// set for TextBoxContentHelper.PreContentW is not seen by
        /// CheckBoxContentHelper2_1.PreContentW.
        /// </summary>
        public static readonly DependencyProperty PreContentWProperty =
           DependencyProperty.RegisterAttached("PreContentW", typeof(double),
               typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(90.0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static double GetPreContentW(DependencyObject d) { return (double)d.GetValue(PreContentWProperty); }
        public static void SetPreContentW(DependencyObject d, double value) { d.SetValue(PreContentWProperty, value); }



        public static readonly DependencyProperty ShowPreContentBorderProperty =
                      DependencyProperty.RegisterAttached("ShowPreContentBorder", typeof(bool),
                          typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static void SetShowPreContentBorder(DependencyObject d, bool value) { d.SetValue(ShowPreContentBorderProperty, value); }
        public static bool GetShowPreContentBorder(DependencyObject d) { return (bool)d.GetValue(ShowPreContentBorderProperty); }



        public static readonly DependencyProperty HasChangedProperty =
                      DependencyProperty.RegisterAttached("HasChanged", typeof(bool),
                          typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetHasChanged(DependencyObject d) { return (bool)d.GetValue(HasChangedProperty); }
        public static void SetHasChanged(DependencyObject d, bool value) { d.SetValue(HasChangedProperty, value); }




        public static readonly DependencyProperty NeedShowLampProperty =
                      DependencyProperty.RegisterAttached("NeedShowLamp", typeof(bool),
                          typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static bool GetNeedShowLamp(DependencyObject d) { return (bool)d.GetValue(NeedShowLampProperty); }
        public static void SetNeedShowLamp(DependencyObject d, bool value) { d.SetValue(NeedShowLampProperty, value); }




        /// <summary>
        /// Like every accessor in the file, SetmsgonCH stores the value on the element d and not on
        /// the holder class, so each element keeps its own msgonCH.
        /// </summary>
        public static readonly DependencyProperty msgonCHProperty =
                      DependencyProperty.RegisterAttached("msgonCH", typeof(string),
                          typeof(TextBoxContentHelper), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static string GetmsgonCH(DependencyObject d) { return (string)d.GetValue(msgonCHProperty); }
        public static void SetmsgonCH(DependencyObject d, string value) { d.SetValue(msgonCHProperty, value); }
    }

}
