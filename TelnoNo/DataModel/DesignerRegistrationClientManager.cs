/*
 * Runs the client side of license registration. It packs the registrant's and current activation's
 * fields into tagged binary requests, sends them through a SecureTransaction, and applies the
 * tagged reply back to the registrant, the licenses manager and the registration window.
 * _queryState tracks the one request in flight. Each request method returns early unless it is
 * qsNoQuery and sets it only once the transaction has started. The completion, failure and abort
 * handlers switch on it and then reset it. registrationController and licensesManager must be
 * connected before any request is sent, since every request path reads them.
 */
namespace TelnoNo.DataModel
{
	using NextStep;
	using NextStep.Definitions;

	public class DesignerRegistrationClientManager : NSObject
	{
		public DesignerRegistrationController registrationController;
		public DesignerLicensesManager licensesManager;
		protected NSMutableArray _secretQuestions;
		protected NSMutableArray _meansOfContact;
		protected NSMutableArray _countryCodes;
		protected SecureTransaction _transaction;
		protected DelayedTransaction _delayedTransaction;
		/// <summary>
		/// Filled by tag 73 of a reply; cleared at the start of each reply so a notice from an
		/// earlier reply is never shown again.
		/// </summary>
		protected NSString _noticeString;
		/// <summary>
		/// Starts as empty data and is written as tag 1 at the head of every registration request;
		/// within this class it is not reassigned.
		/// </summary>
		protected NSData _servercookie;
		protected NSObject _delegate;
		/// <summary>
		/// These three flags become true when the matching list arrives and are not cleared here,
		/// so once all three have been seen, every later reply pushes the lists to the controller
		/// again.
		/// </summary>
		protected bool _haveCountryCodes;
		protected bool _haveMeansOfContact;
		protected bool _haveSecretQuestions;
		/// <summary>
		/// qsNoQuery means idle; any other value names the request awaiting a reply and decides how
		/// its completion is handled.
		/// </summary>
		protected QueryState _queryState;
		/// <summary>
		/// Rebuilt by buildMarkMask from a tag-41 reply; markedAsNeedingSecurityInformation reads
		/// four of its bits.
		/// </summary>
		protected int _markMask;

		public override NSObject init ()
		{
			if (base.init () != null) {
				// DESIGNER_REGISTRATION_URL, when set, points registration at another server (a local stand-in).
				NSURL url = (NSURL)NSURL.URLWithString ((NSString)(System.Environment.GetEnvironmentVariable ("DESIGNER_REGISTRATION_URL") ?? Constants_DI.RegistrationURL.winString));
				// The false flag leaves the key bytes owned by the constant array rather than
				// freed with the NSData.
				NSData key = (NSData)NSData.dataWithBytesNoCopy (Constants_DI.pubkey, Constants_DI.pubkey.Length, false);

				_transaction = (SecureTransaction)new SecureTransaction ().initWithURL (url, key);
				// This object is the delegate, and the same delayed transaction is passed to every
				// startQueryWithRequest call.
				_delayedTransaction = (DelayedTransaction)new DelayedTransaction ().initWithDelegate (this);
				// The capacities are only initial sizes; decodeData empties and refills these
				// arrays on each list reply.
				_secretQuestions = (NSMutableArray)(new NSMutableArray ().initWithCapacity (15));
				_meansOfContact = (NSMutableArray)(new NSMutableArray ().initWithCapacity (5));
				_countryCodes = (NSMutableArray)(new NSMutableArray ().initWithCapacity (50));
				_servercookie = (NSData)((NSData)NSData.data ()).retain ();
				_queryState = QueryState.qsNoQuery;
				_delegate = null;

				_haveCountryCodes = false;
				_haveMeansOfContact = false;
				_haveSecretQuestions = false;
			}

			return this;
		}
		
		public override void dealloc ()
		{
			base.dealloc ();
		}

		public override void awakeFromNib ()
		{
			// Loading the window immediately attempts a registration exchange, which also brings
			// back the question, country and contact lists.
			contactServer ();
		}

