/*
 * Pagination choices numbered automatic 0, fit 1 and clip 2.
 */
namespace NextStep {
    public enum NSPrintingPaginationMode {
        NSPrintingPaginationModeAutomatic = 0, NSPrintingPaginationModeFit = 1, NSPrintingPaginationModeClip = 2
    }
}
