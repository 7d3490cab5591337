/*
 * Shows a placeholder overlay (textBlock) over a rich text box while the box is unfocused and its
 * content is empty, whitespace, or equal to the placeholder. The Text property and the box content
 * stay in sync both ways: setting Text writes runTextBox, and edits in richTextBox write their
 * trimmed plain text back to Text. Focus handlers hide the overlay on focus and restore it on blur
 * if nothing real was typed, and clicking the overlay moves focus to the box.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace ValroFen
{
    /// <summary>
    /// 水印，可扩展
    /// </summary>
    public partial class WartermarkRichTextBox
    {
        /// <summary>
        /// The change callback copies each new placeholder value to the overlay and makes it
        /// visible, whatever the box currently holds.
        /// </summary>
        private static readonly DependencyProperty WartermarkTextProperty = DependencyProperty.Register(
            "WartermarkText", typeof (string), typeof (WartermarkRichTextBox),
            new PropertyMetadata(null, WartermarkTextPropertyChanged));

        private static void WartermarkTextPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            // A null value becomes an empty string so ToString is never called on null.
            var text = string.Empty;
            if (args.NewValue != null)
            {
                text = args.NewValue.ToString();
            }
            (dependencyObject as WartermarkRichTextBox).WartermarkTextPropertyChanged(text);
        }

        private void WartermarkTextPropertyChanged(string value)
        {
            textBlock.Text = value;
            // The overlay is shown even if the box holds typed text; the next edit or focus change
            // recomputes visibility.
            textBlock.Visibility = Visibility.Visible;
        }

        public string WartermarkText
        {
            get { return (string) GetValue(WartermarkTextProperty); }
            set { SetValue(WartermarkTextProperty, value); }
        }

        private static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof (string), typeof (WartermarkRichTextBox),
            new PropertyMetadata(null, TextPropertyChanged));

        private static void TextPropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            var text = string.Empty;
            if (args.NewValue != null)
            {
                text = args.NewValue.ToString();
            }
            (dependencyObject as WartermarkRichTextBox).RichTextChanged(text);
        }

        private void RichTextChanged(string value)
        {
            // Comparing first skips a redundant write when the value already matches, as happens
            // when Text was set from the box's own edit handler.
            if (runTextBox.Text != value)
            {
                runTextBox.Text = value;
            }

            // Whitespace such as "   " counts as empty, and a value equal to the placeholder is
            // treated as empty too, so the overlay then shows only while unfocused.
            if (string.IsNullOrWhiteSpace(value) || value == WartermarkText)
            {
                if (richTextBox.IsFocused)
                {
                    textBlock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    textBlock.Visibility = Visibility.Visible;
                }
            }
            else
            {
                textBlock.Visibility = Visibility.Collapsed;
            }
        }

        public string Text
        {
            get { return (string) GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public event TextChangedEventHandler TextChanged;

        public WartermarkRichTextBox()
        {
            InitializeComponent();
        }

        private void WarterMarkMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the overlay moves keyboard focus into richTextBox.
            richTextBox.Focus();
        }

        private void WarterMarkGotFocus(object sender, RoutedEventArgs e)
        {
            textBlock.Visibility = Visibility.Collapsed;
        }

        private void WarterMarkLostFocus(object sender, RoutedEventArgs e)
        {
            // The document text is trimmed before comparing, so a trailing paragraph break or
            // spaces do not count as content.
            var currentText =
                new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.Trim();
            if (string.IsNullOrWhiteSpace(currentText) || currentText == textBlock.Text)
            {
                // Leftover whitespace or placeholder-equal text is cleared from the run on blur.
                runTextBox.Text = string.Empty;
                textBlock.Visibility = Visibility.Visible;
            }
            else
            {
                textBlock.Visibility = Visibility.Collapsed;
            }
        }

        private void RichTextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Syncing is skipped if runTextBox is not yet assigned, as can happen while
            // InitializeComponent builds the content.
            if (runTextBox != null)
            {
                var currentText =
                    new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd).Text.Trim();
                // Typing exactly the placeholder resets Text to empty, so it is never reported as
                // real content.
                if (currentText == WartermarkText)
                {
                    Text = string.Empty;
                    if (richTextBox.IsFocused)
                    {
                        textBlock.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        textBlock.Visibility = Visibility.Visible;
                    }
                }
                else
                {
                    // This guard keeps RichTextChanged from running again with an unchanged value.
                    if (Text != currentText)
                    {
                        Text = currentText;
                    }
                    textBlock.Visibility = Visibility.Collapsed;
                }
            }

            // Raised on every content edit, even when Text did not change; the event args are
            // null.
            if (TextChanged != null)
            {
                TextChanged(this, null);
            }
        }
    }
}
