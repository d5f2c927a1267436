/*
 * Kinds of cell content, none, text or image, as fixed integers.
 */
namespace NextStep {
    public enum NSCellType { NSNullCellType = 0, NSTextCellType = 1, NSImageCellType = 2 }
}
