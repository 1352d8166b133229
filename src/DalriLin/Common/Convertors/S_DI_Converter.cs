/*
 * WPF converter that hands a tree builder's settingsDI object to the view; the application's
 * current TreeCode, read from the Singleton AppContext, decides whether it first goes through an
 * explicit conversion to SettingsDI_VM_2.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DalriLin.ViewModel.Sections;
using Unversal.Interfaces;
using Termostat.units;

namespace DalriLin.Common.Convertors
{
    public class S_DI_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // This cast is outside the try, so a value of another type throws rather than falling
            // back.
            var _temo = (Termostat.TreeBuilder.Tree_Builder)value;
            try
            {
                switch (Singleton<Termostat.units.AppContext>.Instance.TreeCode)
                {
                    case 256://tc100
                        {
                            return _temo.settingsDI;
                        }
                    // Codes -2, 4096 and 16 apply the SettingsDI_VM_2 conversion; all other codes
                    // return settingsDI as it is.
                    case (-2):
                        {
                            return (SettingsDI_VM_2)_temo.settingsDI;

                        }
                    case (4096)://tc300
                        {
                            return (SettingsDI_VM_2)_temo.settingsDI;

                        }
                    case (-1)://FTL20
                        {
                            return _temo.settingsDI;

                        }
                    case (16)://tc100W
                        {
                            return (SettingsDI_VM_2)_temo.settingsDI;

                        }
                    default:
                        {
                            return _temo.settingsDI;
                        }

                }
            }
            catch
            {
                // Any exception in the switch, including a failed conversion, returns settingsDI
                // unconverted.
                return _temo.settingsDI;


            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return false;
        }
    }
}
