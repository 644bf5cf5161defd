// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.TextEditor: a plain multi-line TextBox whose Document property
// is kept in step with its Text both ways (no highlighting, folding or other editor features).
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public static readonly DependencyProperty DocumentProperty =
            DependencyProperty.Register("Document", typeof(TextDocument), typeof(TextEditor),
            new FrameworkPropertyMetadata(OnDocumentChanged));

        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
        }

        public TextDocument Document
        {
            get { return (TextDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (TextEditor)d;
            if (e.OldValue is TextDocument oldDocument)
                oldDocument.PropertyChanged -= editor.OnDocumentTextChanged;
            if (e.NewValue is TextDocument newDocument)
            {
                newDocument.PropertyChanged += editor.OnDocumentTextChanged;
                editor.Text = newDocument.Text;
            }
            else
            {
                editor.Text = "";
            }
        }

        private void OnDocumentTextChanged(object sender, PropertyChangedEventArgs e)
        {
            var text = ((TextDocument)sender).Text;
            if (Text != text)
                Text = text;
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // The document is written before TextChanged goes out, so handlers read the new text from it.
            var document = Document;
            if (document != null)
                document.Text = Text;
            base.OnTextChanged(e);
        }
    }
}
