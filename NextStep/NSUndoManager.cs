using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// Undo and redo stacks of groups of recorded invocations. A group opens at the first
    /// registration (or setActionName) and closes when the application goes idle after the
    /// current event (Application.Idle), or when undo()/redo() runs; so each
    /// user action is one undo step. While undoing, registrations go to the redo stack, and while
    /// redoing to the undo stack, as in Cocoa. A group's invocations run last-registered first.
    /// </summary>
    public class NSUndoManager : NSObject {
        private class Invocation {
            public object target;
            public MethodBase method;
            public SEL selector;
            public object[] args;
        }

        private class Group {
            public List<Invocation> invocations = new List<Invocation>();
            public NSString actionName = Constants_NS.EmptyString;
        }

        private readonly List<Group> undoStack = new List<Group>();
        private readonly List<Group> redoStack = new List<Group>();
        private Group openGroup;
        private Group replayGroup;
        private bool undoing, redoing, closeOnIdle;

        /// <summary>
        /// Records an undo step that calls again the method that is calling this one, on target,
        /// with args (the old values).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void prepareWithInvocationTarget(NSObject target, params object[] args) {
            record(new Invocation { target = target, method = callingMethod(), args = args ?? new object[0] });
        }

        /// <summary>Records an undo step that sends sel to target with args.</summary>
        public void prepareWithInvocationTarget_Manual(NSObject target, SEL sel, params object[] args) {
            record(new Invocation { target = target, selector = sel, args = args ?? new object[0] });
        }

        public void setActionName(NSString s) { currentGroup().actionName = s ?? Constants_NS.EmptyString; }

        public void removeAllActions() {
            undoStack.Clear();
            redoStack.Clear();
            openGroup = null;
        }

        public bool canUndo() { return undoGroup() != null; }
        public bool canRedo() { return redoStack.Count > 0; }
        public bool isUndoing() { return undoing; }
        public bool isRedoing() { return redoing; }
        public NSString undoActionName() { return canUndo() ? undoGroup().actionName : Constants_NS.EmptyString; }
        public NSString redoActionName() { return canRedo() ? redoStack[redoStack.Count - 1].actionName : Constants_NS.EmptyString; }

        /// <summary>Undoes the last group; what it registers becomes the redo step.</summary>
        public void undo() {
            closeGroup();
            if (!canUndo()) return;
            undoing = true;
            try {
                replay(undoStack, redoStack);
            } finally {
                undoing = false;
            }
            NSNotificationCenter.defaultCenter().postNotificationName(ns("NSUndoManagerDidUndoChangeNotification"), this);
        }

        /// <summary>Redoes the last undone group; what it registers becomes the undo step again.</summary>
        public void redo() {
            closeGroup();
            if (!canRedo()) return;
            redoing = true;
            try {
                replay(redoStack, undoStack);
            } finally {
                redoing = false;
            }
            NSNotificationCenter.defaultCenter().postNotificationName(ns("NSUndoManagerDidRedoChangeNotification"), this);
        }

        private Group undoGroup() {
            if (openGroup != null && openGroup.invocations.Count > 0) return openGroup;
            return undoStack.Count > 0 ? undoStack[undoStack.Count - 1] : null;
        }

        private void replay(List<Group> from, List<Group> to) {
            Group group = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            replayGroup = new Group { actionName = group.actionName };
            try {
                for (int i = group.invocations.Count - 1; i >= 0; i--) invoke(group.invocations[i]);
            } finally {
                if (replayGroup.invocations.Count > 0) to.Add(replayGroup);
                replayGroup = null;
            }
        }

        private static void invoke(Invocation inv) {
            object result;
            if (inv.target == null) return;
            Type type = inv.target.GetType();
            if (inv.selector != null) {
                NSObject.Perform(type, inv.target, inv.selector, inv.args);
            } else if (!inv.method.DeclaringType.IsAssignableFrom(type)
                || !NSObject.TryInvoke(inv.method, inv.target, inv.args, inv.method.GetParameters().Length, false, out result)) {
                NSObject.Perform(type, inv.target, new SEL(inv.method.Name), inv.args);
            }
        }

        private void record(Invocation inv) {
            if (!undoing && !redoing) redoStack.Clear();
            currentGroup().invocations.Add(inv);
        }

        /// <summary>The group registrations go to now, opened if needed.</summary>
        private Group currentGroup() {
            if (replayGroup != null) return replayGroup;
            if (openGroup == null) {
                openGroup = new Group();
                if (!closeOnIdle) {
                    closeOnIdle = true;
                    Application.Idle += closeAtIdle;
                }
            }
            return openGroup;
        }

        private void closeAtIdle(object sender, EventArgs e) {
            Application.Idle -= closeAtIdle;
            closeOnIdle = false;
            closeGroup();
        }

        /// <summary>Files the open group as an undo step and tells observers (the document counts a change).</summary>
        private void closeGroup() {
            Group closed = openGroup;
            openGroup = null;
            if (closed != null && closed.invocations.Count > 0) {
                undoStack.Add(closed);
                NSNotificationCenter.defaultCenter().postNotificationName(ns("NSUndoManagerDidCloseUndoGroupNotification"), this);
            }
        }

        /// <summary>The first method on the stack outside this class: the one registering the undo.</summary>
        private static MethodBase callingMethod() {
            foreach (StackFrame frame in new StackTrace(1, false).GetFrames()) {
                MethodBase m = frame.GetMethod();
                if (m.DeclaringType != typeof(NSUndoManager)) return m;
            }
            return null;
        }
    }
}
