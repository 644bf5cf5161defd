// Stand-in for AvalonEdit's ICSharpCode.AvalonEdit.Document.TextDocument: only the text, with a change notification
// so that an editor bound to the document sees Text set from code.
using System.ComponentModel;

namespace ICSharpCode.AvalonEdit.Document
{
    public sealed class TextDocument : INotifyPropertyChanged
    {
        private string _text = "";

        public event PropertyChangedEventHandler PropertyChanged;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                    return;
                _text = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
            }
        }
    }
}