		public virtual IBAction submitButtonAction (NSObject sender)
		{
			NSString title = (NSString)(sender.call (new SEL ("title"), new object[0]));
			QueryState state = _queryState;

			// While a query is pending the submit button carries the cancel title, so pressing it
			// aborts that query instead of starting another.
			switch (state) {
			case QueryState.qsNoQuery:
				contactServer ();
				break;
			default:
				_transaction.abortQuery ();
				break;
			}
			
			return null;
		}

		public virtual void contactServer ()
		{
			// Only one query may be in flight; a second call while busy does nothing and gives no
			// notice.
			if (_queryState != QueryState.qsNoQuery)
				return;
			if (registrationController.okayToContactServer () == false) {
				registrationController.setNoticeString (Constants_DI.ConnectNotAllowed);
				return;
			}

			DesignerRegistrant user = (DesignerRegistrant)(licensesManager.registrant ());
			DesignerActivation currentActivation = (DesignerActivation)(licensesManager.currentActivation ());
			NSMutableData request = (NSMutableData)NSMutableData.dataWithCapacity (4096);
			NSData base64EtherAddressData = (NSData)(DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress ());
			int permissionBits;
			NSString country, question, osVersionString;
			bool requireActivationTranslation = currentActivation.needsTranslation ();

			country = (NSString)NSString.stringWithFormat ("{0}", new object[] { user.country () });
			question = (NSString)NSString.stringWithFormat ("{0}", new object[] { user.secretQuestion () });
			permissionBits = user.permissionBits ();
			osVersionString = (NSString)(NSProcessInfo.processInfo ().operatingSystemVersionString ());

			// Each append writes one tagged field, and appendTLVEnd closes the request. The same
			// tag numbers label the same fields in replies, for example 61 for email, which
			// processTag applies back to the registrant.
			request.appendTLVData (_servercookie, 1);
			request.appendTLVData (base64EtherAddressData, 79);
			request.appendTLVInt (permissionBits, 78);
			request.appendTLVInt (1, 94);
			request.appendTLVString ((NSString)"1", 87);
			request.appendTLVString (country, 70);
			request.appendTLVString (question, 71);
			request.appendTLVString (Constants_DI.DesignerCurrentDocumentVersion, 81);
			request.appendTLVString (currentActivation.computerName (), 84);
			request.appendTLVString (licensesManager.registrationCode (), 60);
			request.appendTLVString (user.email (), 61);
			request.appendTLVString (user.password (), 80);
			request.appendTLVString (user.secretAnswer (), 72);
			request.appendTLVString (user.firstName (), 63);
			request.appendTLVString (user.lastName (), 62);
			request.appendTLVString (user.phone (), 64);
			request.appendTLVString (user.addressOne (), 65);
			request.appendTLVString (user.addressTwo (), 66);
			request.appendTLVString (user.zip (), 68);
			request.appendTLVString (user.city (), 67);
			request.appendTLVString (user.state (), 69);
			request.appendTLVString (osVersionString, 95);

			// The activation code goes out only when the activation needs translation, and the
			// registrant ID only when one exists.
			if (currentActivation.needsTranslation ())
				request.appendTLVString (currentActivation.activationCode (), 88);

			if (user.registrantID () != null)
				request.appendTLVData (user.registrantID (), 77);

			// Old credentials are sent only when an old email is set and at least one of old
			// password or old secret answer is non-empty; then all three go, even if one of them
			// is empty.
			if (!user.oldEmail ().isEqualToString (Constants_NS.EmptyString)) {
				if (!user.oldPassword ().isEqualToString (Constants_NS.EmptyString) || !user.oldSecretAnswer ().isEqualToString (Constants_NS.EmptyString)) {
					request.appendTLVString (user.oldEmail (), 83);
					request.appendTLVString (user.oldPassword (), 76);
					request.appendTLVString (user.oldSecretAnswer (), 82);
				}
			}

			request.appendTLVEnd ();
		
			// The state changes only after the transaction starts, so a failed start leaves
			// qsNoQuery and the user can simply try again.
			if (_transaction.startQueryWithRequest (request, _delayedTransaction) == false) {
				registrationController.setNoticeString (Constants_DI.TransactionNotStarted);
				return;
			}
			
			_queryState = QueryState.qsRegisterRequest;
			registrationController.setSubmitButtonString (Constants_DI.ClientCancelButtonString);
			registrationController.setNoticeString (Constants_DI.ContactingServerString);
			// 'D' locks the form while the request runs; respondWithReason later chooses the lock
			// phase that follows.
			registrationController.lockdown ('D');
			registrationController.indicateBusy (true);
		}

