/*
 * Routes mouse and key events along a linked chain of responders. Each default handler passes the
 * event to nextResponder(), so an event climbs until a subclass override handles it, or is dropped
 * where the chain ends in null. The undo manager lookup climbs the same chain. Responders decline
 * first-responder status by default but agree to become or resign it when asked.
 */
using System;

namespace NextStep {
    /// <summary>
    /// Base of the responder chain. Unhandled events and undoManager() go to nextResponder().
    /// </summary>
    public class NSResponder : NSObject {
        /// <summary>
        /// Null ends the chain; the handlers read the link through nextResponder(), so an override
        /// of that method can supply a different link.
        /// </summary>
        protected NSResponder _nextResponder;

        public virtual NSResponder nextResponder() { return _nextResponder; }
        public virtual void setNextResponder(NSResponder aResponder) { _nextResponder = aResponder; }

        public virtual void mouseDown(NSEvent theEvent) { if (nextResponder() != null) nextResponder().mouseDown(theEvent); }
        public virtual void mouseDragged(NSEvent theEvent) { if (nextResponder() != null) nextResponder().mouseDragged(theEvent); }
        public virtual void mouseUp(NSEvent theEvent) { if (nextResponder() != null) nextResponder().mouseUp(theEvent); }
        public virtual void mouseMoved(NSEvent theEvent) { if (nextResponder() != null) nextResponder().mouseMoved(theEvent); }
        public virtual void rightMouseDown(NSEvent theEvent) { if (nextResponder() != null) nextResponder().rightMouseDown(theEvent); }
        public virtual void rightMouseUp(NSEvent theEvent) { if (nextResponder() != null) nextResponder().rightMouseUp(theEvent); }
        public virtual void keyDown(NSEvent theEvent) { if (nextResponder() != null) nextResponder().keyDown(theEvent); }
        public virtual void keyUp(NSEvent theEvent) { if (nextResponder() != null) nextResponder().keyUp(theEvent); }
        public virtual void flagsChanged(NSEvent theEvent) { if (nextResponder() != null) nextResponder().flagsChanged(theEvent); }

        public virtual bool acceptsFirstResponder() { return false; }
        public virtual bool becomeFirstResponder() { return true; }
        public virtual bool resignFirstResponder() { return true; }

        /// <summary>
        /// Returns whatever the first override up the chain returns; null when no responder
        /// overrides this before the chain ends.
        /// </summary>
        public virtual NSUndoManager undoManager() { return nextResponder() != null ? nextResponder().undoManager() : null; }
    }
}
