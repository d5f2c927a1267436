/*
 * Lists where a cell's image sits relative to its title, each with a fixed integer value.
 */
namespace NextStep {
    public enum NSCellImagePosition { NSNoImage = 0, NSImageOnly = 1, NSImageLeft = 2, NSImageRight = 3, NSImageBelow = 4, NSImageAbove = 5, NSImageOverlaps = 6 }
}
