using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSString : NSObject {
    public NSString() { }
    public NSString(string s) { }
    public static implicit operator NSString(string s) => throw null;
    public static implicit operator string(NSString s) => throw null;
    public string winString { get => throw null; set { } }
    public static NSString stringWithFormat(string fmt, params object[] args) => throw null;
    public static NSString stringWithString(NSString s) => throw null;
    public static NSString stringWithCharacters(char[] chars, int length) => throw null;
    public static NSString pathWithComponents(NSArray comps) => throw null;
    public NSString initWithFormat(string fmt, params object[] args) => throw null;
    public NSString initWithData(NSData data, NSStringEncoding enc) => throw null;
    public NSObject copyWithZone(NSZone zone) => throw null;
    public new NSMutableString mutableCopy() => throw null;
    public int length() => throw null;
    public char characterAtIndex(uint i) => throw null;
    public bool isEqualToString(NSObject s) => throw null;
    public bool hasPrefix(NSString s) => throw null;
    public bool hasSuffix(NSString s) => throw null;
    public NSComparisonResult compare(NSString s) => throw null;
    public NSComparisonResult caseInsensitiveCompare(NSString s) => throw null;
    public NSRange rangeOfString(NSString s) => throw null;
    public NSRange rangeOfString(NSString s, uint mask) => throw null;
    public NSRange rangeOfCharacterFromSet(NSCharacterSet set, int mask) => throw null;
    public NSRange rangeOfCharacterFromSet(NSCharacterSet set, int mask, NSRange range) => throw null;
    public NSString substringToIndex(int i) => throw null;
    public NSString substringFromIndex(int i) => throw null;
    public NSString substringWithRange(NSRange r) => throw null;
    public NSString stringByAppendingString(NSString s) => throw null;
    public NSString stringByAppendingFormat(string fmt, params object[] args) => throw null;
    public NSArray componentsSeparatedByString(NSString s) => throw null;
    public NSString lowercaseString() => throw null;
    public int intValue() => throw null;
    public float floatValue() => throw null;
    public double doubleValue() => throw null;
    public NSData dataUsingEncoding(NSStringEncoding e) => throw null;
    public NSMutableDictionary propertyList() => throw null;
    public NSString stringByAppendingPathComponent(NSString s) => throw null;
    public NSString stringByDeletingLastPathComponent() => throw null;
    public NSString stringByDeletingPathExtension() => throw null;
    public NSString stringByExpandingTildeInPath() => throw null;
    public NSString stringByStandardizingPath() => throw null;
    public NSString lastPathComponent() => throw null;
    public NSString pathExtension() => throw null;
    public NSArray pathComponents() => throw null;
    public NSSize sizeWithAttributes(NSDictionary attrs) => throw null;
    public void drawAtPoint(NSPoint p, NSDictionary attrs) { }
  }
}
