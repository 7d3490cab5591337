/*
 * Flips a bool in both directions, so a WPF binding can show the opposite of a bool property and
 * write the opposite back to it.
 */
using System;

namespace QualaRix.Settings.Converts
{
    public class BoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // The unchecked cast means a null or non-bool value throws here rather than passing
            // through.
            bool temp = (bool)value;

            bool result = !temp;
            
       
                return result;

          
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {


            bool temp = (bool)value;

            bool result = !temp;

            return result;
        }
    }
}
