/*
 * Drives a registration preferences pane. It copies the registrant and activation data held by the
 * licenses manager into text fields and pop-up menus, writes user edits back, and decides which
 * controls are enabled. A one-letter lockdown state sets four enable flags, and a bit mask of
 * marked fields turns labels red. update() pushes both of these, plus all model values, into the
 * interface, but only after activateUserInterface has set the active flag. Edits arrive through
 * tagged fields and pop-ups whose tags pick the model setter, and two sheets over the preferences
 * panel handle password changes and new-password requests. Decommission calls are relayed to the
 * preferences controller, while the contact flag and the server-supplied menu lists are kept under
 * stored keys.
 */
namespace TelnoNo.DataModel
{
    using System;
    using NextStep;
    using NextStep.AppKit;
    using NextStep.Definitions;

    public class DesignerRegistrationController : DesignerPersistentPreferences
    {
        /// <summary>
        /// The collaborators and interface outlets below are public and are never assigned by this
        /// class, so each method that touches them needs them connected before it runs.
        /// </summary>
        public DesignerRegistrationClientManager clientManager;
        public DesignerPreferencesController preferencesController;
        public DesignerLicensesManager licensesManager;
        public NSProgressIndicator busySignalIndicator;
        public NSSecureTextField oldPasswordTextField;
        public NSSecureTextField passwordTextField;
        public NSWindow passwordEntrySheet;
        public NSWindow secretsEntrySheet;
        public NSWindow preferencesPanel;
        public NSBox registrationCodeBox;
        public NSButton okayToContactServerCheckbox;
        public NSButton alterSecurityInformationButton;
        public NSButton submitButton;
        public NSPopUpButton secretQuestionPopUpButton;
        public NSPopUpButton meansOfContactPopUpButton;
        public NSPopUpButton countryPopUpButton;
        public NSTextField secretQuestionLabel;
        public NSTextField meansOfContactLabel;
        public NSTextField countryLabel;
        public NSTextField registrationCodeTextField;
        public NSTextField distributionCodeTextField;
        public NSTextField oldSecretAnswerTextField;
        public NSTextField secretAnswerTextField;
        public NSTextField computerNameTextField;
        public NSTextField addressOneTextField;
        public NSTextField addressTwoTextField;
        public NSTextField firstNameTextField;
        public NSTextField lastNameTextField;
        public NSTextField oldEmailTextField;
        public NSTextField noticeTextField;
        public NSTextField emailTextField;
        public NSTextField phoneTextField;
        public NSTextField stateTextField;
        public NSTextField cityTextField;
        public NSTextField zipTextField;
        public NSTextField secretAnswerLabel;
        public NSTextField computerNameLabel;
        public NSTextField addressOneLabel;
        public NSTextField addressTwoLabel;
        public NSTextField firstNameLabel;
        public NSTextField lastNameLabel;
        public NSTextField passwordLabel;
        public NSTextField emailLabel;
        public NSTextField phoneLabel;
        public NSTextField stateLabel;
        public NSTextField cityLabel;
        public NSTextField zipLabel;
        public NSTextField secretQuestionTextField;
        /// <summary>
        /// Menu source lists for secret questions, contact means and countries; init loads them
        /// from stored keys and updateCountryCodes replaces and stores them.
        /// </summary>
        protected NSArray _secretQuestions;
        protected NSArray _meansOfContact;
        protected NSArray _countryCodes;
        /// <summary>
        /// Bit mask of fields to show in red; update maps each label to one bit from 2 up to 32768,
        /// so a mask of 34 colors the email (32) and zip (2) labels.
        /// </summary>
        protected int _markedFields;
        /// <summary>
        /// Last letter passed to lockdown; the four enable flags below are what update actually
        /// reads.
        /// </summary>
        protected char _lockdownState;
        protected bool _alterSecuityInformation;
        protected bool _securityButtonEnabled;
        /// <summary>
        /// Gate for update and registrationTextFieldAction: until activateUserInterface sets it,
        /// both leave the interface and model untouched, which is why the update calls made from
        /// init have no visible effect.
        /// </summary>
        protected bool _userInterfaceIsActive;
        protected bool _submitButtonEnabled;
        protected bool _okayToContactServer;
        protected bool _securityEnabled;
        protected bool _dataEnabled;
        /// <summary>
        /// Guards initialize so the stored initial value is registered only once, even if
        /// initialize is called again directly.
        /// </summary>
        static BOOL registrationControllerClassIsInitialized = (BOOL)false;
        /// <summary>
        /// Holds only the null result; its initializer exists to call initialize when the class's
        /// static fields are set up.
        /// </summary>
        static private object callInitialize = initialize();
        static DesignerRegistrationController() { } // an explicit class constructor runs initialize() at the class's first use




