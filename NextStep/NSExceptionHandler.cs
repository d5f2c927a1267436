namespace NextStep {
    /// <summary>The exception-handling settings; the mask says which exceptions are to be handled (logged).</summary>
    public class NSExceptionHandler : NSObject {
        private static NSExceptionHandler defaultHandler;
        private int _mask;

        public static NSExceptionHandler defaultExceptionHandler() { return defaultHandler ?? (defaultHandler = new NSExceptionHandler()); }
        public void setExceptionHandlingMask(int mask) { _mask = mask; }
        public int exceptionHandlingMask() { return _mask; }
    }
}
