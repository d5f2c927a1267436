/*
 * Builds the Preferences panel for a DesignerPreferencesController. It creates the snap, licence,
 * registration, registration-client and stationery objects, then fills three tab pages, each with
 * two 380-pixel columns, and wires each control's target and action to the owner or to one of
 * those objects. The registration fields carry a char tag naming the value they edit, and they
 * share one action and delegate on the registration controller. Two sheet forms are built here and
 * handed to that controller as windows. The objects are cross-linked, the first tab is selected,
 * and the objects behind the pages are listed in freezeDried.
 */
using System.Drawing;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The Preferences nib: a window with the Preferences, Templates (stationery) and Registration
    /// tabs, the snap, saturation, licence, registration and stationery objects behind them, and
    /// the registration controller's password and secrets sheets.
    /// </summary>
    public class PreferencesNib : NibForm
    {
        /// <summary>
        /// Each tab page holds two columns of this width, and each column panel is PageHeight tall.
        /// </summary>
        private const int ColumnWidth = 380, PageHeight = 400;

        public override void initialize(object parentController)
        {
            DesignerPreferencesController owner = (DesignerPreferencesController)parentController;
            DesignerSnapManager snap = (DesignerSnapManager)new DesignerSnapManager().init();
            DesignerLicensesManager licenses = (DesignerLicensesManager)new DesignerLicensesManager().init();
            DesignerRegistrationController reg = (DesignerRegistrationController)new DesignerRegistrationController().init();
            DesignerRegistrationClientManager client = (DesignerRegistrationClientManager)new DesignerRegistrationClientManager().init();
            DesignerStationeryManager stationery = (DesignerStationeryManager)new DesignerStationeryManager().init();
            // The shared preferences are read here only to set the starting state of controls the
            // owner keeps no outlet for.
            DesignerPreferences preferences = DesignerPreferences.sharedPreferences();
            // Two columns plus four margins: 2 × 380 + 4 × 8 = 792 pixels wide.
            NibLayout layout = new NibLayout(this, 2 * ColumnWidth + 4 * NibLayout.Margin);
            Text = "Preferences";
            isAlwaysAlive = true;
            NSWindow window = new NSPanel(this, owner);

            // The tab view is the outer layout's only row: it starts at y 8 and is 426 tall, so y
            // ends at 438.
            NSTabView tabs = layout.tabView(PageHeight + 26, (string)Constants_DI.DesignerPreferencesKey, (string)Constants_DI.DesignerTemplatesKey, (string)Constants_DI.DesignerRegistrationKey);
            owner.preferencesTabView = tabs;
            // The indexes follow the order of the identifiers passed to tabView: Preferences, then
            // Templates, then Registration.
            owner.tabForPreferences = tabs.tabViewItemAtIndex(0);
            owner.tabForStationery = tabs.tabViewItemAtIndex(1);
            owner.tabForLicense = tabs.tabViewItemAtIndex(2);
            // Only the visible text changes; the page keeps the Templates key as its identifier.
            owner.tabForStationery.tabPage.Text = "Stationery";

            // Each column gets its own layout, so the left and right rows count their y
            // independently from 8.
            NibLayout left = column(owner.tabForPreferences.tabPage, 0), right = column(owner.tabForPreferences.tabPage, ColumnWidth);
            owner.autoHideCheckbox = left.checkbox("Auto-hide inspector and controls", owner, owner.autoHideCheckboxAction);
            owner.windowSnapCheckbox = left.checkbox("Window snap", owner, owner.windowSnapCheckboxAction);
            owner.autoTileWindowsCheckbox = left.checkbox("Auto tile windows", owner, owner.autoTileWindowsCheckboxAction);
            owner.newDimensionsAreVisibleCheckbox = left.checkbox("New dimensions are visible", owner, owner.newDimensionsAreVisibleCheckboxAction);
            // These checkboxes are not kept as outlets, so their state is set once here and later
            // changes reach the owner only through their actions.
            left.checkbox("Use Aqua window style", owner, owner.useAquaWindowStyleCheckboxAction).setState(preferences.useAquaWindowStyle());
            left.checkbox("Elements are named mathematically", owner, owner.elementsAreNamedMathematicallyCheckboxAction).setState(preferences.elementsAreNamedMathematically());
            left.checkbox("Experimental 3D rendering", owner, owner.experimental3DRenderingCheckboxAction).setState(preferences.experimental3DRendering());
            left.checkbox("Authoring mode", owner, owner.authoringModeCheckboxAction).setState(preferences.enabledForAuthoring());
            owner.ownerNameTextField = left.textField("Owner name", owner, owner.ownerNameTextFieldAction);
            // The colour wells, like the checkboxes above, start from the shared preferences and
            // are not kept.
            left.colorWell("Ruler colour", owner, owner.rulerColorWellAction).setColor(preferences.rulerColor());
            left.colorWell("Ruler ticks colour", owner, owner.rulerTicksColorWellAction).setColor(preferences.rulerTicksColor());
            owner.uninstallButtonEnableCheckbox = left.checkbox("Enable uninstall", owner, owner.uninstallButtonEnableCheckboxAction);
            owner.uninstallButton = left.button("Uninstall", owner, owner.uninstallButtonAction);
            owner.uninstallErrorTextField = left.label("");

            // The slider runs from 0 to 432, and NibLayout starts its value at the minimum.
            owner.distanceToDimensionLineSlider = right.slider("Distance to dimension line", 0, 432, owner, owner.distanceToDimensionLineSliderAction);
            // An empty label is not null, so place still reserves the 150-pixel label column and
            // the field lines up with the slider's track; the null action leaves it unwired.
            owner.distanceToDimensionLineTextField = right.textField("", null, null);
            owner.distanceToDimensionLineTextField.setEditable(false);
            owner.listItemColorSaturationSlider = right.slider("List colour saturation", 0, 10, owner, owner.listItemColorSaturationSliderAction);
            // The saturation view is given a 40-pixel row, which advances y by 44.
            DesignerSaturationView saturation = right.view(new DesignerSaturationView(NSView.CreatePanel(), null), 40);
            // It is initialised only after view() has placed it, with its own frame.
            saturation.initWithFrame(saturation.frame());
            owner.saturationView = saturation;
            // The object-snap controls target the snap manager, not the owner, and the owner
            // reaches them through objectSnapManager.
            snap.objectSnapCheckbox = right.checkbox("Object snap", snap, snap.objectSnapCheckboxAction);
            snap.objectSnapColorWell = right.colorWell("Object snap colour", snap, snap.objectSnapColorWellAction);
            snap.objectSnapSlider = right.slider("Object snap radius", 0, 30, snap, snap.objectSnapSliderAction);
            snap.objectSnapTextField = right.textField("", snap, snap.objectSnapTextFieldAction);
            owner.objectSnapManager = snap;

            left = column(owner.tabForStationery.tabPage, 0);
            right = column(owner.tabForStationery.tabPage, ColumnWidth);
            // The list is PageHeight − 50 = 350 tall, ending at y 362, so the Refresh row ends at
            // 388, inside the 400-pixel column.
            DesignerFileView outline = new DesignerFileView(left.place(new DataGrid(), null, PageHeight - 50), null);
            // The Default column comes first: DesignerFileView ticks a row's checkbox for a click in column 0.
            outline.addTableColumn(new NSTableColumn((string)Constants_DI.DefaultColumnIdentifier, (string)Constants_DI.DefaultColumnIdentifier, 60));
            outline.addTableColumn(new NSTableColumn("Stationery File", "Stationery File", 280));
            // The stationery manager supplies the rows and handles the list's delegate calls, and
            // it also keeps the list as its outline view.
            outline.setDataSource(stationery);
            outline.setDelegate(stationery);
            stationery.outlineView = outline;
            left.button("Refresh", stationery, stationery.refreshButtonAction);
            owner.opensLastSavedFileOnRelaunchButton = right.checkbox("Open the last saved file on relaunch", owner, owner.opensLastSavedFileOnRelaunchButtonAction);
            stationery.alwaysShowNewDocumentDialogCheckbox = right.checkbox("Always show the New Document dialog", stationery, stationery.alwaysShowNewDocumentDialogCheckboxAction);
            stationery.enableApplierCheckbox = right.checkbox("Enable applying stationery", stationery, stationery.enableApplierCheckboxAction);
            stationery.applyToFileButton = right.button("Apply to file", stationery, stationery.applyToFileButtonAction);
            stationery.applierExplanationTextField = right.label("");
            stationery.enableStationeryFactoryResetCheckbox = right.checkbox("Enable factory reset", stationery, stationery.enableFactoryResetCheckboxAction);
            stationery.stationeryFactoryResetButton = right.button("Factory reset", stationery, stationery.factoryResetButtonAction);
            stationery.stationeryFactoryClearButton = right.button("Factory clear", stationery, stationery.factoryClearButtonAction);
            stationery.preferencesController = owner;

            left = column(owner.tabForLicense.tabPage, 0);
            right = column(owner.tabForLicense.tabPage, ColumnWidth);
            // The registration code has a field tag but is built by textField with a label the
            // code does not recolour, unlike the fields below.
            reg.registrationCodeTextField = field(left.textField("Registration code", null, null), 'R', reg);
            // The distribution code gets no tag, target or delegate and is read-only, so it only
            // displays a value.
            reg.distributionCodeTextField = left.textField("Distribution code", null, null);
            reg.distributionCodeTextField.setEditable(false);
            // labelled hands back the caption through out, so the controller can recolour each
            // field's label, while the returned box is wrapped and tagged.
            reg.computerNameTextField = field(new NSTextField(labelled(left, "Computer name", new TextBox(), out reg.computerNameLabel), null), 'H', reg);
            reg.firstNameTextField = field(new NSTextField(labelled(left, "First name", new TextBox(), out reg.firstNameLabel), null), 'f', reg);
            reg.lastNameTextField = field(new NSTextField(labelled(left, "Last name", new TextBox(), out reg.lastNameLabel), null), 'l', reg);
            reg.addressOneTextField = field(new NSTextField(labelled(left, "Address", new TextBox(), out reg.addressOneLabel), null), '1', reg);
            reg.addressTwoTextField = field(new NSTextField(labelled(left, "Address (line 2)", new TextBox(), out reg.addressTwoLabel), null), '2', reg);
            reg.cityTextField = field(new NSTextField(labelled(left, "City", new TextBox(), out reg.cityLabel), null), 'c', reg);
            reg.stateTextField = field(new NSTextField(labelled(left, "State", new TextBox(), out reg.stateLabel), null), 's', reg);
            reg.zipTextField = field(new NSTextField(labelled(left, "Zip", new TextBox(), out reg.zipLabel), null), 'z', reg);
            reg.phoneTextField = field(new NSTextField(labelled(left, "Phone", new TextBox(), out reg.phoneLabel), null), 't', reg);
            // The pop-ups get the same char tags as the text fields but send
            // registrationPopUpAction instead of the text-field action.
            reg.countryPopUpButton = popup(labelled(right, "Country", new ComboBox(), out reg.countryLabel), 'C', reg);
            reg.emailTextField = field(new NSTextField(labelled(right, "Email", new TextBox(), out reg.emailLabel), null), 'E', reg);
            // field is generic, so the secure field keeps its NSSecureTextField type and needs no
            // cast for the outlet.
            reg.passwordTextField = field(new NSSecureTextField(labelled(right, "Password", new TextBox { UseSystemPasswordChar = true }, out reg.passwordLabel), null), 'P', reg);
            reg.secretQuestionPopUpButton = popup(labelled(right, "Secret question", new ComboBox(), out reg.secretQuestionLabel), 'Q', reg);
            reg.secretAnswerTextField = field(new NSTextField(labelled(right, "Secret answer", new TextBox(), out reg.secretAnswerLabel), null), 'A', reg);
            reg.meansOfContactPopUpButton = popup(labelled(right, "Means of contact", new ComboBox(), out reg.meansOfContactLabel), 'M', reg);
            reg.okayToContactServerCheckbox = right.checkbox("Okay to contact the server", reg, reg.okayToContactServerCheckboxAction);
            reg.alterSecurityInformationButton = right.button("Alter security information", reg, reg.alterSecurityInformationButtonAction);
            // Submit targets the registration client manager, not the registration controller that
            // keeps the button.
            reg.submitButton = right.button("Submit", client, client.submitButtonAction);
            reg.noticeTextField = right.label("");
            reg.busySignalIndicator = right.progress();
            PasswordSheet passwordSheet = new PasswordSheet();
            // Each sheet fills the registration controller's outlets in its own initialize before
            // it is wrapped in a window.
            passwordSheet.initialize(reg);
            reg.passwordEntrySheet = new NSWindow(passwordSheet, null);
            SecretsSheet secretsSheet = new SecretsSheet();
            secretsSheet.initialize(reg);
            reg.secretsEntrySheet = new NSWindow(secretsSheet, null);
            // The registration controller and client manager are linked to each other and to the
            // same licences manager, so both work on one licence state.
            reg.preferencesPanel = window;
            reg.clientManager = client;
            reg.preferencesController = owner;
            reg.licensesManager = licenses;
            client.registrationController = reg;
            client.licensesManager = licenses;

            // The owner holds the licence, registration and stationery objects; the snap manager
            // was linked earlier.
            owner.licensesManager_ = licenses;
            owner.registrationController_ = reg;
            owner.stationeryManager_ = stationery;
            // Shows the Preferences page first, whichever page the tab view started on.
            tabs.selectTabViewItemAtIndex(0);
            // The saturation view is listed with the managers; the owner, the window and the
            // sheets are not.
            freezeDried.AddRange(new object[] { snap, saturation, licenses, reg, client, stationery });
            // The height is the outer layout's y plus a margin: 438 + 8 = 446.
            ClientSize = new Size(2 * ColumnWidth + 4 * NibLayout.Margin, layout.y + NibLayout.Margin);
            placeBelowMenuBar(Screen.PrimaryScreen.WorkingArea.Left);
        }

        /// <summary>A column of a tab page, laid out on its own.</summary>
        private static NibLayout column(TabPage page, int x)
        {
            // Each column panel starts at the top of the page, at x 0 or 380, and is 380 wide and
            // 400 tall.
            Panel panel = new Panel { Location = new Point(x, 0), Size = new Size(ColumnWidth, PageHeight) };
            // AutoScroll lets the page scroll when a column is taller than the page's client area.
            page.AutoScroll = true;
            page.Controls.Add(panel);
            return new NibLayout(panel, ColumnWidth);
        }

        /// <summary>Puts control on the next row after a label the code recolours.</summary>
        private static T labelled<T>(NibLayout layout, string text, T control, out NSTextField label) where T : Control
        {
            // The caption is placed as a full row, with no label, so it is 364 wide and advances y
            // by 26 before it is split.
            TextBox caption = layout.place(new TextBox { ReadOnly = true, BorderStyle = BorderStyle.None, BackColor = SystemColors.Control, Text = text }, null, 20);
            // The control takes the caption's row past the label column: at x 8 + 150 = 158 and
            // 364 − 150 = 214 wide.
            control.Bounds = new Rectangle(caption.Left + NibLayout.LabelWidth, caption.Top, caption.Width - NibLayout.LabelWidth, 20);
            // The caption is then cut back to 146 pixels so it does not overlap the control.
            caption.Width = NibLayout.LabelWidth - 4;
            // caption.Parent is the column panel that place added the caption to, so the control
            // goes into the same panel.
            caption.Parent.Controls.Add(control);
            label = new NSTextField(caption, null);
            return control;
        }

        /// <summary>
        /// A registration form field: its tag says which registrant value it edits, and the
        /// controller gets its action and, as delegate, every change (controlTextDidChange).
        /// </summary>
        private static T field<T>(T textField, char tag, DesignerRegistrationController reg) where T : NSTextField
        {
            // The box's Tag holds the char as an int, so 'R' is stored as 82, and a lower-case tag
            // such as 'p' differs from 'P'.
            textField.textBox.Tag = (int)tag;
            textField.setTarget(reg);
            textField.setAction(reg.registrationTextFieldAction);
            // As delegate, the controller hears each edit through controlTextDidChange as well as
            // the action.
            textField.setDelegate(reg);
            return textField;
        }

        private static NSPopUpButton popup(ComboBox box, char tag, DesignerRegistrationController reg)
        {
            // The combo box was already placed by labelled, so the pop-up only wraps it.
            NSPopUpButton popUp = new NSPopUpButton(box, null);
            popUp.setTag(tag);
            popUp.setTarget(reg);
            popUp.setAction(reg.registrationPopUpAction);
            return popUp;
        }

        /// <summary>
        /// A sheet's small form; it stays alive between uses and ends only through its buttons,
        /// whose tags are the sheet's return codes.
        /// </summary>
        private abstract class Sheet : Form, INibCodeSheet
        {
            protected NibLayout layout;

            protected Sheet()
            {
                // The layout is made in the constructor, so it exists before a subclass's
                // initialize adds rows.
                layout = new NibLayout(this, 380);
                FormBorderStyle = FormBorderStyle.FixedDialog;
                // With no control box, the title bar offers no close button.
                ControlBox = false;
                ShowInTaskbar = false;
            }

            public abstract void initialize(object parentController);
            /// <summary>
            /// Unlike NibForm, a sheet reports IsAlwaysAlive as always true, with no field to
            /// change it.
            /// </summary>
            public FormInfo formInfo { get { FormInfo info; info.IsAlwaysAlive = true; return info; } }

            protected void button(string title, char tag, DesignerRegistrationController reg, IBActionEvent action)
            {
                // All the buttons of a sheet share one action, so the tag set here is the only way
                // that action can tell which button was pressed.
                layout.button(title, reg, action).setTag(tag);
            }
        }

        /// <summary>Asks for the current password before the security information can change.</summary>
        private class PasswordSheet : Sheet
        {
            public override void initialize(object parentController)
            {
                DesignerRegistrationController reg = (DesignerRegistrationController)parentController;
                Text = "Alter Security Information";
                layout.label("Enter your current password to change your security information.");
                // The current password uses tag 'p', apart from the new password's 'P' on the
                // Registration page.
                reg.oldPasswordTextField = field(layout.secureTextField("Current password", null, null), 'p', reg);
                // Change, Forgot password and Cancel use the tags 'S', 'N' and 'C'.
                button("Change", 'S', reg, reg.passwordSheetButtonAction);
                button("Forgot password", 'N', reg, reg.passwordSheetButtonAction);
                button("Cancel", 'C', reg, reg.passwordSheetButtonAction);
                // The prompt ends at 34, the password field at 60, and the three buttons at 86,
                // 112 and 138, so the height is 146.
                ClientSize = new Size(380, layout.y + NibLayout.Margin);
            }
        }

        /// <summary>Asks the secret question so that a new password can be issued.</summary>
        private class SecretsSheet : Sheet
        {
            public override void initialize(object parentController)
            {
                DesignerRegistrationController reg = (DesignerRegistrationController)parentController;
                Text = "Issue New Password";
                reg.secretQuestionTextField = layout.textField("Secret question", null, null);
                // The question is shown read-only; only the answer below is an edited, tagged
                // field.
                reg.secretQuestionTextField.setEditable(false);
                // The answer given here uses tag 'a', apart from the 'A' of the secret answer on
                // the Registration page.
                reg.oldSecretAnswerTextField = field(layout.textField("Secret answer", null, null), 'a', reg);
                button("Send", 'S', reg, reg.secretsSheetButtonAction);
                button("Cancel", 'C', reg, reg.secretsSheetButtonAction);
                // The question and answer rows end at 34 and 60 and the two buttons at 86 and 112,
                // so the height is 120.
                ClientSize = new Size(380, layout.y + NibLayout.Margin);
            }
        }
    }
}