		public virtual void contactServerForNewPassword ()
		{
			if (_queryState != QueryState.qsNoQuery)
				return;
			if (registrationController.okayToContactServer () == false) {
				registrationController.setNoticeString (Constants_DI.ConnectNotAllowed);
				return;
			}
		        
			DesignerRegistrant user = (DesignerRegistrant)(licensesManager.registrant ());
			DesignerActivation currentActivation = (DesignerActivation)(licensesManager.currentActivation ());
			NSMutableData request = (NSMutableData)NSMutableData.dataWithCapacity (4096);
			NSData base64EtherAddressData = (NSData)(DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress ());
			NSString country, question;
			bool requireActivationTranslation = currentActivation.needsTranslation ();

			country = (NSString)NSString.stringWithFormat ("{0}", new object[] { user.country () });
			question = (NSString)NSString.stringWithFormat ("{0}", new object[] { user.secretQuestion () });

			// A password reminder request begins with an empty tag-6 field and carries only email,
			// question and old secret answer.
			request.appendTLVString (NSString.ns (""), 6);
			request.appendTLVString (user.email (), 61);
			request.appendTLVString (question, 71);
			request.appendTLVString (user.oldSecretAnswer (), 72);
			request.appendTLVEnd ();
		
			if (_transaction.startQueryWithRequest (request, _delayedTransaction) == false) {
				registrationController.setNoticeString (Constants_DI.TransactionNotStarted);
				return;
			}
			
			_queryState = QueryState.qsNewPasswordRequest;
			registrationController.setSubmitButtonString (Constants_DI.ClientCancelButtonString);
			registrationController.setNoticeString (Constants_DI.ContactingServerString);
			registrationController.lockdown ('D');
			registrationController.indicateBusy (true);
		}

		/// <summary>
		/// Without actually, it sends an empty tag-4 request whose success later enables
		/// decommissioning through decommissionAllowed. With actually, it sends the registrant ID
		/// and digested address, and decommissionCompleted reports the result. Every path returns
		/// false, including after a successful start.
		/// </summary>
		public virtual bool contactServerForDecommission (bool actually)
		{
			if (_queryState != QueryState.qsNoQuery)
				return false;
			if (actually == false) {
				NSMutableData request = (NSMutableData)NSMutableData.dataWithCapacity (128);
        
				request.appendTLVData ((NSData)NSData.data (), 4);
				request.appendTLVEnd ();

				if (_transaction.startQueryWithRequest (request, _delayedTransaction) == false) {
					registrationController.setNoticeString (Constants_DI.TransactionNotStarted);
					return false;
				}
			
				_queryState = QueryState.qsPingRequest;
			} else {
				DesignerRegistrant user = (DesignerRegistrant)(licensesManager.registrant ());
				NSData base64Address = DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress ();
				NSMutableData request = (NSMutableData)NSMutableData.dataWithCapacity (128);

				request.appendTLVData (user.registrantID (), 5);
				request.appendTLVData (base64Address, 79);
				request.appendTLVEnd ();
			
				if (_transaction.startQueryWithRequest (request, _delayedTransaction) == false) {
					registrationController.setNoticeString (Constants_DI.TransactionNotStarted);
					return false;
				}
			
				_queryState = QueryState.qsDecommissionRequest;
			}
			return false;
		}

