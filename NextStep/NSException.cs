using System;

namespace NextStep {
    /// <summary>
    /// A named exception with a reason. raise throws it wrapped in a System.Exception
    /// (NSException.Raised), which is what the code's handlers catch.
    /// </summary>
    public class NSException : NSObject {
        private NSString _name, _reason;
        private Exception _cause;

        public NSException(NSString name, NSString reason) {
            _name = name;
            _reason = reason;
        }

        /// <summary>The System.Exception that carries an NSException through .NET's handlers.</summary>
        public class Raised : Exception {
            public readonly NSException exception;

            public Raised(NSException exception) : base(exception._name + ": " + exception._reason) {
                this.exception = exception;
                exception._cause = this;
            }
        }

        /// <summary>Throws an NSException named name; fmt is a .NET composite format.</summary>
        public static void raise(NSString name, string fmt, params object[] args) {
            throw new Raised(new NSException(name, ns(args == null || args.Length == 0 ? fmt : string.Format(fmt, args))));
        }

        /// <summary>The NSException an exception carries, or a new one describing it.</summary>
        public static NSException exceptionWithException(Exception e) {
            if (e is Raised) return ((Raised)e).exception;
            NSException exception = new NSException(ns(e == null ? "NSException" : e.GetType().Name), ns(e == null ? "" : e.Message));
            exception._cause = e;
            return exception;
        }

        public NSString name() { return _name; }
        public NSString reason() { return _reason; }

        public override NSString description() { return ns(_name + ": " + _reason); }

        /// <summary>Logs the name, reason and the stack where the exception was thrown.</summary>
        public void printStackTrace() {
            Methods_NS.NSLog("{0}: {1}\n{2}", _name, _reason, _cause != null ? _cause.ToString() : Environment.StackTrace);
        }
    }
}