        /// <summary>
        /// Asks the client manager to decommission; only when that reports success and actually is
        /// true does the app uninstall and quit. The client manager's result is returned either
        /// way, so a caller passing false gets that answer without quitting.
        /// </summary>
        public virtual bool decommissionThisComputer(bool actually)
        {
            bool decommissioned = clientManager.decommissionThisComputer(actually);
            if (decommissioned)
            {
                if (actually)
                    preferencesController.uninstallAndQuit();
            }
            
            return decommissioned;
        }



        public virtual void setDecommissionNoticeString(NSString string_)
        {
            preferencesController.setUninstallErrorMessage((string)string_);
        }



        public virtual void animateDecommissionSpinner(bool animate)
        {
            preferencesController.animateUninstallEnableSpinner(animate);
        }



        public virtual void decommissionAllowed(bool successfully)
        {
            preferencesController.uninstallEnableAllowed(successfully);
        }



        /// <summary>
        /// Success ends in uninstall-and-quit; failure passes false to uninstallEnableAllowed
        /// instead.
        /// </summary>
        public virtual void decommissionCompleted(bool successfully)
        {
            if (successfully)
                preferencesController.uninstallAndQuit();
            else
                preferencesController.uninstallEnableAllowed(false);
        }



        public virtual void setNoticeString(NSString string_)
        {
            noticeTextField.setStringValue((string)string_);
        }



        public virtual void setSubmitButtonString(NSString string_)
        {
            submitButton.setTitle(string_);
        }



        public virtual bool okayToContactServer()
        {
            return _okayToContactServer;
        }



        /// <summary>
        /// The field is passed by ref so the helper can assign it along with the value kept under
        /// OkayToContactServerKey, the same key init reads back.
        /// </summary>
        public virtual bool setOkayToContactServer(bool okayToContactServer)
        {
            return this.setPointer_withBoolean_forKey(ref _okayToContactServer, okayToContactServer, Constants_DI.OkayToContactServerKey);
        }



        /// <summary>
        /// Returns the flag after the setter has run, not the setter's own result.
        /// </summary>
        public virtual bool toggleOkayToContactServer()
        {
            setOkayToContactServer(!_okayToContactServer);
            return _okayToContactServer;
        }



        public virtual void displayExpirationAlert(NSString message)
        {
            NSString title = (NSString)"Warning";
            ExtraMethods.NSRunAlertPanel(title, message, (NSString)null, (NSString)null, (NSString)null);
        }



        /// <summary>
        /// Sets the gate that lets update work and then signals the client manager; it does not
        /// refresh the interface itself, so controls change at the next update call.
        /// </summary>
        public virtual void activateUserInterface()
        {
            _userInterfaceIsActive = true;
            clientManager.readyToRespondToTransactions();
        }



        /// <summary>
        /// Maps a lockdown letter to the enable flags, then refreshes. In the order security
        /// fields, security button, data fields, submit: N gives on/off/on/on, P all on, S
        /// off/on/on/on, D off/off/off/on, F all off. E, O and any other letter keep the previous
        /// flags, though the letter itself is still stored.
        /// </summary>
        public virtual void lockdown(char lockdownState)
        {
            _lockdownState = lockdownState;

            switch (_lockdownState)
            {
                case 'N':
                    _securityEnabled = true;
                    _securityButtonEnabled = false;
                    _dataEnabled = true;
                    _submitButtonEnabled = true;
                    break;

                case 'P':
                    _securityEnabled = true;
                    _securityButtonEnabled = true;
                    _dataEnabled = true;
                    _submitButtonEnabled = true;
                    break;

                case 'S':
                    _securityEnabled = false;
                    _securityButtonEnabled = true;
                    _dataEnabled = true;
                    _submitButtonEnabled = true;
                    break;

                case 'D':
                    _securityEnabled = false;
                    _securityButtonEnabled = false;
                    _dataEnabled = false;
                    _submitButtonEnabled = true;
                    break;

                case 'F':
                    _securityEnabled = false;
                    _securityButtonEnabled = false;
                    _dataEnabled = false;
                    _submitButtonEnabled = false;
                    break;

                case 'E':
                    break;

                case 'O':
                    break;
            }

            update();
        }



