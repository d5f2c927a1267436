using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NextStep;
using TelnoNo.DataModel;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Designer.Tests.ByClassName", "Designer.Tests")]

namespace Designer.Tests {
    /// <summary>The test classes share one running program, so they run in one fixed order: by name.</summary>
    public class ByClassName : ITestCollectionOrderer {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections) {
            return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
        }
    }

    /// <summary>
    /// Starts the program once per test run as DesignerMain does, but sends the launch callbacks
    /// itself instead of running the message loop. The user defaults live in a folder of the run's
    /// own, and the New Document dialog is turned off so the launch opens the default stationery.
    /// </summary>
    public static class TestApp {
        public static DesignerApplicationController controller;
        public static MainMenuNib mainMenu;
        /// <summary>What the launch left, seen right after it: the documents, and whether the inspector showed.</summary>
        public static NSArray launchedDocuments;
        public static bool inspectorShownAtLaunch, documentWindowShownAtLaunch;
        public static DesignerDocumentWindowController launchedWindowController;
        /// <summary>The bounds of every window shown right after the launch.</summary>
        public static List<Rectangle> windowBoundsAtLaunch = new List<Rectangle>();

        public static DesignerApplicationController Launch() {
            if (controller != null) return controller;
            string config = TempPath("");
            Directory.CreateDirectory(config);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            Environment.SetEnvironmentVariable("DESIGNER_REGISTRATION_URL", LicenceServerStandIn.Start());
            NSUserDefaults.standardUserDefaults().setBool(false, Constants_DI.ShowNewDocumentDialogKey);
            // A frame the controls were left at, below the menu bar and away from their default place.
            NSUserDefaults.standardUserDefaults().setObject((NSString)"894 143 326 658", (NSString)"NSWindow Frame Controls");
            NSApplication.NSApp = new DesignerApplication();
            mainMenu = new MainMenuNib();
            controller = new DesignerApplicationController(mainMenu);
            mainMenu.initialize(controller);
            controller.init();
            NSApplication.NSApp.setDelegate(controller);
            mainMenu.Show();
            controller.applicationWillFinishLaunching(null);
            controller.applicationOpenUntitledFile(NSApplication.NSApp);
            controller.applicationDidFinishLaunching(null);
            Application.DoEvents();
            launchedDocuments = NSArray.arrayWithArray(controller.documents());
            inspectorShownAtLaunch = DesignerInspectorController.sharedInspectorController().window().isVisible();
            launchedWindowController = (DesignerDocumentWindowController)((DesignerDocument)launchedDocuments.objectAtIndex(0)).windowControllers().objectAtIndex(0);
            documentWindowShownAtLaunch = launchedWindowController.window().isVisible();
            foreach (NSWindow window in NSApplication.NSApp.windows())
                if (window.isVisible()) windowBoundsAtLaunch.Add(window.winForm.Bounds);
            // The tests click in design windows at the screen's middle and right, so the inspector
            // and the controls then stand at its top left.
            DesignerInspectorController.sharedInspectorController().window().winForm.Location = Point.Empty;
            DesignerBannersController.sharedBannersController().window().winForm.Location = Point.Empty;
            return controller;
        }

        /// <summary>A new path in the temporary folder: designer-tests-, a fresh number, then the suffix.</summary>
        public static string TempPath(string suffix) {
            return Path.Combine(Path.GetTempPath(), "designer-tests-" + Guid.NewGuid().ToString("N") + suffix);
        }

        /// <summary>Runs xdotool on the test display with the words given, pumping events until it ends.</summary>
        public static void Xdo(string args) {
            Process p = Process.Start(new ProcessStartInfo("sh", "-c \"xdotool " + args + "\"") { UseShellExecute = false });
            while (!p.HasExited) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
            for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(5); }
        }

        /// <summary>A new untitled document from the default stationery, with its window.</summary>
        public static DesignerDocument NewDocument() {
            Launch();
            DesignerDocument document = DesignerNewDocumentManager.openNewFile();
            document.setFileName(DesignerOpenFilesList.untitiledFileName());
            document.documentData().finishOpeningAndNeedsDisplay(true);
            Application.DoEvents();
            return document;
        }
    }
}
