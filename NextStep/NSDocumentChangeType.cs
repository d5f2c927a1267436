/*
 * Kinds of change that NSDocument.updateChangeCount applies to a document's change count.
 */
namespace NextStep {
    public enum NSDocumentChangeType {
        /// <summary>
        /// Done adds one, Undone subtracts one and Cleared sets it to zero; any nonzero count marks
        /// the document edited.
        /// </summary>
        NSChangeDone = 0, NSChangeUndone = 1, NSChangeCleared = 2
    }
}
