/*
 * Backing-store kinds, each pinned to a fixed integer value.
 */
namespace NextStep {
    public enum NSBackingStoreType {
        NSBackingStoreRetained = 0, NSBackingStoreNonretained = 1, NSBackingStoreBuffered = 2
    }
}
