using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSObject : BaseNSObject {
    // ---- conversions / operators
    public static implicit operator bool(NSObject o) => o != null;
    public static implicit operator NSObject(string s) => throw null;
    public static explicit operator NSObject(uint handle) => throw null;
    public static explicit operator uint(NSObject o) => throw null;
    // ---- statics
    public static NSString ns(string s) => throw null;
    public static NSObject class_alloc(Type t) => throw null;
    public static object class_call(Type t, SEL sel, params object[] args) => throw null;
    // ---- instance "class" helpers
    public NSObject class_alloc() => throw null;
    public object class_call(SEL sel, params object[] args) => throw null;
    public Type class_ => GetType();
    // ---- lifecycle
    public virtual NSObject init() => this;
    public virtual void dealloc() { }
    public NSObject retain() => this;
    public void release() { }
    public NSObject autorelease() => this;
    public void conditionalRelease(NSObject o) { }
    public NSObject copy() => throw null;
    // ---- identity / introspection
    public bool isKindOfClass(Type t) => throw null;
    public bool isMemberOfClass(Type t) => throw null;
    public bool respondsToSelector(SEL sel) => throw null;
    public virtual bool isEqual(NSObject obj) => throw null;
    public bool isEqualTo(NSObject obj) => throw null;
    public virtual NSString description() => throw null;
    public string debug_id;
    // ---- dynamic dispatch
    public object call(SEL sel, params object[] args) => throw null;
    public void performSelector(SEL sel, object arg, NSTimeInterval delay) { }
    public object performSelector(SEL sel, object arg) => throw null;
    public void performSelector_withEachObjectInSet(SEL sel, NSObject set) { }
    public void performSelector_withEachObjectInVector(SEL sel, NSObject vector) { }
    public void printStackTraceWithReason(string reason) { }
    public static void WindowsLog(ConfidentialityLevel level, string fmt, params object[] args) { }
    // ---- virtual hooks that app classes override (ObjC categories / informal protocols)
    public virtual bool attributesPerformSelector(SEL sel, NSObject obj, PropagatingFlags propagateTo) => throw null;
    public virtual void attributesPerformSelector(SEL sel, int value, PropagatingFlags propagateTo) { }
    public virtual void attributesPerformSelector(SEL sel, bool value, PropagatingFlags propagateTo) { }
    public virtual void awakeFromNib() { }
    public virtual void controlTextDidChange(NSNotification notification) { }
    public virtual bool validateMenuItem(NSMenuItem item) => throw null;
    public virtual bool validateToolbarItem(NSToolbarItem item) => throw null;
    public virtual void setDelegate(NSObject d) { }
    public virtual NSObject delegate_() => throw null;
    public virtual NSObject initWithWindowNibName(NSString nibName) => throw null;
    public virtual bool application_openFile(NSApplication app, NSString file) => throw null; // needed by ((NSObject)NSApp).delegate_().application_openFile(...)
    public virtual NSObject initFromPropertyListRepresentation(NSDictionary dict) => throw null;
  }
}
