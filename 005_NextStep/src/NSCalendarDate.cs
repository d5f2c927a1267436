using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSCalendarDate : NSObject {
    public NSCalendarDate() { }
    public NSCalendarDate(string s) { }
    public static NSCalendarDate calendarDate() => throw null;
    public NSString descriptionWithCalendarFormat(string fmt) => throw null;
  }
}
