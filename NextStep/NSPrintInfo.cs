/*
 * Holds paper, margin, orientation, pagination and job settings in points and converts them to and
 * from WinForms printing, which counts in hundredths of an inch. setPaperName and setOrientation
 * keep _paperSize as laid out on the page, so landscape swaps width and height. dictionary writes
 * every setting as an invariant-culture string. initWithDictionary reads back only the seven job
 * keys it lists, so paper and margins keep their current values.
 */
using System;
using System.Drawing.Printing;
using System.Globalization;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Page and job settings, in points (1/72 inch). Without settings the page is US Letter
    /// (612 x 792) with margins of 36. dictionary() gives them under the Cocoa keys as strings,
    /// the form initWithDictionary and the document file read back. winPageSettings converts to
    /// Windows Forms printing.
    /// </summary>
    public class NSPrintInfo : NSObject {
        public static readonly NSString NSPrintSpoolJob = ns("NSPrintSpoolJob"), NSPrintSaveJob = ns("NSPrintSaveJob");

        private NSSize _paperSize = new NSSize { width = 612, height = 792 };
        private NSString _paperName = ns("na-letter"), _jobDisposition = NSPrintSpoolJob, _savePath;
        private float _left = 36, _right = 36, _top = 36, _bottom = 36;
        private NSPrintingOrientation _orientation;
        private NSPrintingPaginationMode _horizontalPagination = NSPrintingPaginationMode.NSPrintingPaginationModeClip, _verticalPagination;
        private bool _horizontallyCentered = true, _verticallyCentered = true, _allPages = true, _mustCollate;
        private int _copies = 1, _scalingFactor = 1, _firstPage = 1, _lastPage = int.MaxValue;

        /// <summary>
        /// Each entry is a name with portrait width and height in points; iso-a4, for example, is
        /// 595 by 842.
        /// </summary>
        private static readonly string[][] _papers = {
            new[] { "na-letter", "612", "792" }, new[] { "na-legal", "612", "1008" }, new[] { "iso-a4", "595", "842" },
            new[] { "iso-a3", "842", "1191" }, new[] { "iso-a5", "420", "595" }, new[] { "tabloid", "792", "1224" }
        };

        /// <summary>Takes the keys the document file stores (NSCopies, NSSavePath, NSFirstPage ...).</summary>
        public NSPrintInfo initWithDictionary(NSDictionary d) {
            foreach (object key in d.allKeys().winArray) {
                // Every value is read through its description text, so a number stored as a string
                // or as a number object parses the same way.
                string k = key.ToString(), v = d.objectForKey((NSObject)key).description().winString;
                int n;
                // A value that does not parse leaves n at 0: NSCopies "two" sets copies to 0, and
                // a flag becomes false.
                int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
                // Unknown keys are ignored, among them the paper and margin keys that dictionary
                // writes.
                switch (k) {
                    case "NSPrintAllPages": _allPages = n != 0; break;
                    case "NSSavePath": _savePath = ns(v); break;
                    case "NSCopies": _copies = n; break;
                    case "NSScalingFactor": _scalingFactor = n; break;
                    case "NSFirstPage": _firstPage = n; break;
                    case "NSLastPage": _lastPage = n; break;
                    case "NSMustCollate": _mustCollate = n != 0; break;
                }
            }
            return this;
        }

        public NSMutableDictionary dictionary() {
            NSMutableDictionary d = NSMutableDictionary.dictionary();
            // Each value becomes an invariant-culture string, so a margin of 36.5 is written as
            // "36.5" in any locale.
            Action<string, object> put = (k, v) => d.setObject(ns(Convert.ToString(v, CultureInfo.InvariantCulture)), ns(k));
            put("NSPrintAllPages", _allPages ? 1 : 0);
            if (_savePath != null) put("NSSavePath", _savePath.winString);
            put("NSCopies", _copies);
            put("NSScalingFactor", _scalingFactor);
            put("NSFirstPage", _firstPage);
            put("NSLastPage", _lastPage);
            put("NSMustCollate", _mustCollate ? 1 : 0);
            put("NSJobDisposition", _jobDisposition.winString);
            put("NSPrintPaperName", _paperName.winString);
            put("NSOrientation", (int)_orientation);
            put("NSHorizonalPagination", (int)_horizontalPagination);
            put("NSVerticalPagination", (int)_verticalPagination);
            put("NSHorizontallyCentered", _horizontallyCentered ? 1 : 0);
            put("NSVerticallyCentered", _verticallyCentered ? 1 : 0);
            put("NSBottomMargin", _bottom);
            put("NSRightMargin", _right);
            put("NSLeftMargin", _left);
            put("NSTopMargin", _top);
            return d;
        }

        public NSString jobDisposition() { return _jobDisposition; }
        public void setJobDisposition(NSString disposition) { _jobDisposition = disposition; }
        public NSString savePath() { return _savePath; }
        public int copies() { return _copies; }

        /// <summary>A known paper name also sets the paper size.</summary>
        public void setPaperName(NSString name) {
            _paperName = name;
            foreach (string[] p in _papers)
                if (p[0] == name.winString) {
                    NSSize size = new NSSize { width = float.Parse(p[1], CultureInfo.InvariantCulture), height = float.Parse(p[2], CultureInfo.InvariantCulture) };
                    // Table sizes are portrait and are swapped in landscape, so iso-a4 becomes 842
                    // by 595; an unknown name keeps the current size.
                    _paperSize = _orientation == NSPrintingOrientation.NSLandscapeOrientation ? new NSSize { width = size.height, height = size.width } : size;
                }
        }

        public NSSize paperSize() { return _paperSize; }

        /// <summary>Landscape puts the paper's long side across.</summary>
        public void setOrientation(NSPrintingOrientation orientation) {
            _orientation = orientation;
            // Swaps only when the current shape disagrees with the orientation: Letter 612 by 792
            // set to landscape becomes 792 by 612, and setting landscape again leaves it.
            bool wide = _paperSize.width > _paperSize.height;
            if (wide != (orientation == NSPrintingOrientation.NSLandscapeOrientation))
                _paperSize = new NSSize { width = _paperSize.height, height = _paperSize.width };
        }

        public NSPrintingPaginationMode horizontalPagination() { return _horizontalPagination; }
        public void setHorizontalPagination(NSPrintingPaginationMode mode) { _horizontalPagination = mode; }
        public NSPrintingPaginationMode verticalPagination() { return _verticalPagination; }
        public void setVerticalPagination(NSPrintingPaginationMode mode) { _verticalPagination = mode; }
        public void setHorizontallyCentered(bool flag) { _horizontallyCentered = flag; }
        public void setVerticallyCentered(bool flag) { _verticallyCentered = flag; }

        public float leftMargin() { return _left; }
        public float rightMargin() { return _right; }
        public float topMargin() { return _top; }
        public float bottomMargin() { return _bottom; }
        public void setLeftMargin(float m) { _left = m; }
        public void setRightMargin(float m) { _right = m; }
        public void setTopMargin(float m) { _top = m; }
        public void setBottomMargin(float m) { _bottom = m; }

        /// <summary>The part of the page inside the margins, origin bottom-left of the paper.</summary>
        public NSRect imageablePageBounds() {
            // With the defaults this is x 36, y 36, width 540 and height 720.
            return Methods_NS.NSMakeRect(_left, _bottom, _paperSize.width - _left - _right, _paperSize.height - _top - _bottom);
        }

        /// <summary>
        /// At 72 points an inch, 612 points is 850 hundredths; rounding can shift a value slightly
        /// on the way back.
        /// </summary>
        private static int hundredths(float points) { return (int)Math.Round(points * 100 / 72); }
        private static float points(int hundredths) { return hundredths * 72f / 100; }

        /// <summary>The settings as WinForms page settings (hundredths of an inch) for printer.</summary>
        public PageSettings winPageSettings(PrinterSettings printer) {
            PageSettings p = new PageSettings(printer);
            bool landscape = _orientation == NSPrintingOrientation.NSLandscapeOrientation;
            p.Landscape = landscape;
            // WinForms takes paper dimensions in portrait with Landscape set apart, so a landscape
            // size is swapped back: Letter stored as 792 by 612 is passed as 850 by 1100.
            p.PaperSize = new PaperSize(_paperName.winString, hundredths(landscape ? _paperSize.height : _paperSize.width), hundredths(landscape ? _paperSize.width : _paperSize.height));
            p.Margins = new Margins(hundredths(_left), hundredths(_right), hundredths(_top), hundredths(_bottom));
            return p;
        }

        /// <summary>Takes paper, orientation and margins from page settings (after a page setup dialog).</summary>
        public void setWinPageSettings(PageSettings p) {
            _orientation = p.Landscape ? NSPrintingOrientation.NSLandscapeOrientation : NSPrintingOrientation.NSPortraitOrientation;
            float w = points(p.PaperSize.Width), h = points(p.PaperSize.Height);
            // The inverse of winPageSettings: the dialog's portrait dimensions are swapped in
            // landscape so _paperSize again matches the page layout.
            _paperSize = p.Landscape ? new NSSize { width = h, height = w } : new NSSize { width = w, height = h };
            _paperName = ns(p.PaperSize.PaperName);
            _left = points(p.Margins.Left);
            _right = points(p.Margins.Right);
            _top = points(p.Margins.Top);
            _bottom = points(p.Margins.Bottom);
        }
    }
}