        /// <summary>
        /// Replaces the whole mask rather than adding bits; passing 0 clears every red label on the
        /// next update.
        /// </summary>
        public virtual void markFields(int bitMask)
        {
            _markedFields = bitMask;
            update();
        }



        public virtual void indicateBusy(bool busy)
        {
            if (busy)
                busySignalIndicator.startAnimation((NSObject)this);
            else
                busySignalIndicator.stopAnimation((NSObject)this);
        }


        /// <summary>
        /// On failure nothing changes; on success the registrant's security information is cleared
        /// before the refresh so the cleared values are shown.
        /// </summary>
        public virtual void completedContactWithServer(bool successfully)
        {
            if (successfully)
            {
                licensesManager.registrant().clearSecurityInformation();
                update();
            }
        }


        /// <summary>
        /// Marks each contact means the registrant permits with a leading "* " and strips it from
        /// the rest. Item index i is checked against permission i, and index 0 is the opt-out item
        /// added by updateMenus, so menu and permission indices line up.
        /// </summary>
        public virtual void updatePermissions()
        {
            DesignerRegistrant registrant = licensesManager.registrant();
            int i = meansOfContactPopUpButton.numberOfItems();
            System.Windows.Forms.ComboBox.ObjectCollection ao = meansOfContactPopUpButton.comboBox.Items;

            // Walks from the last item down to index 0; the prefix check keeps repeated calls from
            // adding a second "* ".
            while (i-- > 0)
            {
                int ai = registrant.hasPermission(i) ? 1 : 0;
                string s = (string)ao[i];

                if (ai != 0)
                {
                    if (!s.StartsWith("* "))
                        meansOfContactPopUpButton._SetItemAtIndex(i, s.Insert(0, "* "));
                }
                else if (s.StartsWith("* "))
                    meansOfContactPopUpButton._SetItemAtIndex(i, s.Replace("* ", ""));
            }
        }



        /// <summary>
        /// Rebuilds each pop-up from its stored list, only for lists whose bool conversion is true;
        /// otherwise the current menu stays as it is.
        /// </summary>
        public virtual void updateMenus()
        {
            if ((bool)_secretQuestions)
            {
                secretQuestionPopUpButton.removeAllItems();
                secretQuestionPopUpButton.addItemsWithTitles(_secretQuestions);
            }

            if ((bool)_countryCodes)
            {
                countryPopUpButton.removeAllItems();
                countryPopUpButton.addItemsWithTitles(_countryCodes);
            }

            // The opt-out entry goes first, so the permission count is one more than the list:
            // three contact means give four items and permission indices 0 to 3.
            if ((bool)_meansOfContact)
            {
                meansOfContactPopUpButton.removeAllItems();
                meansOfContactPopUpButton.addItemWithTitle((NSString)"please don't contact me");
                meansOfContactPopUpButton.addItemsWithTitles(_meansOfContact);
                licensesManager.registrant().setPermissionsCount(_meansOfContact.count() + 1);
                updatePermissions();
            }

            update();
        }



        /// <summary>
        /// Stores each list under its key before updateMenus runs, so the menus are rebuilt from
        /// the new values.
        /// </summary>
        public virtual void updateCountryCodes(NSArray countryCodes, NSArray secretQuestions, NSArray meansOfContact)
        {
            this.setPointer_withObject_forKey(ref _secretQuestions, secretQuestions, Constants_DI.SecretQuestionsKey);
            this.setPointer_withObject_forKey(ref _meansOfContact, meansOfContact, Constants_DI.MeansOfContactKey);
            this.setPointer_withObject_forKey(ref _countryCodes, countryCodes, Constants_DI.CountryCodesKey);
            updateMenus();
        }



        /// <summary>
        /// Runs when the secrets sheet ends, with the pressed button's tag as returnCode. A tag of
        /// 'C' stops after hiding the sheet, while 'S' and any other code go on. A new-password
        /// request goes to the server only when an old secret answer was typed, since an empty one
        /// returns early.
        /// </summary>
        public virtual void didEndSecretsSheet(NSWindow sheet, int returnCode, object contextInfo)
        {
            sheet.orderOut((NSObject)this);

            switch (returnCode)
            {
                case 'S':
                    break;

                case 'C':
                    return;
            }

            if (licensesManager.registrant().oldSecretAnswer().isEqualToString((NSObject)Constants_DI.EmptyString))
                return;

            clientManager.contactServerForNewPassword();
            update();
        }



