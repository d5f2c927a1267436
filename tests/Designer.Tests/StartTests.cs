/*
 * Checks what the single shared launch leaves behind: one untitled document with its window shown,
 * one inspector window, and no shown window overlapping the main menu. TestApp.Launch starts the
 * program only on its first call, so all three tests read the same recorded launch state.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NextStep;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    public class StartTests {
        [Fact]
        public void LaunchShowsInspectorAndOneUntitledDocumentFromTheStationery() {
            TestApp.Launch();
            NSArray documents = TestApp.launchedDocuments;
            Assert.Equal(1, documents.count());
            DesignerDocument document = (DesignerDocument)documents.objectAtIndex(0);
            Assert.StartsWith("Untitled", document.displayName().winString);
            Assert.True(TestApp.documentWindowShownAtLaunch);
            Assert.Equal(4, TestApp.launchedWindowController.tabView_.numberOfTabViewItems());
            Assert.True(TestApp.inspectorShownAtLaunch);
        }

        [Fact]
        public void ALaunchWithSavedControlsMakesOneInspector() {
            TestApp.Launch();
            // Exactly one window's form may be an InspectorsNib, even though Launch stored a saved
            // frame for the controls.
            Assert.Single(NSApplication.NSApp.windows().Cast<NSWindow>(), w => w.winForm is InspectorsNib);
        }

        [Fact]
        public void AtLaunchNoShownWindowMeetsTheMenuBar() {
            TestApp.Launch();
            // Requiring at least three shown windows keeps the loop below from passing with
            // nothing to check.
            Assert.True(TestApp.windowBoundsAtLaunch.Count >= 3);
            foreach (Rectangle bounds in TestApp.windowBoundsAtLaunch)
                Assert.False(bounds.IntersectsWith(TestApp.mainMenu.Bounds), bounds + " meets the menu bar");
        }
    }
}