		public virtual void readyToRespondToTransactions ()
		{
			// Clears the delay flag on the delayed transaction that was created with this object
			// as its delegate.
			_delayedTransaction.setDelayRequired (false);
		}

		/// <summary>
		/// Bits 32, 128, 16384 and 8192 are the ones buildMarkMask sets for tags 61, 80, 71 and 72,
		/// the email, password, secret question and secret answer fields. For example, marked tags
		/// {61, 72} give 8224, so this returns true.
		/// </summary>
		public bool markedAsNeedingSecurityInformation ()
		{
			// The idea behind this is to see if we need a secret answer reminder or new password.
			bool needsSolution = (((_markMask & 32) != 0) ||
			                      ((_markMask & 128) != 0) ||
			                      ((_markMask & 16384) != 0) ||
			                      ((_markMask & 8192) != 0));

			return needsSolution;
		}

		public virtual void respondWithReason (NSString reason)
		{
			DesignerRegistrant user = (DesignerRegistrant)(licensesManager.registrant ());
			bool needsEmail = (user.needsEmail () || this.markedAsNeedingSecurityInformation ());
			bool needsRegistration = user.needsRegistration ();
			// A registrant needing registration gets 'N' if email or security details are missing,
			// otherwise 'P'; a registered one gets 'S'.
			char phase = (char)(needsRegistration ? (needsEmail ? 'N' : 'P') : 'S');

			registrationController.lockdown (phase);
			registrationController.setSubmitButtonString (Constants_DI.ContactServerString);
			registrationController.setNoticeString (reason);
			registrationController.indicateBusy (false);
			registrationController.completedContactWithServer (false);
			// Resetting here lets the next request start. completedContactWithServer(false) runs
			// on every ending, and a successful reply follows it with true.
			_queryState = QueryState.qsNoQuery;
		}

		/// <summary>
		/// Ends a tag-4 ping. An empty notice is shown on success and the failure string otherwise.
		/// </summary>
		public virtual void decommissionAllowed (bool successfully)
		{
			registrationController.animateDecommissionSpinner (false);
			registrationController.decommissionAllowed (successfully);
			registrationController.setDecommissionNoticeString (successfully ? Constants_NS.EmptyString : Constants_DI.LicenseDecommissionFailureString);
			_queryState = QueryState.qsNoQuery;
		}

		/// <summary>
		/// Ends an actual decommission request, reporting to the controller the same way as
		/// decommissionAllowed.
		/// </summary>
		public virtual void decommissionCompleted (bool successfully)
		{
			registrationController.animateDecommissionSpinner (false);
			registrationController.decommissionCompleted (successfully);
			registrationController.setDecommissionNoticeString (successfully ? Constants_NS.EmptyString : Constants_DI.LicenseDecommissionFailureString);
			_queryState = QueryState.qsNoQuery;
		}

		public virtual bool decommissionThisComputer (bool actually)
		{
			var okayToContactServer = (bool)registrationController.okayToContactServer ();
			var needsRegistration = (bool)licensesManager.registrant ().needsRegistration ();

			// The else belongs to the inner if, so the spinner starts and a request goes out only
			// for a registered user when contact is allowed. An unregistered user gets no notice
			// at all.
			if (!needsRegistration)
				if (!okayToContactServer)
					registrationController.setDecommissionNoticeString (Constants_DI.CannotContactServer);
				else {
					registrationController.animateDecommissionSpinner (true);
					needsRegistration = contactServerForDecommission (actually);
				}
			// True only when the registrant still needs registration; otherwise false, because
			// contactServerForDecommission returns false.
			return needsRegistration;
		}

		public virtual void queryAborted ()
		{
			// The same routing as queryFailedWithReason, except that register and password
			// requests show the fixed aborted message instead of a server reason.
			switch (_queryState) {
			case QueryState.qsRegisterRequest:
			case QueryState.qsNewPasswordRequest:
				respondWithReason (Constants_DI.ConnectionAbortedString);
				break;
			case QueryState.qsPingRequest:
				decommissionAllowed (false);
				break;
			case QueryState.qsActivationRequest:
				_queryState = QueryState.qsNoQuery;
				break;
			case QueryState.qsDecommissionRequest:
				decommissionCompleted (false);
				break;
			}
		}