        /// <summary>
        /// Secret questions are stored 1-based while menu items are 0-based, so question 3 shows
        /// item 2's title; when no item comes back, the question text is empty. The old answer is
        /// blanked in both the model and its field before the sheet opens, so a previous answer is
        /// not reused.
        /// </summary>
        public virtual void prepareAndDropSecretsSheet()
        {
            DesignerRegistrant registrant = licensesManager.registrant();
            int secretQuestion = registrant.secretQuestion();
            NSMenuItem secretQuestionFormItem = secretQuestionPopUpButton.itemAtIndex(secretQuestion - 1);
            NSString secretQuestionFormText = (object)secretQuestionFormItem != null ? secretQuestionFormItem.title() : (NSString)Constants_NS.EmptyString;
            update();
            registrant.setOldSecretAnswer((NSString)"");
            secretQuestionTextField.setStringValue((string)secretQuestionFormText);
            oldSecretAnswerTextField.setStringValue("");
            NSApplication.NSApp.beginSheet(
                secretsEntrySheet,
                preferencesPanel,
                (NSObject)this,
                new SEL("didEndSecretsSheet:returnCode:contextInfo:"),
                (object)null
            );
        }



        /// <summary>
        /// The button's tag becomes the sheet's return code, which didEndSecretsSheet compares with
        /// character codes such as 'C'.
        /// </summary>
        public virtual IBAction secretsSheetButtonAction(NSObject sender)
        {
            NSApplication.NSApp.endSheet(secretsEntrySheet, (int)((NSButton)sender).tag());
            return (IBAction)null;
        }



        /// <summary>
        /// 'S' turns on security editing, 'N' hands over to the secrets sheet without a refresh
        /// here, and any other code leaves editing off. Even after 'S', an empty old password turns
        /// it back off; otherwise lockdown('N') enables the security fields and disables the
        /// security button.
        /// </summary>
        public virtual void didEndPasswordSheet(NSWindow sheet, int returnCode, object contextInfo)
        {
            DesignerRegistrant registrant = licensesManager.registrant();
            sheet.orderOut((NSObject)this);
            _alterSecuityInformation = false;

            switch (returnCode)
            {
                case 'S':
                    _alterSecuityInformation = true;
                    break;

                case 'N':
                    prepareAndDropSecretsSheet();
                    return;
            }

            if (registrant.oldPassword().isEqualToString((NSObject)Constants_DI.EmptyString))
                _alterSecuityInformation = false;

            if (_alterSecuityInformation)
                lockdown('N');

            update();
        }



        /// <summary>
        /// Seeds the sheet from the registrant: the current email becomes the old email, and the
        /// old password and old secret answer are blanked in the model and their fields. The sheet
        /// therefore starts empty apart from the question text, found with the same 1-based to
        /// 0-based shift as the secrets sheet.
        /// </summary>
        public virtual void prepareAndDropPasswordSheet()
        {
            DesignerRegistrant registrant = licensesManager.registrant();
            int secretQuestion = registrant.secretQuestion() - 1;
            NSMenuItem secretQuestionFormItem = secretQuestionPopUpButton.itemAtIndex(secretQuestion);
            NSString secretQuestionFormText = (bool)secretQuestionFormItem ? secretQuestionFormItem.title() : (NSString)Constants_NS.EmptyString;
            update();
            registrant.setOldEmail(registrant.email());
            registrant.setOldPassword((NSString)"");
            registrant.setOldSecretAnswer((NSString)"");
            secretQuestionTextField.setStringValue((string)secretQuestionFormText);
            oldSecretAnswerTextField.setStringValue("");
            oldPasswordTextField.setStringValue("");
            NSApplication.NSApp.beginSheet(
                passwordEntrySheet,
                preferencesPanel,
                (NSObject)this,
                new SEL("didEndPasswordSheet:returnCode:contextInfo:"),
                (object)null
            );
        }



        /// <summary>
        /// Same tag-as-return-code scheme as secretsSheetButtonAction; didEndPasswordSheet reads
        /// the code.
        /// </summary>
        public virtual IBAction passwordSheetButtonAction(NSObject sender)
        {
            NSApplication.NSApp.endSheet(passwordEntrySheet, (int)((NSButton)sender).tag());
            return (IBAction)null;
        }


