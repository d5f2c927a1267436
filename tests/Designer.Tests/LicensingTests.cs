/*
 * Exercises the program's licensing code inside its own process: the library's CMAC and EAX calls
 * through LicenseWrapper, the machine identity, and the registration, password, secrets, uninstall
 * and new-version paths, driven by calling the controllers' action methods directly. The network
 * tests record LicenceServerStandIn.Requests before an action and compare it with the count after
 * it. They wait for the outcome through PumpUntil, which runs the Windows Forms message loop,
 * because replies and timers arrive as UI events. Registration calls TestApp.Launch and waits for
 * the launch-time query to settle before a test touches the controller. Tests that change the
 * registrant ID, the delegate or the user defaults put them back in finally blocks, because later
 * tests use the same objects.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NextStep;
using RalviMex;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests
{
    /// <summary>
    /// The crypto of the licensing library, through LicenseWrapper, and registration, uninstall and
    /// the new-version notice against the licence-server stand-in, which refuses everything.
    /// </summary>
    public unsafe class LicensingTests
    {
        [Fact]
        public void EaxDecryptsWhatItEncryptsAndRefusesAChangedByte()
        {
            // The key holds the bytes 0 to 31. The nonce (7 bytes), the header (6 bytes) and the
            // 16-byte tag length are passed unchanged to both encryption and decryption, which the
            // round trip needs.
            byte[] key = new byte[32], nonce = Encoding.ASCII.GetBytes("REQUEST"), header = Encoding.ASCII.GetBytes("header");
            byte[] message = Encoding.ASCII.GetBytes("a licensing request of some length"), cipher = new byte[message.Length], tag = new byte[16], opened = new byte[message.Length];
            for (int i = 0; i < key.Length; i++)
                key[i] = (byte)i;
            CMAC_CTX ctx;
            // Pinning keeps every pointer valid while the wrapper reads and writes through it; ctx
            // is a stack local, so &ctx needs no pinning.
            fixed (byte* k = key, n = nonce, h = header, m = message, c = cipher, t = tag, o = opened)
            {
                // The EAX calls take the context set up here, not the key, so this call must
                // succeed first.
                Assert.True(LicenseWrapper.wrap_InitCMAC(k, key.Length, &ctx));
                LicenseWrapper.wrap_EncryptEAX(m, c, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx);
                // This only shows that the cipher text differs from the message; the round trip
                // below checks its content.
                Assert.NotEqual(message, cipher);
                Assert.True(LicenseWrapper.wrap_DecryptEAX(c, o, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx));
                Assert.Equal(message, opened);
                // Flips the lowest bit of cipher byte 5 (the message is 34 bytes) and keeps the
                // old tag, so decryption has to refuse.
                c[5] ^= 1;
                Assert.False(LicenseWrapper.wrap_DecryptEAX(c, o, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx));
            }
        }
    
        [Fact]
        public void DesignerEthernetAddressGivesAnIdentityOnMono()
        {
            // The pattern wants two or more colon-separated pairs of uppercase hex digits.
            Assert.Matches("^([0-9A-F]{2}:)+[0-9A-F]{2}$", DesignerEthernetAddress.GetFormattedEthernetMACAddress().winString);
            // Base64 gives 4 characters for every 3 bytes, rounded up, so 24 characters come from
            // 16 to 18 bytes; for example, 16 bytes give six groups, and the last one is padded.
            Assert.Equal(24, DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress().length());
        }

        /// <summary>
        /// Sends one registration through the submit action and follows it until the refusal shows
        /// in the notice field.
        /// </summary>
        [Fact]
        public void SubmittedRegistrationReachesTheStandInAndItsRefusalLeavesTheLicenceInvalid()
        {
            DesignerRegistrationController registration = Registration();
            registration.firstNameTextField.textBox.Text = "Ada";
            registration.lastNameTextField.textBox.Text = "Lovelace";
            registration.passwordTextField.textBox.Text = "engine";
            registration.emailTextField.textBox.Text = "";
            // With first name, last name and password filled, the submit button stays disabled
            // while the e-mail field is empty.
            Assert.False(registration.submitButton.isEnabled());
            registration.emailTextField.textBox.Text = "ada@example.org";
            Assert.True(registration.submitButton.isEnabled());
            // The count is taken just before submitting, so the +1 below counts this submission
            // only.
            int requests = LicenceServerStandIn.Requests;
            registration.clientManager.submitButtonAction(registration.submitButton);
            // The notice is set before any reply arrives, while the request is still in flight.
            Assert.Equal(Constants_DI.ContactingServerString.winString, registration.noticeTextField.stringValue().winString);
            PumpUntil(() => registration.noticeTextField.stringValue().winString.Contains("403"));
            Assert.Equal(requests + 1, LicenceServerStandIn.Requests);
            Assert.Contains("-----BEGIN ENCODED REQUEST-----", LicenceServerStandIn.Log);
            // The server log shows an encoded request block and never the plain e-mail address
            // typed above.
            Assert.DoesNotContain("ada@example.org", LicenceServerStandIn.Log);
            // After the refusal, the button title goes back to ContactServerString and no valid
            // licence appears.
            Assert.Equal(Constants_DI.ContactServerString.winString, registration.submitButton.title().winString);
            Assert.False(DesignerLicensesManager.activeLicenseIsValid());
        }

        [Fact]
        public void WithoutConsentNothingIsSentAndTickingConsentContactsTheServer()
        {
            DesignerRegistrationController registration = Registration();
            int requests = LicenceServerStandIn.Requests;
            // The first call leaves consent off. A submit after it only shows ConnectNotAllowed,
            // and the second call below sends the request on its own.
            registration.okayToContactServerCheckboxAction(registration.okayToContactServerCheckbox);
            Assert.False(registration.okayToContactServer());
            registration.clientManager.submitButtonAction(registration.submitButton);
            Assert.Equal(Constants_DI.ConnectNotAllowed.winString, registration.noticeTextField.stringValue().winString);
            registration.okayToContactServerCheckboxAction(registration.okayToContactServerCheckbox);
            PumpUntil(() => registration.noticeTextField.stringValue().winString.Contains("403"));
            Assert.Equal(requests + 1, LicenceServerStandIn.Requests);
        }

        [Fact]
        public void SecretsSheetTakesTheAnswerClosesAndAsksTheStandInForANewPassword()
        {
            DesignerRegistrationController registration = Registration();
            registration.emailTextField.textBox.Text = "ada@example.org";
            // With an e-mail address entered and no registrant ID, the button offers to issue a
            // new password.
            Assert.Equal(Constants_DI.IssueNewPasswordString.winString, registration.alterSecurityInformationButton.title().winString);
            int requests = LicenceServerStandIn.Requests;
            // The handler is set up before the action, because the action shows the sheet modally
            // and returns only after it closes.
            OnSheet(registration.secretsEntrySheet, () => {
                registration.oldSecretAnswerTextField.textBox.Text = "babbage";
                SheetButton(registration.secretsEntrySheet, "Send").PerformClick();
            });
            registration.alterSecurityInformationButtonAction(registration.alterSecurityInformationButton);
            // Once the sheet has closed, exactly one request follows, and its refusal shows in the
            // notice field.
            Assert.False(registration.secretsEntrySheet.isVisible());
            PumpUntil(() => registration.noticeTextField.stringValue().winString.Contains("403"));
            Assert.Equal(requests + 1, LicenceServerStandIn.Requests);
        }

        [Fact]
        public void PasswordSheetTakesTheCurrentPasswordClosesAndUnlocksTheSecurityFields()
        {
            DesignerRegistrationController registration = Registration();
            DesignerRegistrant registrant = registration.licensesManager.registrant();
            // A one-byte registrant ID is enough for the controller to treat the computer as
            // registered; finally puts an empty ID back.
            registrant.setRegistrantID(new NSData(new byte[] { 7 }));
            try {
                // After lockdown('S') the e-mail field is disabled until the password sheet has
                // been answered.
                registration.lockdown('S');
                Assert.False(registration.emailTextField.isEnabled());
                OnSheet(registration.passwordEntrySheet, () => {
                    registration.oldPasswordTextField.textBox.Text = "engine";
                    SheetButton(registration.passwordEntrySheet, "Change").PerformClick();
                });
                registration.alterSecurityInformationButtonAction(registration.alterSecurityInformationButton);
                Assert.False(registration.passwordEntrySheet.isVisible());
                // The password typed on the sheet is kept as the registrant's old password.
                Assert.Equal("engine", registrant.oldPassword().winString);
                Assert.True(registration.emailTextField.isEnabled());
            } finally {
                registrant.setRegistrantID(NSData.data());
            }
        }

        [Fact]
        public void EnablingUninstallOfARegisteredComputerAsksTheStandInWhichRefuses()
        {
            // Turning the checkbox on while a registrant ID is set sends a request to the server,
            // and its refusal keeps the uninstall button disabled.
            DesignerPreferencesController preferences = Registration().preferencesController;
            DesignerRegistrant registrant = preferences.licensesManager().registrant();
            registrant.setRegistrantID(new NSData(new byte[] { 7 }));
            try {
                int requests = LicenceServerStandIn.Requests;
                preferences.uninstallButtonEnableCheckbox.setState(true);
                preferences.uninstallButtonEnableCheckboxAction(preferences.uninstallButtonEnableCheckbox);
                PumpUntil(() => preferences.uninstallErrorTextField.stringValue().winString.Length > 0);
                Assert.Equal(requests + 1, LicenceServerStandIn.Requests);
                Assert.Equal(Constants_DI.LicenseDecommissionFailureString.winString, preferences.uninstallErrorTextField.stringValue().winString);
                Assert.False(preferences.uninstallButton.isEnabled());
            } finally {
                registrant.setRegistrantID(NSData.data());
                // The error message is cleared because the preferences controller is shared with
                // later tests.
                preferences.setUninstallErrorMessage(Constants_NS.EmptyString);
            }
        }

        [Fact]
        public void UninstallRemovesTheUserDefaultsAndQuits()
        {
            // No registrant ID is set here, so enabling the checkbox enables the uninstall button
            // at once, without waiting for a reply.
            DesignerPreferencesController preferences = Registration().preferencesController;
            string defaults = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "com.cyvovio.telnono.plist");
            NSObject applicationDelegate = NSApplication.NSApp.delegate_();
            StaysOpen quit = new StaysOpen();
            preferences.uninstallButtonEnableCheckbox.setState(true);
            preferences.uninstallButtonEnableCheckboxAction(preferences.uninstallButtonEnableCheckbox);
            Assert.True(preferences.uninstallButton.isEnabled());
            // The defaults file is read before uninstall deletes it, so it can be put back
            // afterwards.
            string kept = File.ReadAllText(defaults);
            // The StaysOpen delegate turns down termination, so the uninstall's request to quit is
            // recorded without ending the test run.
            NSApplication.NSApp.setDelegate(quit);
            try {
                preferences.uninstallButtonAction(preferences.uninstallButton);
                Assert.True(quit.asked);
                Assert.False(File.Exists(defaults));
                Assert.False(preferences.uninstallButton.isEnabled());
            } finally {
                NSApplication.NSApp.setDelegate(applicationDelegate);
                // The values go back into the same defaults object the program's preferences hold.
                NSMutableDictionary saved = new NSString(kept).propertyList();
                // Each saved key is written back through setObject, key by key.
                NSArray keys = saved.allKeys();
                for (int i = 0; i < keys.count(); i++)
                    NSUserDefaults.standardUserDefaults().setObject(saved.objectForKey(keys.objectAtIndex(i)), (NSString)keys.objectAtIndex(i));
                NSUserDefaults.standardUserDefaults().synchronize();
            }
        }

        [Fact]
        public void AReplyNamingANewerVersionOpensTheNewVersionWindow()
        {
            DesignerRegistrationController registration = Registration();
            NSMutableData reply = NSMutableData.dataWithCapacity(64);
            reply.appendTLVString(NSString.ns("2.0.0.0"), 81);
            reply.appendTLVEnd();
            registration.clientManager.queryCompletedWithBody(reply);
            DesignerNewVersionController notice = DesignerNewVersionController.instance();
            Assert.True(notice.window().isVisible());
            Assert.Equal("TelnoNo Version 2.0.0.0 Available", notice.headerTextField.stringValue().winString);
            Assert.Contains("http://secure.cyvovio.com/download/index.html", notice.contentTextField.stringValue().winString);
            // The okay action takes a null sender and hides the window.
            notice.okayButtonAction(null);
            Assert.False(notice.window().isVisible());
        }

        [Fact]
        public void AnActivationSignatureInAReplyDoesNotMakeTheLicenceValid()
        {
            DesignerRegistrationController registration = Registration();
            // The reply carries one TLV of type 93: as many 0xFF bytes as Constants_DI.pubkey has,
            // followed by an end marker.
            NSMutableData reply = NSMutableData.dataWithCapacity(300);
            reply.appendTLVData(new NSData(Enumerable.Repeat((byte)0xFF, Constants_DI.pubkey.Length).ToArray()), 93);
            reply.appendTLVEnd();
            registration.clientManager.queryCompletedWithBody(reply);
            DesignerActivation activation = (DesignerActivation)registration.licensesManager.currentActivation();
            // The activation keeps the signature, but having one does not make
            // activeLicenseIsValid true.
            Assert.True(activation.hasSignature());
            Assert.False(DesignerLicensesManager.activeLicenseIsValid());
            // The signature is cleared so later tests start without one.
            activation.setActivationSignature(null);
            Assert.False(activation.hasSignature());
        }

        [Fact]
        public void ARefusedActivationQueryLeavesTheNextRegistrationFreeToStart()
        {
            DesignerRegistrationController registration = Registration();
            int requests = LicenceServerStandIn.Requests;
            // Sends one activation request and waits until the server has logged it.
            registration.clientManager.requestActivation();
            PumpUntil(() => LicenceServerStandIn.Requests == requests + 1);
            // The refusal reaches the client on the transaction's 500 ms timer.
            for (DateTime end = DateTime.Now.AddSeconds(1.5); DateTime.Now < end; Thread.Sleep(20))
                Application.DoEvents();
            // A second logged request shows that the refused query no longer blocks a new
            // submission.
            registration.clientManager.submitButtonAction(registration.submitButton);
            PumpUntil(() => LicenceServerStandIn.Requests == requests + 2);
        }

        [Fact]
        public void ServerTransactionEndsAReplyShorterThanItsLengthAndAReplyWithoutALength()
        {
            // Content-Length says 100 but only 10 bytes arrive before the close, so the
            // transaction completes with 10 bytes. With no length it reads until the close, and
            // with an exact length it gets all 20000 bytes.
            Assert.Equal("completed 10", Exchange("HTTP/1.0 200 OK\r\nContent-Length: 100\r\n\r\n", 10));
            Assert.Equal("completed 20000", Exchange("HTTP/1.0 200 OK\r\n\r\n", 20000));
            Assert.Equal("completed 20000", Exchange("HTTP/1.0 200 OK\r\nContent-Length: 20000\r\n\r\n", 20000));
        }

        /// <summary>
        /// One query of a ServerTransaction to a server on a free loopback port that answers with
        /// the head and that many bytes and closes; gives what the transaction told its client.
        /// </summary>
        private static string Exchange(string head, int bodyLength)
        {
            // Port 0 lets the system pick a free port. The listener stays open until after the
            // accept, so the client cannot connect before the server thread is listening.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread server = new Thread(() => {
                using (TcpClient client = listener.AcceptTcpClient()) {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[4096];
                    string request = "";
                    // Reads until the headers end in a blank line followed by the body "query",
                    // the five bytes the transaction is asked to send.
                    while (!request.EndsWith("\r\n\r\nquery"))
                        request += Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
                    // The reply is the head plus bodyLength 'x' bytes. Leaving the using block
                    // closes the connection, and that close is what ends a body that is short or
                    // has no length.
                    byte[] reply = Encoding.ASCII.GetBytes(head + new string('x', bodyLength));
                    stream.Write(reply, 0, reply.Length);
                }
                listener.Stop();
            });
            server.Start();
            ServerTransaction transaction = (ServerTransaction)new ServerTransaction().initWithURL(NSURL.URLWithString((NSString)("http://127.0.0.1:" + port + "/register.cgi")));
            Told told = new Told();
            // startQueryWithRequest returns true when the query has started; the result reaches
            // told later, on the UI thread.
            Assert.True(transaction.startQueryWithRequest(new NSData(Encoding.ASCII.GetBytes("query")), told));
            PumpUntil(() => told.what != null);
            return told.what;
        }

        /// <summary>A client of the transaction that keeps what it is told.</summary>
        private class Told : SecureTransaction
        {
            public string what;

            /// <summary>
            /// Records only the body length, which is all the length cases need.
            /// </summary>
            public override void queryCompletedWithBody(NSData body) { what = "completed " + body.length(); }

            /// <summary>
            /// The reason is kept in the text, so a failed exchange shows up in the assertion
            /// message.
            /// </summary>
            public override void queryFailedWithReason(NSString reason) { what = "failed " + reason; }
        }

        /// <summary>The launched program's registration controller, once the query sent at launch has been answered.</summary>
        private static DesignerRegistrationController Registration()
        {
            TestApp.Launch();
            DesignerRegistrationController registration = DesignerPreferencesController.sharedPreferencesController().registrationController();
            // While a query is running the submit button shows the cancel title; waiting for it to
            // change means the launch query has finished.
            PumpUntil(() => registration.submitButton.title().winString != Constants_DI.ClientCancelButtonString.winString);
            return registration;
        }

        private static void PumpUntil(Func<bool> done)
        {
            // There is a 20-second limit. The final assertion fails the test when the limit runs
            // out, so it cannot hang.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end) {
                // DoEvents handles pending messages on this thread, which is how timer ticks and
                // transaction callbacks get delivered.
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Assert.True(done());
        }

        /// <summary>Runs act once the modal sheet is on screen; if act fails the sheet is closed so the test can end.</summary>
        private static void OnSheet(NSWindow sheet, Action act)
        {
            // A Windows Forms timer ticks on the UI thread, including while a modal loop is
            // running.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) => {
                // Ticks that come before the sheet is visible do nothing.
                if (!sheet.winForm.Visible) return;
                // The timer is disposed first, so act runs only once.
                timer.Dispose();
                // Setting DialogResult closes the modal form, so the action that opened it returns
                // and the test can report the failure.
                try { act(); } catch (Exception) { sheet.winForm.DialogResult = DialogResult.Cancel; }
            };
            timer.Start();
        }

        private static Button SheetButton(NSWindow sheet, string title)
        {
            // Single throws if no button or more than one button has the title; inside OnSheet
            // that closes the sheet.
            return sheet.winForm.Controls.OfType<Button>().Single(b => b.Text == title);
        }

        /// <summary>An application delegate that declines to quit, so that uninstall can be watched without ending the test run.</summary>
        private class StaysOpen : NSObject
        {
            public bool asked;

            public bool applicationShouldTerminate(NSObject sender)
            {
                asked = true;
                // Returning false turns down termination, and asked records that the program asked
                // to quit.
                return false;
            }
        }
    }

    /// <summary>
    /// stubs/LicenseServer/license_server.py on a free loopback port, started once per run; TestApp
    /// points the program at it, so no test reaches another host. Its output is kept as the log.
    /// </summary>
    public static class LicenceServerStandIn
    {
        /// <summary>
        /// The sh process started by Start; its standard input is redirected, which keeps the
        /// script alive.
        /// </summary>
        private static Process server;
        private static readonly StringBuilder log = new StringBuilder();

        /// <summary>
        /// The log is read and written under the same lock, because output lines arrive on another
        /// thread.
        /// </summary>
        public static string Log { get { lock (log) return log.ToString(); } }
        /// <summary>
        /// Counts output lines that begin with "POST ", so the count relies on the script printing
        /// one such line per request.
        /// </summary>
        public static int Requests => Log.Split('\n').Count(line => line.StartsWith("POST "));

        /// <summary>Starts the stand-in and returns the registration URL to give the program.</summary>
        public static string Start([CallerFilePath] string here = "")
        {
            // A listener on port 0 gets a free port from the system and is stopped, so the script
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The script's path is taken from this source file's own path, passed in through
            // CallerFilePath: two levels up, then into stubs/LicenseServer.
            string script = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "stubs", "LicenseServer", "license_server.py"));
            // The shell stops the stand-in when this process's end of its input closes, however
            // the test run ends.
            server = Process.Start(new ProcessStartInfo("sh", $"-c 'python3 \"$0\" $1 & cat >/dev/null; kill $!' \"{script}\" {port}") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // Each output line is appended under the lock; when the stream ends, Data is null and
            // an empty line is added.
            server.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            server.BeginOutputReadLine();
            // Waits up to 500 × 20 ms = 10 seconds for the ready line, then returns the URL even
            // if it has not appeared.
            for (int i = 0; i < 500 && !Log.Contains("stand-in on"); i++)
                Thread.Sleep(20);
            return $"http://127.0.0.1:{port}/register.cgi";
        }
    }
}
