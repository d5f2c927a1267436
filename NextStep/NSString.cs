/*
 * Wraps a mutable .NET string behind Cocoa-style text, path and number methods, and converts
 * property-list text to and from object trees. Writing goes through AppendPlist, which recurses
 * into dictionaries and arrays and hands each leaf to AppendQuoted. Reading starts at
 * ParsePropertyList and passes one character index p by ref through ParseValue, SkipSpace and
 * ParseQuoted, so each call leaves p just past what it consumed. Most path methods run CleanPath
 * first, so backslashes and repeated slashes are normalized before any search. Measuring and
 * drawing share a static Graphics and a Font, each created on first use.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A .NET string that init* methods set in place. Equality and hashing go by content, but
    /// == stays a reference comparison. Formats are .NET composite formats, applied with the
    /// invariant culture so numbers written into documents read back anywhere. This class also
    /// holds the OpenStep property-list writer (used by the containers' description()) and the
    /// parser behind propertyList().
    /// </summary>
    public class NSString : NSObject {
        /// <summary>
        /// Both constructors replace null with "", so the methods below call string members on it
        /// without null checks.
        /// </summary>
        protected string _string;

        /// <summary>
        /// Optional whitespace and sign, then digits; intValue parses only this prefix, so "
        /// -12abc" gives -12.
        /// </summary>
        static readonly Regex IntPrefix = new Regex(@"^\s*[+-]?\d+");
        /// <summary>
        /// Accepts "3", "3.", "3.5" and ".5", each with an optional exponent; "1e" matches only "1"
        /// because the exponent group needs digits.
        /// </summary>
        static readonly Regex DoublePrefix = new Regex(@"^\s*[+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?");
        /// <summary>
        /// Made from a 1x1 bitmap on the first measurement and kept, so sizeWithAttributes needs no
        /// window or printer.
        /// </summary>
        static Graphics measureGraphics;
        /// <summary>
        /// Fallback when the attributes hold no NSFont: 12-pixel generic sans serif, created once
        /// by FontOf.
        /// </summary>
        static Font defaultFont;

        public NSString() { _string = ""; }
        public NSString(string s) { _string = s ?? ""; }

        /// <summary>
        /// Null maps to null in both directions, so a null string never turns into an empty
        /// NSString.
        /// </summary>
        public static implicit operator NSString(string s) => s == null ? null : new NSString(s);
        public static implicit operator string(NSString s) => s?._string;

        /// <summary>
        /// Setting this changes the text in place for every holder of this object.
        /// </summary>
        public string winString { get { return _string; } set { _string = value; } }

        public override string ToString() => _string;
        public override NSString description() => this;
        public override bool isEqual(NSObject obj) => obj is NSString s && s._string == _string;
        /// <summary>
        /// Reinterprets the same content hash that GetHashCode gives as unsigned, so a negative
        /// hash becomes a large positive value.
        /// </summary>
        public override uint hash() => (uint)_string.GetHashCode();
        public override int GetHashCode() => _string.GetHashCode();

        /// <summary>
        /// Invariant culture: "{0:F2}" with 1.5 gives "1.50" whatever the user's locale.
        /// </summary>
        public static NSString stringWithFormat(string fmt, params object[] args) => new NSString(string.Format(CultureInfo.InvariantCulture, fmt, args));
        public static NSString stringWithString(NSString s) => new NSString(s._string);
        public static NSString stringWithCharacters(char[] chars, int length) => new NSString(new string(chars, 0, length));

        /// <summary>Joins with '/'; a leading "/" component makes the path absolute, a trailing "" leaves a trailing '/'.</summary>
        public static NSString pathWithComponents(NSArray comps) => new NSString(Regex.Replace(string.Join("/", comps.winArray.Cast<object>()), "/+", "/"));

        /// <summary>
        /// Replaces this object's text and returns this, so every existing reference sees the new
        /// content.
        /// </summary>
        public NSString initWithFormat(string fmt, params object[] args) {
            _string = string.Format(CultureInfo.InvariantCulture, fmt, args);
            return this;
        }

        /// <summary>
        /// Decodes only the first length() bytes, since the byte array may be longer.
        /// </summary>
        public NSString initWithData(NSData data, NSStringEncoding enc) {
            _string = EncodingFor(enc).GetString(data.bytes(), 0, data.length());
            return this;
        }

        /// <summary>
        /// Every encoding other than ASCII is read and written as UTF-8; ASCII turns bytes or
        /// characters outside 0-127 into '?'.
        /// </summary>
        static Encoding EncodingFor(NSStringEncoding enc) => enc == NSStringEncoding.NSASCIIStringEncoding ? System.Text.Encoding.ASCII : System.Text.Encoding.UTF8;

        /// <summary>
        /// Both copies are new objects, so a later init* or winString change on the original does
        /// not reach them.
        /// </summary>
        public NSObject copyWithZone(NSZone zone) => new NSString(_string);
        public new NSMutableString mutableCopy() => new NSMutableString(_string);

        public int length() => _string.Length;
        /// <summary>Throws IndexOutOfRangeException past the end, as Cocoa raises NSRangeException.</summary>
        public char characterAtIndex(uint i) => _string[(int)i];
        /// <summary>
        /// False for null or for any object that is not an NSString.
        /// </summary>
        public bool isEqualToString(NSObject s) => isEqual(s);
        /// <summary>
        /// An empty prefix or suffix gives false, although StartsWith alone would return true;
        /// comparison is ordinal.
        /// </summary>
        public bool hasPrefix(NSString s) => s._string.Length > 0 && _string.StartsWith(s._string, StringComparison.Ordinal);
        public bool hasSuffix(NSString s) => s._string.Length > 0 && _string.EndsWith(s._string, StringComparison.Ordinal);
        /// <summary>
        /// Math.Sign narrows the ordinal difference to -1, 0 or 1 before the cast; "b" against "a"
        /// gives 1.
        /// </summary>
        public NSComparisonResult compare(NSString s) => (NSComparisonResult)Math.Sign(string.CompareOrdinal(_string, s._string));
        /// <summary>
        /// Ignoring case, "ABC" against "abd" gives -1.
        /// </summary>
        public NSComparisonResult caseInsensitiveCompare(NSString s) => (NSComparisonResult)Math.Sign(string.Compare(_string, s._string, StringComparison.OrdinalIgnoreCase));

        public NSRange rangeOfString(NSString s) => rangeOfString(s, 0);

        /// <summary>Mask bit 1: case-insensitive; bit 4: backwards. Not found: location int.MaxValue.</summary>
        public NSRange rangeOfString(NSString s, uint mask) {
            var cmp = (mask & 1) != 0 ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            // An empty search string counts as not found for any mask; backwards returns the last
            // match, so "abab" searched for "ab" gives location 2.
            int i = s._string.Length == 0 ? -1 : (mask & 4) != 0 ? _string.LastIndexOf(s._string, cmp) : _string.IndexOf(s._string, cmp);
            // A hit gives the match start and the search length: "hello" searched for "ll" gives
            // (2, 2).
            return i < 0 ? new NSRange(int.MaxValue, 0) : new NSRange(i, s._string.Length);
        }

        public NSRange rangeOfCharacterFromSet(NSCharacterSet set, int mask) => rangeOfCharacterFromSet(set, mask, new NSRange(0, _string.Length));

        /// <summary>Mask bit 4 searches backwards from the end of the range.</summary>
        public NSRange rangeOfCharacterFromSet(NSCharacterSet set, int mask, NSRange range) {
            bool back = (mask & 4) != 0;
            for (int n = 0; n < range.length; n++) {
                // Forward walks up from location; backward walks down from the range's last index,
                // so range (2, 3) backward checks 4, 3, then 2.
                int i = back ? range.location + range.length - 1 - n : range.location + n;
                // The range must lie inside the string; the indexer throws otherwise.
                if (set.characterIsMember(_string[i]))
                    return new NSRange(i, 1);
            }
            return new NSRange(int.MaxValue, 0);
        }

        /// <summary>
        /// These throw ArgumentOutOfRangeException when the index or range falls outside the
        /// string.
        /// </summary>
        public NSString substringToIndex(int i) => new NSString(_string.Substring(0, i));
        public NSString substringFromIndex(int i) => new NSString(_string.Substring(i));
        public NSString substringWithRange(NSRange r) => new NSString(_string.Substring(r.location, r.length));
        public NSString stringByAppendingString(NSString s) => new NSString(_string + s._string);
        public NSString stringByAppendingFormat(string fmt, params object[] args) => new NSString(_string + string.Format(CultureInfo.InvariantCulture, fmt, args));

        public NSArray componentsSeparatedByString(NSString s) {
            var result = new NSMutableArray();
            // StringSplitOptions.None keeps empty pieces: "a,,b" split on "," gives "a", "", "b".
            foreach (string part in _string.Split(new[] { s._string }, StringSplitOptions.None))
                result.addObject(new NSString(part));
            return result;
        }

        public NSString lowercaseString() => new NSString(_string.ToLowerInvariant());

        /// <summary>Like Cocoa: reads a leading integer, ignoring what follows ("2.5" gives 2); 0 when there is none.</summary>
        public int intValue() {
            var m = IntPrefix.Match(_string);
            // The digit run is parsed as a double and clamped, so "99999999999" gives int.MaxValue
            // instead of overflowing.
            return m.Success ? (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture))) : 0;
        }

        public float floatValue() => (float)doubleValue();

        /// <summary>Reads a leading decimal number in the invariant culture; 0 when there is none.</summary>
        public double doubleValue() {
            var m = DoublePrefix.Match(_string);
            // "  -1.5e3px" matches "-1.5e3" and gives -1500.
            return m.Success ? double.Parse(m.Value, NumberStyles.Float, CultureInfo.InvariantCulture) : 0;
        }

        public NSData dataUsingEncoding(NSStringEncoding e) => new NSData(EncodingFor(e).GetBytes(_string));

        /// <summary>Parses the text as an old-style property list; null when the top level is not a dictionary.</summary>
        public NSMutableDictionary propertyList() => ParsePropertyList(_string) as NSMutableDictionary;

        static string CleanPath(string p) {
            // Backslashes become slashes and slash runs collapse, then one trailing slash is
            // trimmed unless the whole path is "/": "a\b\" becomes "a/b".
            p = Regex.Replace(p.Replace('\\', '/'), "/+", "/");
            return p.Length > 1 ? p.TrimEnd('/') : p;
        }

        /// <summary>
        /// An empty receiver gives just the component, with no leading slash; "a" plus "b/" gives
        /// "a/b".
        /// </summary>
        public NSString stringByAppendingPathComponent(NSString s) => new NSString(CleanPath(_string.Length == 0 ? s._string : _string + "/" + s._string));

        public NSString stringByDeletingLastPathComponent() {
            string p = CleanPath(_string);
            int i = p.LastIndexOf('/');
            // No slash gives "", a slash only at index 0 keeps the root: "/a" gives "/", "/" stays
            // "/", "a/b/c" gives "a/b".
            return new NSString(i < 0 ? "" : i == 0 ? "/" : p.Substring(0, i));
        }

        public NSString stringByDeletingPathExtension() {
            string p = CleanPath(_string);
            int i = p.LastIndexOf('.');
            // A dot counts only after the first character of the last component, so "a/.profile"
            // and "a.b/c" stay as they are while "a/b.txt" gives "a/b".
            return new NSString(i > p.LastIndexOf('/') + 1 ? p.Substring(0, i) : p);
        }

        public NSString stringByExpandingTildeInPath() {
            // Only "~" alone or followed by a separator is expanded, so "~user/x" stays as
            // written.
            bool tilde = _string == "~" || _string.StartsWith("~/") || _string.StartsWith("~\\");
            // The tilde is replaced by the user profile folder, and cleaning then turns that
            // folder's backslashes into slashes.
            return new NSString(CleanPath(tilde ? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + _string.Substring(1) : _string));
        }

        /// <summary>Expands a leading ~ and removes "." components and "x/.." pairs.</summary>
        public NSString stringByStandardizingPath() {
            // Expanding first lets the profile folder's own components be standardized too.
            string p = stringByExpandingTildeInPath()._string;
            var parts = new System.Collections.Generic.List<string>();
            foreach (string c in p.Split('/')) {
                // Dropping empty pieces also drops a leading slash and doubled slashes; the
                // leading slash is put back on return.
                if (c == "" || c == ".") continue;
                // ".." removes the previous component unless none is left or it is also "..":
                // "a/../../b" gives "../b", "/a/./b/../c" gives "/a/c".
                if (c == ".." && parts.Count > 0 && parts[parts.Count - 1] != "..") parts.RemoveAt(parts.Count - 1);
                else parts.Add(c);
            }
            // "/" alone leaves no parts and returns "/".
            return new NSString((p.StartsWith("/") ? "/" : "") + string.Join("/", parts));
        }

        public NSString lastPathComponent() {
            string p = CleanPath(_string);
            // Cleaning trims a trailing slash first, so "a/b/" gives "b"; "" gives "".
            return new NSString(p == "/" ? p : p.Substring(p.LastIndexOf('/') + 1));
        }

        public NSString pathExtension() {
            string last = lastPathComponent()._string;
            int i = last.LastIndexOf('.');
            // i > 0 means a name starting with a dot has no extension: ".profile" gives "",
            // "archive.tar.gz" gives "gz", "name." gives "".
            return new NSString(i > 0 ? last.Substring(i + 1) : "");
        }

        /// <summary>"/a/b" gives ("/", "a", "b"); empty components and a trailing separator are dropped.</summary>
        public NSArray pathComponents() {
            // Only backslashes need converting here; the empty pieces that doubled slashes produce
            // are skipped below.
            string p = _string.Replace('\\', '/');
            var result = new NSMutableArray();
            if (p.StartsWith("/")) result.addObject(new NSString("/"));
            foreach (string c in p.Split('/'))
                if (c.Length > 0) result.addObject(new NSString(c));
            return result;
        }

        /// <summary>
        /// Uses the attribute only when it is an NSFont; anything else falls back to the shared
        /// default font.
        /// </summary>
        static Font FontOf(NSDictionary attrs) => (attrs?.objectForKey(Constants_NS.NSFontAttributeName) as NSFont)?.winFont ?? (defaultFont = defaultFont ?? new Font(FontFamily.GenericSansSerif, 12f, GraphicsUnit.Pixel));

        public NSSize sizeWithAttributes(NSDictionary attrs) {
            measureGraphics = measureGraphics ?? Graphics.FromImage(new Bitmap(1, 1));
            SizeF size = measureGraphics.MeasureString(_string, FontOf(attrs));
            return Methods_NS.NSMakeSize(size.Width, size.Height);
        }

        /// <summary>Draws into the current graphics context with the point at the text's lower-left corner (top-left when flipped).</summary>
        public void drawAtPoint(NSPoint p, NSDictionary attrs) {
            // A current graphics context must be set before this is called.
            var context = NSGraphicsContext.currentContext();
            PointF at = context.winPoint(p);
            // DrawString places text by its top-left, so when not flipped the converted point is
            // raised by the measured height to mark the lower-left instead.
            if (!context.flipped) at.Y -= sizeWithAttributes(attrs).height;
            // Falls back to black when the attributes hold no NSColor.
            Color colour = (attrs?.objectForKey(Constants_NS.NSForegroundColorAttributeName) as NSColor)?.winColour ?? Color.Black;
            using (var brush = new SolidBrush(colour))
                context.winGraphics.DrawString(_string, FontOf(attrs), brush, at);
        }

        /// <summary>
        /// Writes o as old-style property-list text: dictionaries (keys sorted) as { key = value; },
        /// arrays as ( a, b ), NSData as &lt;hex&gt;, anything else as its description, quoted
        /// unless it is non-empty and made only of [A-Za-z0-9_$./-].
        /// </summary>
        internal static void AppendPlist(StringBuilder sb, object o, string indent) {
            string inner = indent + "    ";
            if (o is NSDictionary d) {
                sb.Append('{');
                // Keys are sorted by their text, ordinally, so the same keys always come out in
                // the same order whatever the Hashtable order.
                foreach (object key in d.winHashtable.Keys.Cast<object>().OrderBy(k => k.ToString(), StringComparer.Ordinal)) {
                    sb.Append('\n').Append(inner);
                    AppendPlist(sb, key, inner);
                    sb.Append(" = ");
                    AppendPlist(sb, d.winHashtable[key], inner);
                    sb.Append(';');
                }
                // An empty dictionary writes "{}" on one line; otherwise the closing brace goes
                // back to the caller's indent.
                sb.Append(d.count() > 0 ? "\n" + indent : "").Append('}');
            } else if (o is NSArray a) {
                sb.Append('(');
                for (int i = 0; i < a.count(); i++) {
                    // Commas go between items only, never after the last.
                    sb.Append(i > 0 ? ",\n" : "\n").Append(inner);
                    AppendPlist(sb, a.winArray[i], inner);
                }
                sb.Append(a.count() > 0 ? "\n" + indent : "").Append(')');
            } else if (o is NSData data) {
                sb.Append('<');
                // Only the first length() bytes are written, two lowercase hex digits each: bytes
                // 0x0A and 0xFF give "<0aff>".
                foreach (byte b in data.bytes().Take(data.length())) sb.Append(b.ToString("x2"));
                sb.Append('>');
            } else {
                // Objects with a null description write as "", and other values use the invariant
                // culture, so 1.5 writes as "1.5".
                AppendQuoted(sb, o is NSObject n ? n.description()?.winString ?? "" : Convert.ToString(o, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// ASCII only: é passes IsLetterOrDigit but is still quoted.
        /// </summary>
        static bool IsPlain(char c) => c < 128 && (char.IsLetterOrDigit(c) || "_$./-".IndexOf(c) >= 0);

        static void AppendQuoted(StringBuilder sb, string s) {
            // The empty string is written as two quotes so it still reads back as a value.
            if (s.Length > 0 && s.All(IsPlain)) { sb.Append(s); return; }
            sb.Append('"');
            foreach (char c in s) {
                // Writes escapes that ParseQuoted reads back: quote and backslash get a backslash,
                // other control characters become three octal digits (char 1 as \001), and
                // anything above '~' becomes \U with four hex digits (é as \U00e9).
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\t') sb.Append("\\t");
                else if (c < 32) sb.Append('\\').Append(Convert.ToString(c, 8).PadLeft(3, '0'));
                else if (c > 126) sb.Append("\\U").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }

        /// <summary>
        /// Parses old-style property-list text into NSMutableDictionary, NSMutableArray, NSData and
        /// NSString leaves (numbers stay strings). Comments are skipped; text after the first
        /// complete value is ignored. Throws FormatException on malformed text.
        /// </summary>
        internal static NSObject ParsePropertyList(string text) {
            int p = 0;
            // Text after the first complete value is never read.
            return ParseValue(text, ref p);
        }

        static FormatException ParseError(int p) => new FormatException("Property list parse error at character " + p);

        static void SkipSpace(string t, ref int p) {
            while (p < t.Length) {
                if (char.IsWhiteSpace(t[p]) || t[p] == '\0') p++;
                else if (t[p] == '/' && p + 1 < t.Length && t[p + 1] == '/') { p = t.IndexOf('\n', p); if (p < 0) p = t.Length; }
                else if (t[p] == '/' && p + 1 < t.Length && t[p + 1] == '*') { p = t.IndexOf("*/", p + 2, StringComparison.Ordinal); p = p < 0 ? t.Length : p + 2; }
                else return;
            }
        }

        static bool At(string t, int p, char c) => p < t.Length && t[p] == c;

        /// <summary>
        /// Adds '+' and ':' to the bare characters, so the reader accepts unquoted tokens that
        /// AppendQuoted would quote.
        /// </summary>
        static bool IsUnquoted(char c) => IsPlain(c) || c == '+' || c == ':';

        static NSObject ParseValue(string t, ref int p) {
            SkipSpace(t, ref p);
            // Empty text, or only comments, throws here.
            if (p >= t.Length) throw ParseError(p);
            char c = t[p];
            if (c == '{') {
                p++;
                var dict = new NSMutableDictionary();
                while (true) {
                    SkipSpace(t, ref p);
                    // Checked before each key, so "{}" parses and a ';' right before '}' is
                    // accepted.
                    if (At(t, p, '}')) { p++; return dict; }
                    NSObject key = ParseValue(t, ref p);
                    SkipSpace(t, ref p);
                    if (!At(t, p, '=')) throw ParseError(p);
                    p++;
                    dict.setObject(ParseValue(t, ref p), key);
                    SkipSpace(t, ref p);
                    // The ';' is optional before '}', so "{ a = 1 }" parses; anything else after a
                    // value throws.
                    if (At(t, p, ';')) p++;
                    else if (!At(t, p, '}')) throw ParseError(p);
                }
            }
            if (c == '(') {
                p++;
                var array = new NSMutableArray();
                while (true) {
                    SkipSpace(t, ref p);
                    if (At(t, p, ')')) { p++; return array; }
                    array.addObject(ParseValue(t, ref p));
                    SkipSpace(t, ref p);
                    // A trailing comma is accepted, as in "(1, 2,)", but "(1 2)" throws.
                    if (At(t, p, ',')) p++;
                    else if (!At(t, p, ')')) throw ParseError(p);
                }
            }
            if (c == '<') {
                // The data runs to the first '>', and whitespace inside it is removed.
                int end = t.IndexOf('>', p);
                if (end < 0) throw ParseError(p);
                string hex = Regex.Replace(t.Substring(p + 1, end - p - 1), @"\s", "");
                p = end + 1;
                // Pairs of hex digits become bytes and hex.Length / 2 rounds down, so "<abc>"
                // gives the single byte 0xab; a pair that is not hex makes Convert.ToByte throw
                // FormatException.
                return new NSData(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray());
            }
            if (c == '"') return new NSString(ParseQuoted(t, ref p));
            int start = p;
            while (p < t.Length && IsUnquoted(t[p])) p++;
            // A character that cannot start a value, such as '=' where a value is expected,
            // throws.
            if (p == start) throw ParseError(p);
            return new NSString(t.Substring(start, p - start));
        }

        static string ParseQuoted(string t, ref int p) {
            var sb = new StringBuilder();
            // Steps past the opening quote.
            p++;
            while (true) {
                // An unterminated string throws.
                if (p >= t.Length) throw ParseError(p);
                char c = t[p++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                // A backslash at the very end throws.
                if (p >= t.Length) throw ParseError(p);
                c = t[p++];
                // Marks the first character after the escape letter, where \U digits begin; octal
                // escapes instead start one earlier, at the escape letter itself.
                int start = p;
                switch (c) {
                    case 'n': sb.Append('\n'); break;
                    case 't': sb.Append('\t'); break;
                    case 'r': sb.Append('\r'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'a': sb.Append('\a'); break;
                    case 'v': sb.Append('\v'); break;
                    case 'U':
                    case 'u':
                        while (p < t.Length && p - start < 4 && Uri.IsHexDigit(t[p])) p++;
                        sb.Append((char)Convert.ToInt32(t.Substring(start, p - start), 16));
                        break;
                    default:
                        // Any other non-octal escape yields the character itself, so \" gives a
                        // quote and \\ a backslash.
                        if (c < '0' || c > '7') { sb.Append(c); break; }
                        while (p < t.Length && p - start < 2 && t[p] >= '0' && t[p] <= '7') p++;
                        // Octal takes up to three digits counting the first: "\101" gives 'A', and
                        // "\12x" gives a newline (char 10) then 'x'.
                        sb.Append((char)Convert.ToInt32(t.Substring(start - 1, p - start + 1), 8));
                        break;
                }
            }
        }
    }
}