        /// <summary>
        /// Dispatches on the button's current title, which update sets from the registrant's state;
        /// when the title is EnterSecurityString, neither sheet opens.
        /// </summary>
        public virtual IBAction alterSecurityInformationButtonAction(NSObject sender)
        {
            NSString title = ((NSButton)sender).title();

            if (title.isEqualToString((NSObject)Constants_DI.AlterSecurityInformationString))
                prepareAndDropPasswordSheet();
            else if (title.isEqualToString((NSObject)Constants_DI.IssueNewPasswordString))
                prepareAndDropSecretsSheet();

            return null;
        }



        /// <summary>
        /// Red when any bit of bitMask is set in the marked fields, black otherwise; with the mask
        /// 34, colorForBitMask(32) is red and colorForBitMask(16) is black.
        /// </summary>
        public virtual NSColor colorForBitMask(int bitMask)
        {
            return (_markedFields & bitMask) != 0 ? NSColor.redColor() : NSColor.blackColor();
        }



        /// <summary>
        /// Pushes model state into every control, but does nothing until the interface is active.
        /// The security button title is EnterSecurityString when the registrant needs both
        /// registration and email. It is IssueNewPasswordString when registration is needed but
        /// email is not, and AlterSecurityInformationString otherwise.
        /// </summary>
        public virtual void update()
        {
            if (_userInterfaceIsActive)
            {
                DesignerPreferences preferences = DesignerPreferences.sharedPreferences();
                DesignerActivation activation = licensesManager.currentActivation();
                DesignerRegistrant registrant = licensesManager.registrant();
                NSString string_ = registrant.needsRegistration() ? registrant.needsEmail() ? Constants_DI.EnterSecurityString : Constants_DI.IssueNewPasswordString : Constants_DI.AlterSecurityInformationString;
                int secretQuestionList = secretQuestionPopUpButton.numberOfItems();
                int secretQuestion = registrant.secretQuestion() - 1;
                int countryCodeList = countryPopUpButton.numberOfItems();
                int countryCode = registrant.country() - 1;
                
                // Stored indices are 1-based. An index past the end is clamped to the last item,
                // so question 5 with three items selects index 2, and a stored 0 gives -1, which
                // selects nothing.
                if (secretQuestionList <= secretQuestion)
                    secretQuestion = secretQuestionList - 1;

                if (secretQuestion >= 0)
                    secretQuestionPopUpButton.selectItemAtIndex(secretQuestion);
                                
                if (countryCodeList <= countryCode)
                    countryCode = countryCodeList - 1;

                if (countryCode >= 0)
                    countryPopUpButton.selectItemAtIndex(countryCode);
                
                // Submit needs both the lockdown flag and a non-empty email, so it stays disabled
                // after lockdown('N') until an email is entered.
                submitButton.setEnabled(_submitButtonEnabled && (registrant.email().length() > 0));
                alterSecurityInformationButton.setEnabled(_securityButtonEnabled);
                alterSecurityInformationButton.setTitle(string_);
                secretQuestionPopUpButton.setEnabled(_securityEnabled);
                emailTextField.setEnabled(_securityEnabled);
                passwordTextField.setEnabled(_securityEnabled);
                secretAnswerTextField.setEnabled(_securityEnabled);
                countryPopUpButton.setEnabled(_dataEnabled);
                meansOfContactPopUpButton.setEnabled(_dataEnabled);
                registrationCodeTextField.setEnabled(_dataEnabled);
                computerNameTextField.setEnabled(_dataEnabled);
                addressOneTextField.setEnabled(_dataEnabled);
                addressTwoTextField.setEnabled(_dataEnabled);
                firstNameTextField.setEnabled(_dataEnabled);
                lastNameTextField.setEnabled(_dataEnabled);
                phoneTextField.setEnabled(_dataEnabled);
                stateTextField.setEnabled(_dataEnabled);
                cityTextField.setEnabled(_dataEnabled);
                zipTextField.setEnabled(_dataEnabled);
                registrationCodeTextField.setStringValue((string)licensesManager.registrationCode());
                distributionCodeTextField.setStringValue((string)licensesManager.distributionCode());
                computerNameTextField.setStringValue((string)activation.computerName());
                secretAnswerTextField.setStringValue((string)registrant.secretAnswer());
                addressOneTextField.setStringValue((string)registrant.addressOne());
                addressTwoTextField.setStringValue((string)registrant.addressTwo());
                firstNameTextField.setStringValue((string)registrant.firstName());
                lastNameTextField.setStringValue((string)registrant.lastName());
                passwordTextField.setStringValue((string)registrant.password());
                emailTextField.setStringValue((string)registrant.email());
                phoneTextField.setStringValue((string)registrant.phone());
                stateTextField.setStringValue((string)registrant.state());
                cityTextField.setStringValue((string)registrant.city());
                zipTextField.setStringValue((string)registrant.zip());
                // Each label has its own bit in the marked-fields mask, and callers of markFields
                // must use these same bits.
                meansOfContactLabel.setTextColor(colorForBitMask(32768));
                secretQuestionLabel.setTextColor(colorForBitMask(16384));
                computerNameLabel.setTextColor(colorForBitMask(4096));
                secretAnswerLabel.setTextColor(colorForBitMask(8192));
                addressOneLabel.setTextColor(colorForBitMask(2048));
                addressTwoLabel.setTextColor(colorForBitMask(1024));
                firstNameLabel.setTextColor(colorForBitMask(512));
                lastNameLabel.setTextColor(colorForBitMask(256));
                passwordLabel.setTextColor(colorForBitMask(128));
                countryLabel.setTextColor(colorForBitMask(64));
                emailLabel.setTextColor(colorForBitMask(32));
                phoneLabel.setTextColor(colorForBitMask(16));
                stateLabel.setTextColor(colorForBitMask(8));
                cityLabel.setTextColor(colorForBitMask(4));
                zipLabel.setTextColor(colorForBitMask(2));
                okayToContactServerCheckbox.setState((eButtonStates)(_okayToContactServer ? 1 : 0));
                // Runs last so the "* " markers follow the registrant's current permissions.
                updatePermissions();
            }
        }



