using System;
using System.Collections.Generic;
using System.Reflection;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Delivers notifications to observers. Observers (and handlers that are their own methods)
    /// and the objects they watch are held weakly (the code only removes observers from dealloc, which never
    /// runs), so an observer that is otherwise unreferenced stops receiving and is dropped.
    /// A null name or object when adding matches any name or object.
    /// </summary>
    public class NSNotificationCenter : NSObject {
        private class Observation {
            public WeakReference observer, watched;
            public MethodInfo observerMethod;
            public NotificationEvent handler;
            public NSString name;

            public bool isDead() { return !observer.IsAlive || (watched != null && !watched.IsAlive); }
        }

        private static NSNotificationCenter defaultCenter_;
        private readonly List<Observation> observations = new List<Observation>();

        public static NSNotificationCenter defaultCenter() { return defaultCenter_ ?? (defaultCenter_ = new NSNotificationCenter()); }

        public void addObserver(NSObject observer, NotificationEvent handler, NSString name, NSObject obj) {
            Observation o = new Observation { observer = new WeakReference(observer), name = name };
            if (ReferenceEquals(handler.Target, observer)) o.observerMethod = handler.Method;
            else o.handler = handler;
            if (obj != null) o.watched = new WeakReference(obj);
            lock (observations) observations.Add(o);
        }

        public void removeObserver(NSObject observer) {
            lock (observations) observations.RemoveAll(o => o.isDead() || ReferenceEquals(o.observer.Target, observer));
        }

        /// <summary>Calls, in the order they were added, every live observer whose name and object match.</summary>
        public void postNotificationName(NSString name, NSObject obj) {
            NSNotification notification = new NSNotification(name, obj, null);
            List<NotificationEvent> handlers = new List<NotificationEvent>();
            lock (observations) {
                observations.RemoveAll(o => o.isDead());
                foreach (Observation o in observations) {
                    if ((o.name != null && !o.name.Equals(name)) || (o.watched != null && !ReferenceEquals(o.watched.Target, obj))) continue;
                    object target = o.observer.Target;
                    if (target != null) handlers.Add(o.handler ?? (NotificationEvent)Delegate.CreateDelegate(typeof(NotificationEvent), target, o.observerMethod));
                }
            }
            foreach (NotificationEvent handler in handlers) handler(notification);
        }
    }
}
