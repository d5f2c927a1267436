using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Prints a view through a PrintDocument, asking the view's PrintRect for each page. With no
    /// printer installed, or when the print info's job disposition is NSPrintSaveJob, the pages
    /// are drawn into bitmaps instead (pageImages), saved as PNG files at the print info's save
    /// path when it has one.
    /// </summary>
    public class NSPrintOperation : NSObject {
        private NSView _view;
        private NSPrintInfo _printInfo;
        private bool _showPanels = true;
        public readonly List<Bitmap> pageImages = new List<Bitmap>();

        public static NSPrintOperation printOperationWithView(NSView view, NSPrintInfo printInfo) {
            NSPrintOperation op = new NSPrintOperation();
            op._view = view;
            op._printInfo = printInfo;
            return op;
        }

        public void setShowPanels(bool flag) { _showPanels = flag; }

        /// <summary>Printing runs on the calling thread, so the flag changes nothing.</summary>
        public void setCanSpawnSeparateThread(bool flag) { }

        /// <summary>Runs the operation; then sends didRunSelector (operation, success, contextInfo) to the delegate.</summary>
        public void runOperationModalForWindow(NSWindow docWindow, NSObject delegate_, SEL didRunSelector, object contextInfo) {
            bool ok = runOperation();
            if (delegate_ != null && didRunSelector != null)
                delegate_.call(didRunSelector, this, ok, contextInfo);
        }

        public bool runOperation() {
            bool toBitmaps = PrinterSettings.InstalledPrinters.Count == 0 || (_printInfo.jobDisposition() != null && _printInfo.jobDisposition().isEqualToString(NSPrintInfo.NSPrintSaveJob));
            if (toBitmaps)
                return printToBitmaps();
            using (PrintDocument doc = new PrintDocument()) {
                doc.DefaultPageSettings = _printInfo.winPageSettings(doc.PrinterSettings);
                doc.PrinterSettings.Copies = (short)_printInfo.copies();
                if (_showPanels) {
                    using (PrintDialog dialog = new PrintDialog { Document = doc, UseEXDialog = true }) {
                        if (dialog.ShowDialog() != DialogResult.OK) return false;
                    }
                }
                int page = 0;
                doc.PrintPage += (s, e) => e.HasMorePages = printPage(e, e.Graphics, page++);
                doc.Print();
            }
            return true;
        }

        private bool printPage(PrintPageEventArgs e, Graphics g, int pageNumber) {
            PrintResults r = _view.PrintRect(_view.bounds(), _printInfo, e, g, pageNumber);
            return r != null && r.hasMorePages;
        }

        /// <summary>Draws the pages at 100 pixels an inch, the unit of WinForms page settings.</summary>
        private bool printToBitmaps() {
            NSSize paper = _printInfo.paperSize();
            int w = (int)(paper.width * 100 / 72), h = (int)(paper.height * 100 / 72);
            Rectangle pageBounds = new Rectangle(0, 0, w, h);
            Rectangle margins = Rectangle.FromLTRB((int)(_printInfo.leftMargin() * 100 / 72), (int)(_printInfo.topMargin() * 100 / 72),
                w - (int)(_printInfo.rightMargin() * 100 / 72), h - (int)(_printInfo.bottomMargin() * 100 / 72));
            pageImages.Clear();
            bool more = true;
            for (int page = 0; more && page < 1000; page++) {
                Bitmap bitmap = new Bitmap(w, h);
                using (Graphics g = Graphics.FromImage(bitmap)) {
                    g.Clear(Color.White);
                    more = printPage(new PrintPageEventArgs(g, margins, pageBounds, null), g, page);
                }
                pageImages.Add(bitmap);
            }
            NSString path = _printInfo.savePath();
            if (path != null)
                for (int i = 0; i < pageImages.Count; i++)
                    pageImages[i].Save(i == 0 ? path.winString : path.winString + "-" + (i + 1) + ".png", ImageFormat.Png);
            return true;
        }
    }
}
