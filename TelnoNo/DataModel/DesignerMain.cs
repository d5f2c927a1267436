using System;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The program's start, as Cocoa's: NSApp is a DesignerApplication, the application controller
    /// is the shared document controller and NSApp's delegate, and the message loop runs on the
    /// main menu's form. A .hof path on the command line is opened instead of an untitled document.
    /// </summary>
    public static class DesignerMain
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            NSApplication.NSApp = new DesignerApplication();
            MainMenuNib mainMenuForm = new MainMenuNib();
            DesignerApplicationController controller = new DesignerApplicationController(mainMenuForm);
            // The menu bar's form is built first: the inspector and the controls, which init
            // loads, take their default places below it.
            mainMenuForm.initialize(controller);
            controller.init();
            NSApplication.NSApp.setDelegate(controller);
            NSApplication.NSApp.run(mainMenuForm, args.Length > 0 ? System.IO.Path.GetFullPath(args[0]) : null);
        }
    }
}
