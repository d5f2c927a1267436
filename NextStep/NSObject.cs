using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
    /// <summary>
    /// Root of the Cocoa-style classes. Memory management is a no-op (the garbage collector owns
    /// lifetimes: release never calls dealloc). Equals/GetHashCode follow isEqual/hash, so
    /// NSDictionary and NSSet keys compare by value where a subclass defines value equality.
    /// Selectors reach methods by reflection (see call).
    /// </summary>
    public class NSObject : BaseNSObject {
        private static readonly ConditionalWeakTable<NSObject, object> handleOfObject = new ConditionalWeakTable<NSObject, object>();
        private static readonly Dictionary<uint, WeakReference> objectOfHandle = new Dictionary<uint, WeakReference>();
        private static uint lastHandle;
        private static readonly Dictionary<string, List<MethodInfo>> methodCache = new Dictionary<string, List<MethodInfo>>();
        private static readonly Dictionary<Type, MethodInfo> hashMethods = new Dictionary<Type, MethodInfo>();
        private static readonly object Unconvertible = new object();

        public string debug_id;
        protected NSObject _delegate;

        public static implicit operator bool(NSObject o) { return o != null; }
        public static implicit operator NSObject(string s) { return s == null ? null : new NSString(s); }

        /// <summary>
        /// Handles (used as OpenGL names) are issued from 1 up, one per object, and convert back to
        /// the same object while it lives. Handle 0 is null.
        /// </summary>
        public static explicit operator uint(NSObject o) {
            if (o == null) return 0;
            lock (objectOfHandle) {
                object h;
                if (handleOfObject.TryGetValue(o, out h)) return (uint)h;
                uint handle = ++lastHandle;
                handleOfObject.Add(o, handle);
                objectOfHandle[handle] = new WeakReference(o);
                return handle;
            }
        }

        public static explicit operator NSObject(uint handle) {
            lock (objectOfHandle) {
                WeakReference w;
                return objectOfHandle.TryGetValue(handle, out w) ? (NSObject)w.Target : null;
            }
        }

        public static NSString ns(string s) { return s == null ? null : new NSString(s); }

        public static NSObject class_alloc(Type t) { return (NSObject)Activator.CreateInstance(t, true); }
        public static object class_call(Type t, SEL sel, params object[] args) { return Perform(t, null, sel, args); }
        public NSObject class_alloc() { return class_alloc(GetType()); }
        public object class_call(SEL sel, params object[] args) { return class_call(GetType(), sel, args); }
        public Type class_ { get { return GetType(); } }

        public virtual NSObject init() { return this; }
        public virtual void dealloc() { }
        public NSObject retain() { return this; }
        public void release() { }
        public NSObject autorelease() { return this; }
        public void conditionalRelease(NSObject o) { }

        /// <summary>
        /// Calls the most-derived copyWithZone by reflection: app classes declare it plain, virtual
        /// or override, so a virtual slot here would not reach them all. Without one, a shallow clone.
        /// </summary>
        public NSObject copy() {
            MethodInfo m = MostDerived(GetType(), "copyWithZone", 1);
            return m == null ? (NSObject)MemberwiseClone() : (NSObject)Invoke(m, this, new object[] { null });
        }

        /// <summary>Calls the most-derived mutableCopyWithZone, else copy().</summary>
        public NSObject mutableCopy() {
            MethodInfo m = MostDerived(GetType(), "mutableCopyWithZone", 1);
            return m == null ? copy() : (NSObject)Invoke(m, this, new object[] { null });
        }

        public bool isKindOfClass(Type t) { return t.IsInstanceOfType(this); }
        public bool isMemberOfClass(Type t) { return GetType() == t; }
        public virtual bool isEqual(NSObject obj) { return ReferenceEquals(this, obj); }
        public bool isEqualTo(NSObject obj) { return isEqual(obj); }
        public virtual uint hash() { return (uint)RuntimeHelpers.GetHashCode(this); }
        public virtual NSString description() { return ns(string.Format("<{0}: 0x{1:x8}>", GetType().Name, RuntimeHelpers.GetHashCode(this))); }

        public override bool Equals(object o) { return ReferenceEquals(this, o) || (o is NSObject && isEqual((NSObject)o)); }

        /// <summary>Routed to the most-derived hash(), which some app classes declare as a new slot.</summary>
        public override int GetHashCode() {
            MethodInfo m;
            lock (hashMethods)
                if (!hashMethods.TryGetValue(GetType(), out m)) hashMethods[GetType()] = m = MostDerived(GetType(), "hash", 0);
            if (m == null || m.GetBaseDefinition().DeclaringType == typeof(NSObject)) return unchecked((int)hash());
            return unchecked((int)Convert.ToInt64(Invoke(m, this, null)));
        }

        public override string ToString() {
            NSString d = description();
            return d == null ? null : d.winString;
        }

        /// <summary>
        /// Sends a selector to this object: see Perform for how the method is chosen.
        /// </summary>
        public object call(SEL sel, params object[] args) { return Perform(GetType(), this, sel, args); }

        /// <summary>True when a method answers the selector with one parameter per colon ("copy:" is not copy()).</summary>
        public bool respondsToSelector(SEL sel) {
            return sel != null && FindMethods(GetType(), sel, false).Exists(m => sel.argumentCount() == 0 || m.GetParameters().Length == sel.argumentCount());
        }

        public object performSelector(SEL sel, object arg) { return call(sel, arg); }

        /// <summary>Sends the selector later, from a Windows Forms timer on the calling (UI) thread.</summary>
        public void performSelector(SEL sel, object arg, NSTimeInterval delay) {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = Math.Max(1, (int)(delay.winValue * 1000));
            timer.Tick += delegate {
                timer.Stop();
                timer.Dispose();
                call(sel, arg);
            };
            timer.Start();
        }

        public void performSelector_withEachObjectInSet(SEL sel, NSObject set) {
            NSEnumerator e = ((NSSet)set).objectEnumerator();
            NSObject o;
            while ((o = e.nextObject()) != null) call(sel, o);
        }

        public void performSelector_withEachObjectInVector(SEL sel, NSObject vector) {
            Vector v = (Vector)vector;
            for (int i = 0; i < v.count(); i++) call(sel, v.objectAtIndex(i));
        }

        public void printStackTraceWithReason(string reason) {
            Methods_NS.NSLog("{0}\n{1}", reason, Environment.StackTrace);
        }

        /// <summary>
        /// Logs messages of minimum confidentiality; high-confidentiality messages (keys, message
        /// bodies) are not written.
        /// </summary>
        public static void WindowsLog(ConfidentialityLevel level, string fmt, params object[] args) {
            if (level == ConfidentialityLevel.minimum) Methods_NS.NSLog(fmt, args);
        }

        public virtual bool attributesPerformSelector(SEL sel, NSObject obj, PropagatingFlags propagateTo) { return false; }
        public virtual void attributesPerformSelector(SEL sel, int value, PropagatingFlags propagateTo) { }
        public virtual void attributesPerformSelector(SEL sel, bool value, PropagatingFlags propagateTo) { }
        public virtual void awakeFromNib() { }
        public virtual void controlTextDidChange(NSNotification notification) { }
        public virtual bool validateMenuItem(NSMenuItem item) { return true; }
        public virtual bool validateToolbarItem(NSToolbarItem item) { return true; }
        public virtual void setDelegate(NSObject d) { _delegate = d; }
        public virtual NSObject delegate_() { return _delegate; }
        public virtual NSObject initWithWindowNibName(NSString nibName) { return init(); }
        public virtual bool application_openFile(NSApplication app, NSString file) { return false; }
        public virtual NSObject initFromPropertyListRepresentation(NSDictionary dict) { return init(); }

        /// <summary>
        /// Calls the method a selector names on target (static methods of t when target is null).
        /// "a:b:c:" names the method a_b_c, or else the method a (first part only); among methods
        /// of that name the most-derived one (public or not) whose parameters accept the
        /// arguments is taken, first with all arguments, then with trailing nulls dropped, then
        /// padded with nulls. System.String arguments become
        /// NSString where the parameter wants one. Exceptions from the method pass through unwrapped.
        /// </summary>
        internal static object Perform(Type t, object target, SEL sel, object[] args) {
            if (args == null) args = new object[0];
            int min = args.Length;
            while (min > 0 && args[min - 1] == null) min--;
            List<int> counts = new List<int>();
            for (int n = args.Length; n >= min; n--) counts.Add(n);
            List<MethodInfo> methods = FindMethods(t, sel, target == null);
            object result;
            foreach (int n in counts)
                foreach (bool strict in new bool[] { true, false })
                    foreach (MethodInfo m in methods)
                        if (TryInvoke(m, target, args, n, strict, out result)) return result;
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length > args.Length && TryInvoke(m, target, args, m.GetParameters().Length, false, out result)) return result;
            throw new MissingMethodException(t.Name + " does not respond to selector " + sel.name);
        }

        /// <summary>
        /// Invokes m with the first n arguments (padded with nulls) when it takes n parameters
        /// that accept them; false when it does not fit. Strict allows no numeric or implicit
        /// conversions (only string to NSString), so exact overloads win.
        /// </summary>
        internal static bool TryInvoke(MethodBase m, object target, object[] args, int n, bool strict, out object result) {
            result = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length != n) return false;
            object[] callArgs = new object[n];
            for (int i = 0; i < n; i++) {
                callArgs[i] = ConvertArgument(i < args.Length ? args[i] : null, ps[i].ParameterType, strict);
                if (callArgs[i] == Unconvertible) return false;
            }
            result = Invoke(m, target, callArgs);
            return true;
        }

        /// <summary>Methods named after the joined selector, then after its first part, most-derived first.</summary>
        private static List<MethodInfo> FindMethods(Type t, SEL sel, bool isStatic) {
            string key = t.AssemblyQualifiedName + "|" + sel.name + "|" + isStatic;
            lock (methodCache) {
                List<MethodInfo> found;
                if (methodCache.TryGetValue(key, out found)) return found;
                string[] parts = sel.name.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                string joined = string.Join("_", parts);
                string first = parts.Length > 0 ? parts[0] : sel.name;
                int argc = sel.argumentCount();
                found = new List<MethodInfo>();
                BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
                foreach (string name in new string[] { joined, first }) {
                    for (Type c = t; c != null; c = c.BaseType)
                        foreach (MethodInfo m in c.GetMethods(flags))
                            if (m.Name == name && !m.ContainsGenericParameters && !found.Contains(m)
                                && (name == joined || m.GetParameters().Length == argc))
                                found.Add(m);
                }
                methodCache[key] = found;
                return found;
            }
        }

        private static MethodInfo MostDerived(Type t, string name, int parameterCount) {
            for (Type c = t; c != null; c = c.BaseType)
                foreach (MethodInfo m in c.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                    if (m.Name == name && m.GetParameters().Length == parameterCount) return m;
            return null;
        }

        private static object ConvertArgument(object arg, Type p, bool strict) {
            if (p.IsByRef) p = p.GetElementType();
            if (arg == null) return !p.IsValueType || Nullable.GetUnderlyingType(p) != null ? null : Unconvertible;
            if (p.IsInstanceOfType(arg)) return arg;
            if (arg is string && p.IsAssignableFrom(typeof(NSString))) return new NSString((string)arg);
            if (arg is NSString && p == typeof(string)) return ((NSString)arg).winString;
            if (strict) return Unconvertible;
            if (p.IsEnum && (arg is IConvertible)) return Enum.ToObject(p, arg);
            if (p.IsPrimitive && arg is IConvertible && arg.GetType().IsPrimitive) return System.Convert.ChangeType(arg, p);
            foreach (Type owner in new Type[] { p, arg.GetType() })
                foreach (MethodInfo op in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (op.Name == "op_Implicit" && op.ReturnType == p && op.GetParameters()[0].ParameterType.IsInstanceOfType(arg))
                        return op.Invoke(null, new object[] { arg });
            return Unconvertible;
        }

        private static object Invoke(MethodBase m, object target, object[] args) {
            try {
                return m.Invoke(target, args);
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