        /// <summary>
        /// The sender's tag picks the model field. 'C' and 'Q' store the 0-based selection as
        /// 1-based, so the third country is stored as 3. 'M' toggles the permission at the raw
        /// index, where index 0 is the opt-out item, and other tags only trigger the refresh.
        /// </summary>
        public virtual IBAction registrationPopUpAction(NSObject sender)
        {
            DesignerRegistrant registrant = licensesManager.registrant();
            int i = ((NSPopUpButton)sender).indexOfSelectedItem();
            
            switch ((char)((NSPopUpButton)sender).tag())
            {
                case 'C':
                    registrant.setCountry(i + 1);
                    break;

                case 'Q':
                    registrant.setSecretQuestion(i + 1);
                    break;

                case 'M':
                    registrant.togglePermission(i);
                    break;
            }
                        
            update();
            return (IBAction)null;
        }



        /// <summary>
        /// Routes a text field's value to the model by the field's tag after stripping line
        /// endings. Tags 'R', 'a' and 'p' go to setters whose result is ignored, while 'Q', 'b',
        /// 'q', 'r' and unknown tags store nothing. This also runs on every edit through
        /// controlTextDidChange.
        /// </summary>
        public virtual IBAction registrationTextFieldAction(NSObject sender)
        {
            if (_userInterfaceIsActive)
            {
                DesignerRegistrant registrant = licensesManager.registrant();
                DesignerActivation activation = licensesManager.currentActivation();
                NSString string_ = this.removeLineEndingsFromString((NSString)((NSTextField)sender).stringValue());
                char myTag = (char)((NSTextField)sender).tag();
                BOOL errorReturn = (BOOL)false;

                // Zip text (tag 'z') is cut to 16 characters and all other text to 64, and the cut
                // value is written back so the field matches the model; a 70-character address
                // line keeps its first 64.
                if (myTag == 'z' && string_.length() > 16)
                {
                    string_ = string_.substringToIndex(16);
                    ((NSTextField)sender).setStringValue((string)string_);
                }
                else if (string_.length() > 64)
                {
                    string_ = string_.substringToIndex(64);
                    ((NSTextField)sender).setStringValue((string)string_);
                }

                switch (myTag)
                {
                    case 'R':
                        licensesManager.setRegistrationCode(string_);
                        break;

                    case 'a':
                        registrant.setOldSecretAnswer(string_);
                        break;

                    case 'A':
                        errorReturn = registrant.setSecretAnswer(string_);
                        break;

                    case 'H':
                        errorReturn = activation.setComputerName(string_);
                        break;

                    case '1':
                        errorReturn = registrant.setAddressOne(string_);
                        break;

                    case '2':
                        errorReturn = registrant.setAddressTwo(string_);
                        break;

                    case 'f':
                        errorReturn = registrant.setFirstName(string_);
                        break;

                    case 'P':
                        errorReturn = registrant.setPassword(string_);
                        break;

                    case 'E':
                        errorReturn = registrant.setEmail(string_);
                        break;

                    case 't':
                        errorReturn = registrant.setPhone(string_);
                        break;

                    case 's':
                        errorReturn = registrant.setState(string_);
                        break;

                    case 'c':
                        errorReturn = registrant.setCity(string_);
                        break;

                    case 'z':
                        errorReturn = registrant.setZip(string_);
                        break;

                    case 'p':
                        registrant.setOldPassword(string_);
                        break;

                    case 'Q':
                    case 'b':
                    case 'q':
                    case 'r':
                        break;
                    
                    case 'l':
                        errorReturn = registrant.setLastName(string_);
                        break;
                }

                // A true result from a setter, for a registrant that no longer needs registration,
                // retitles the submit button.
                if (errorReturn && !registrant.needsRegistration())
                    setSubmitButtonString(Constants_DI.SubmitNewInformationString);
            }

            // Sits outside the active gate so it runs on every call, though update itself still
            // checks the gate.
            update();
            return (IBAction)null;
        }



