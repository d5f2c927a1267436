/*
 * Save kinds numbered: plain save 0, save-as 1, save-to 2.
 */
namespace NextStep {
    public enum NSSaveOperationType {
        NSSaveOperation = 0, NSSaveAsOperation = 1, NSSaveToOperation = 2
    }
}
