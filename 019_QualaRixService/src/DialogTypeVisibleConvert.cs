/*
 * Converts a DialogType binding value into Visible when it matches the button group named by the
 * converter parameter, and into Collapsed otherwise. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using System.Windows;
using QualaRix.Model.Client;

namespace QualaRix.Service
{
    public class DialogTypeVisibleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter names the group: "sureOrCancel", "yesOrNo" or "sure". Any other text,
            // or a mismatched dialog type, ends at Collapsed.
            var str = parameter.ToString();
            var dialogType = (DialogType)value;
            switch (str)
            {
                case "sureOrCancel":
                    if (dialogType == DialogType.SureOrCancel)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case "yesOrNo":
                    if (dialogType == DialogType.YesOrNo)
                    {
                        return Visibility.Visible;
                    }
                    break;
                case "sure":
                    if (dialogType == DialogType.Sure)
                    {
                        return Visibility.Visible;
                    }
                    break;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