        /// <summary>
        /// Toggling on contacts the server at once; toggling off only stores the new value.
        /// </summary>
        public virtual IBAction okayToContactServerCheckboxAction(NSObject sender)
        {
            toggleOkayToContactServer();

            if (_okayToContactServer)
                clientManager.contactServer();

            return null;
        }



        /// <summary>
        /// Every text change notification goes through the same tag dispatch as a field action, so
        /// the model follows each keystroke.
        /// </summary>
        public override void controlTextDidChange(NSNotification notification)
        {
            registrationTextFieldAction(notification.object_());
        }



        public virtual NSString stringForObjectValue(NSObject obj)
        {
            return (NSString)((object)obj);
        }



        public virtual NSString editingStringForObjectValue(NSObject obj)
        {
            return new NSString("NO");
        }



        public virtual NSAttributedString attributedStringForObjectValue(NSObject obj, NSDictionary attrributes)
        {
            return null;
        }



        /// <summary>
        /// Accepts every partial string; the length limits are applied in
        /// registrationTextFieldAction instead.
        /// </summary>
        public virtual bool isPartialStringValid(NSString partialStringPtr, object proposedSelRangePtr, NSString origString, NSRange origSelRange, NSString error)
        {
            return true;
        }



        public virtual bool getObjectValue(NSObject obj, NSString string_, NSString error)
        {


            obj = string_;
            return true;
        }




        /// <summary>
        /// Registers 1 as the initial value for OkayToContactServerKey, which init later reads as a
        /// boolean.
        /// </summary>
        public static object initialize()
        {
            if (!registrationControllerClassIsInitialized)
            {
                DesignerPersistentPreferences.initializeKey_withInteger(Constants_DI.OkayToContactServerKey, 1);
                registrationControllerClassIsInitialized = (BOOL)true;
            }
            
            return null;
        }



        /// <summary>
        /// Restores the contact flag and the three menu lists from stored keys, then clears marks
        /// and applies lockdown 'S' (security fields off, security button and data on). Both of
        /// those call update, which does nothing yet because the interface is inactive, so the
        /// controls first show these settings on an update after activateUserInterface.
        /// </summary>
        public override NSObject init()
        {
            base.init();
            _alterSecuityInformation = false;
            _userInterfaceIsActive = false;
            this._okayToContactServer = this.booleanForKey(Constants_DI.OkayToContactServerKey);
            this._secretQuestions = (NSArray)this.objectForKey((string)Constants_DI.SecretQuestionsKey);
            this._meansOfContact = (NSArray)this.objectForKey((string)Constants_DI.MeansOfContactKey);
            this._countryCodes = (NSArray)this.objectForKey((string)Constants_DI.CountryCodesKey);
            markFields(0);
            lockdown('S');
            return (NSObject)this;
        }



    }
}
