using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public delegate void NotificationEvent(NSNotification n);
}
