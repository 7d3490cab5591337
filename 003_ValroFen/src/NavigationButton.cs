/*
 * Adds to RadioButton a string Text dependency property, null by default, whose wrapper only
 * forwards to GetValue and SetValue, so styles and bindings can set it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ValroFen
{
    /// <summary>
    /// 导航按钮：按 Text 区分
    /// </summary>
    public class NavigationButton : RadioButton
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(NavigationButton), new PropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}
