using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Common.Views
{
    /// <summary>
    /// Shows a long text, read-only by default; with IsEditable the text can be changed and OK
    /// closes the dialog with true. ShowLineNumbers adds a line-number column. TextLanguage names
    /// the text's language (e.g. "JavaScript"); the plain text box shows it without highlighting.
    /// </summary>
    public partial class TextWindow : Window
    {
        public TextWindow()
        {
            InitializeComponent();
        }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        public string TextLanguage { get; set; }

        public bool ShowLineNumbers
        {
            get { return lineNumbers.Visibility == Visibility.Visible; }
            set { lineNumbers.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsEditable
        {
            get { return !textBox.IsReadOnly; }
            set { textBox.IsReadOnly = !value; }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            lineNumbers.Text = string.Join("\n", Enumerable.Range(1, textBox.Text.Split('\n').Length));
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
