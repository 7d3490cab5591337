/*
 * Adds to TextBox a Watermark string dependency property, null by default; the class only stores
 * the value and holds no drawing code of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValroFen
{
    /// <summary>
    /// 带水印的文本框：为空时显示 Watermark
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(string), typeof(WatermarkTextBox), new PropertyMetadata(null));

        /// <summary>
        /// The wrapper must only forward to GetValue and SetValue, because XAML and bindings set
        /// the property through WPF's property system without calling this setter.
        /// </summary>
        public string Watermark
        {
            get { return (string)GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }
    }
}