		public virtual void queryFailedWithReason (NSString reason)
		{
			// An activation request just returns to idle with no message, since requestActivation
			// shows none when it starts.
			switch (_queryState) {
			case QueryState.qsActivationRequest:
				_queryState = QueryState.qsNoQuery;
				break;
			case QueryState.qsRegisterRequest:
			case QueryState.qsNewPasswordRequest:
				respondWithReason (reason);
				break;
			case QueryState.qsPingRequest:
				decommissionAllowed (false);
				break;
			case QueryState.qsDecommissionRequest:
				decommissionCompleted (false);
				break;
			}
		}

		/// <summary>
		/// Applies the fields of a decrypted reply (tag, 4-byte big-endian length, value; see
		/// NSMutableData) through processTag up to the end marker, then ends the pending query by its
		/// kind. A register or password reply shows the server's notice (tag 73) when it sent one.
		/// </summary>
		public virtual void queryCompletedWithBody (NSData body)
		{
			byte[] reply = body.bytes ();
			int i = 0;
			_noticeString = null;
			// Each field is a tag byte, a 4-byte big-endian length and the value. For example, 49
			// 00 00 00 03 'a' 'b' 'c' 00 gives tag 73 with "abc", i moves to 8, and the zero byte
			// there stops the loop.
			while (i + 5 <= reply.Length && reply [i] != 0) {
				// A first length byte of 0x80 or above makes the shifted int negative, which the
				// next check rejects.
				int length = (reply [i + 1] << 24) | (reply [i + 2] << 16) | (reply [i + 3] << 8) | reply [i + 4];
				// A negative length or one running past the buffer stops parsing; fields already
				// applied stay applied.
				if (length < 0 || length > reply.Length - i - 5)
					break;
				byte[] value = new byte[length];
				System.Array.Copy (reply, i + 5, value, 0, length);
				// processTag as written returns true on every path, so the loop really ends at a
				// zero tag, a short header or a bad length.
				if (!processTag (reply [i], new NSData (value)))
					break;
				i += 5 + length;
			}
			if (_haveCountryCodes && _haveSecretQuestions && _haveMeansOfContact)
				registrationController.updateCountryCodes (_countryCodes, _secretQuestions, _meansOfContact);

			switch (_queryState) {
			case QueryState.qsRegisterRequest:
			case QueryState.qsNewPasswordRequest:
				// The server's notice wins; without one, the message depends on whether the reply
				// left the registrant needing registration.
				respondWithReason (_noticeString ?? (licensesManager.registrant ().needsRegistration () ? Constants_DI.EnterRegistrationString : Constants_DI.YouAreRegisteredString));
				registrationController.completedContactWithServer (true);
				break;
			case QueryState.qsActivationRequest:
				_queryState = QueryState.qsNoQuery;
				break;
			case QueryState.qsPingRequest:
				decommissionAllowed (true);
				break;
			case QueryState.qsDecommissionRequest:
				decommissionCompleted (true);
				break;
			}
		}

		/// <summary>
		/// Reports the error through the register path whatever request is pending, and returns to
		/// idle.
		/// </summary>
		public virtual void terminateWithError (NSString error)
		{
			respondWithReason (error);
		}

