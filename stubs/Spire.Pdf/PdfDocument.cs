// Stand-in for Spire.PDF's Spire.Pdf.PdfDocument (the old API with PrinterName and PrintDocument). No PDF renderer
// is rebuilt: LoadFromFile only reads the file's bytes, and PrintDocument sends a job to the named printer
// without drawing the document's pages (one blank page goes out).
using System.Drawing.Printing;
using System.IO;

namespace Spire.Pdf
{
    public class PdfDocument
    {
        private string _fileName;

        public string PrinterName { get; set; }

        public void LoadFromFile(string filename)
        {
            // Read as the real library would, so a missing or unreadable file fails here; nothing is parsed.
            File.ReadAllBytes(filename);
            _fileName = filename;
        }

        public PrintDocument PrintDocument
        {
            get
            {
                var printDocument = new PrintDocument();
                printDocument.DocumentName = Path.GetFileName(_fileName);
                printDocument.PrinterSettings.PrinterName = PrinterName;
                return printDocument;
            }
        }
    }
}
