using System.Windows.Forms;
using NextStep;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    public class StartTests {
        [Fact]
        public void LaunchShowsInspectorAndOneUntitledDocumentFromTheStationery() {
            DesignerApplicationController controller = TestApp.Launch();
            NSArray documents = controller.documents();
            Assert.True(documents.count() >= 1);
            DesignerDocument document = (DesignerDocument)documents.objectAtIndex(0);
            Assert.StartsWith("Untitled", document.displayName().winString);
            DesignerDocumentWindowController windowController = (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(0);
            Assert.True(windowController.window().isVisible());
            Assert.Equal(4, windowController.tabView_.numberOfTabViewItems());
            Assert.True(DesignerInspectorController.sharedInspectorController().window().isVisible());
        }
    }
}