		/// <summary>
		/// Splits the data on line-feed bytes into UTF-8 strings after emptying the array. Only
		/// text followed by a newline is kept. For example, "US\n\nCA\n" gives ["US", "CA"], and
		/// "US\nCA" gives ["US"].
		/// </summary>
		public virtual void decodeData (NSData data, NSMutableArray array)
		{
			var len = (uint)((long)(ulong)(long)data.length ());
			byte[] ptr = data.bytes ();
			int i, lastCrSpot = 0;
		
			array.removeAllObjects ();

			for (i = 0; i < (long)(ulong)len; i++)
				if (ptr [i] == '\x000A') {
					// Consecutive newlines produce no empty entries, because the segment length
					// there is zero.
					if (i > lastCrSpot) {
						int tempLength = i - lastCrSpot;
						var bytes = new byte[tempLength];
						System.Array.Copy ((System.Array)ptr, lastCrSpot, (System.Array)bytes, 0, tempLength);
						NSData tempData = NSData.dataWithBytesNoCopy (bytes, tempLength, false);
						NSString tempString = (NSString)(new NSString ().initWithData (tempData, NSStringEncoding.NSUTF8StringEncoding));
					
						array.addObject (tempString);
						tempString.release ();
					}
					lastCrSpot = i + 1;
				}
		}

		/// <summary>
		/// Each byte is read as a field tag, and known tags set one bit in a fresh mask. For
		/// example, bytes {68, 69} give 2|8 = 10; unknown bytes add nothing.
		/// </summary>
		public virtual int buildMarkMask (NSData data)
		{
			byte[] bytes = data.bytes ();
			var len = (uint)((long)(ulong)(long)data.length ());
			uint i;

			_markMask = 0;
		        
			for (i = 0; i < len; i++) {
				byte tag = (byte)bytes [i];
				switch (tag) {
				case 60:
					_markMask |= 65536;
					break;
				case 61:
					_markMask |= 32;
					break;
				case 80:
					_markMask |= 128;
					break;
				case 71:
					_markMask |= 16384;
					break;
				case 72:
					_markMask |= 8192;
					break;
				case 63:
					_markMask |= 512;
					break;
				case 62:
					_markMask |= 256;
					break;
				case 64:
					_markMask |= 16;
					break;
				case 65:
					_markMask |= 2048;
					break;
				case 66:
					_markMask |= 1024;
					break;
				case 68:
					_markMask |= 2;
					break;
				case 67:
					_markMask |= 4;
					break;
				case 69:
					_markMask |= 8;
					break;
				case 70:
					_markMask |= 64;
					break;
				default:
					break;
				}
			}
			return _markMask;
		}
        
		/// <summary>
		/// The signature is stored on the current activation before it is verified, so verification
		/// sees the new value.
		/// </summary>
		public virtual void processActivation (NSData activationSignature)
		{
			DesignerActivation activation = (DesignerActivation)(licensesManager.currentActivation ());

			activation.setActivationSignature (activationSignature);
			activation.verifyActivationSignature ();
		}
        
		public virtual bool processTag (byte tag, NSData data)
		{
			var user = (DesignerRegistrant)(licensesManager.registrant ());
			var activation = (DesignerActivation)(licensesManager.currentActivation ());

			switch (tag) {
			// Tags listed below are accepted and ignored. Tags 72 and 80, the secret answer and
			// password, are likewise never copied back.
			case 40:
				return true;
			case 49:
			case 57:
			case 89:
			case 85:
			case 88:
			case 51:
			case 59:
			case 52:
			case 90:
			case 50:
			case 58:
			case 86:
			case 53:
			case 55:
			case 54:
			case 92:
			case 56:
			case 45:
			case 48:
			case 47:
			case 87:
			case 82:
			case 46:
			case 83:
			case 91:
			case 79:
			case 76:
				break;
			case 41:
				// The reply lists field tags, and the controller gets the mask built from them.
				registrationController.markFields (buildMarkMask (data));
				break;
			case 42:
				decodeData (data, _secretQuestions);
				_haveSecretQuestions = true;
				break;
			case 43:
				decodeData (data, _countryCodes);
				_haveCountryCodes = true;
				break;
			case 44:
				decodeData (data, _meansOfContact);
				_haveMeansOfContact = true;
				break;
			case 93:
				processActivation (data);
				break;
			case 61:
				user.setEmail (data.TLVConvertToString ());
				break;
			case 62:
				user.setLastName (data.TLVConvertToString ());
				break;
			case 63:
				user.setFirstName (data.TLVConvertToString ());
				break;
			case 64:
				user.setPhone (data.TLVConvertToString ());
				break;
			case 65:
				user.setAddressOne (data.TLVConvertToString ());
				break;
			case 66:
				user.setAddressTwo (data.TLVConvertToString ());
				break;
			case 67:
				user.setCity (data.TLVConvertToString ());
				break;
			case 68:
				user.setZip (data.TLVConvertToString ());
				break;
			case 69:
				user.setState (data.TLVConvertToString ());
				break;
			case 70:
				// Country and secret question come back as integers, matching the formatted
				// strings sent for them.
				user.setCountry (data.TLVConvertToInt ());
				break;
			case 71:
				user.setSecretQuestion (data.TLVConvertToInt ());
				break;
			case 60:
				licensesManager.setRegistrationCode (data.TLVConvertToString ());
				break;
			// Captured for queryCompletedWithBody, which shows it instead of the default message.
			case 73:
				_noticeString = data.TLVConvertToString ();
				break;
			case 74:
				licensesManager.setDistributionCode (data.TLVConvertToString ());
				break;
			case 84:
				activation.setComputerName (data.TLVConvertToString ());
				break;
			case 77:
				user.setRegistrantID (data);
				break;
			case 78:
				user.setPermissionBits (data.TLVConvertToInt ());
				break;
			case 72:
				break;
			case 75:
				registrationController.setSubmitButtonString (data.TLVConvertToString ());
				break;
			case 80:
				break;
			case 81:
				NSString latestVersion = data.TLVConvertToString ();
				DesignerNewVersionController newVersionController = DesignerNewVersionController.instance ();
				NSWindow newVersionControllerWindow = newVersionController.window ();
				NSArray latestVersionComponents = latestVersion.componentsSeparatedByString ((NSString)".");

				bool isBetaTestVersion = latestVersionComponents.count () >= 4 && !((NSString)latestVersionComponents.objectAtIndex (3)).isEqualToString ((NSObject)"0");
				NSString downloadFileName = isBetaTestVersion ? NSObject.ns ("beta.test.html") : NSObject.ns ("index.html");

				NSURL latestVersionURL = NSURL.URLWithString ((NSString)NSString.stringWithFormat ("http://secure.cyvovio.com/download/{0}", new object[] { downloadFileName }));

				newVersionController.setHeader ((NSString)NSString.stringWithFormat ("TelnoNo Version {0} Available", new object[] { latestVersion }));
				newVersionController.setContent((NSString)NSString.stringWithFormat  ("A new version of TelnoNo is available on our website, at {0}", new object[] { latestVersionURL.absoluteString() }));
				newVersionController.setBetaTestURL (latestVersionURL);
				newVersionController.showWindow ((NSObject)null);
				newVersionControllerWindow.center ();
				newVersionControllerWindow.makeKeyAndOrderFront (null);
				break;
			}
		        
			return true;
		}

		/// <summary>
		/// Sends the registrant ID, document version, computer name and digested address. A failed
		/// start is silent, and the reply is applied only through processTag, with no window
		/// message.
		/// </summary>
		public virtual void requestActivation ()
		{
			if (_queryState != QueryState.qsNoQuery)
				return;
			DesignerActivation activation = (DesignerActivation)(licensesManager.currentActivation ());
			NSData etherAddress = DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress ();
			DesignerRegistrant user = (DesignerRegistrant)(licensesManager.registrant ());
			NSData reg = user.registrantID ();
			NSMutableData request = (NSMutableData)NSMutableData.dataWithCapacity (256);

			request.appendTLVData (reg, 2);
			request.appendTLVString (Constants_DI.DesignerCurrentDocumentVersion, 81);
			request.appendTLVString (activation.computerName (), 84);
			request.appendTLVData (etherAddress, 79);
			request.appendTLVEnd ();
			if (_transaction.startQueryWithRequest (request, _delayedTransaction) == false)
				return;
				
			// Completion, failure and abort of this request all simply return the state to
			// qsNoQuery.
			_queryState = QueryState.qsActivationRequest;
		}
	}
}
