namespace TelnoNo.DataModel {
	using System;
	using NextStep;
	using System;
	using System.IO;
	using System.Net;
	using System.Windows.Forms;
	using CFStreamEventType = NextStep.Definitions.CFStreamEventType;

	/*
		ServerTransaction represents a query to the SecureServer.
	*/
	public class ServerTransaction : NSObject {

		// INSTANCE VARIABLES

		protected NSURL url;
		protected Stream hReadstream;
		protected NSMutableData hReply;
		protected NSTimer timer;
		protected SecureTransaction delegateSecure;

		private string _connectionErrorMessage = null;

		private Timer _callBackTimer;
		private WebResponse _callBackTimerHResponse;

		// INSTANCE METHODS

		// initialize the query
		public virtual NSObject initWithURL(NSURL _url) {
			// Fields are set only when the base init succeeds; this is returned either way.
			if(init() != null) {
				url = (NSURL) _url.retain();
				hReply = null;
				hReadstream = null; // we have no stream
				timer = null;
				delegateSecure = null; // we haven't started anything
			}
			return this;
		}

		public override void dealloc() {
			abortQuery();

			url.autorelease();
			if(timer != null) {
				timer.autorelease();
			}
			if(delegateSecure != null) {
				delegateSecure.autorelease();
			}
			base.dealloc();
		}

		// to operate a function like this:  POST /cgi-bin/MyProg.exe HTTP/1.0
		// create a POST stream and write a body to it
		public virtual bool startQueryWithRequest(NSData _request, SecureTransaction _client) {

			WindowsLog(ConfidentialityLevel.minimum, "startQueryWithRequest BEGIN");
			if(hReply != null) {
				hReply = null;
			}

			WindowsLog(ConfidentialityLevel.high, "setting up url {0}", url.absoluteString().winString);

			Uri objUri = new Uri(url.absoluteString().winString); 
			HttpWebRequest hWebRequest = (HttpWebRequest) WebRequest.Create(objUri);
			if (hWebRequest == null)
				return false;

			hWebRequest.Method = "POST";
			hWebRequest.ProtocolVersion = HttpVersion.Version10;
			System.Byte[] ByteArray = _request.bytes();
			hWebRequest.ContentType = "text/xml";
			hWebRequest.ContentLength = ByteArray.Length;
			NSData body = new NSData(ByteArray);
			WindowsLog(ConfidentialityLevel.minimum, "message body length is {0}", body.length());
			WindowsLog(ConfidentialityLevel.high,    "message body is [{0}]", body.FormatForSerialization());
			Stream hWritestream = null;
			WebResponse hResponse = null;

			// create query
			delegateSecure = (SecureTransaction) _client.retain(); // released when the query ends

			// write data, open and construct remote query
			try {

	            WindowsLog(ConfidentialityLevel.minimum, "Start connecting to server");
				// Applies to both GetRequestStream and GetResponse; when it expires a WebException
				// is thrown and caught below.
				hWebRequest.Timeout = 30000; // milliseconds
				hWritestream = hWebRequest.GetRequestStream();
				if(hWritestream == null) {
					return false;
				}
				hWritestream.Write(ByteArray, 0, ByteArray.Length);
				hWritestream.Close();
				// GetResponse blocks the calling thread until headers arrive or the timeout fires,
				// so the UI thread waits here.
				hResponse = hWebRequest.GetResponse();
	            WindowsLog(ConfidentialityLevel.minimum, "finished connecting to server");
			}
			catch(WebException ex) {
				if(hWritestream != null)
					hWritestream.Close();
				_connectionErrorMessage = ex.Message;
	            WindowsLog(ConfidentialityLevel.minimum, "Web Exception occured while connecting to server, error message is {0}", _connectionErrorMessage);
			    // Failures are reported through the same 500 ms timer as success, so the client is
			    // always told asynchronously, after this method has returned true.
			    _callBackTimer = new Timer();
			    _callBackTimer.Tick += new System.EventHandler(callBackTimerCallBack);
			    _callBackTimer.Interval = 500;
			    _callBackTimerHResponse = null;
			    _callBackTimer.Start();
			    // Returns true although the connection failed; the failure reaches the client only
			    // through queryFailedWithReason on the timer tick.
			    return true;
			}
			_callBackTimer = new Timer();
		    _callBackTimer.Tick += new EventHandler(callBackTimerCallBack);
		    _callBackTimer.Interval = 500;
		    _callBackTimerHResponse = hResponse;
		    _callBackTimer.Start();
		    WindowsLog(ConfidentialityLevel.minimum, "startQueryWithRequest END");
		    return true;
		}

        private void callBackTimerCallBack(object sender, System.EventArgs e) {
            // The timer fires once: it is stopped and disposed before dispatch, so a later query
            // can create its own.
            _callBackTimer.Stop();
            _callBackTimer.Dispose();
            _callBackTimer = null;
            if(_callBackTimerHResponse != null) {
                this.callBackWithStream(_callBackTimerHResponse, CFStreamEventType.HasBytesAvailable);
            } else if(_connectionErrorMessage != null) {
                delegateSecure.queryFailedWithReason((NSString)_connectionErrorMessage);
            } else {
                delegateSecure.queryFailedWithReason((NSString)"could not connect to server");
            }
        }

		// always call to release our query
		public virtual void abortQuery() {
			// Only a query with an open read stream is aborted; a query waiting for its timer tick
			// is not cancelled here.
			if(hReadstream != null) { // a query is active...stop it
				// don't reenter ourselves!
				stopQuery();

				// the user can no longer receive our response, since we delete it
				delegateSecure.queryAborted();

				// release client
				delegateSecure.autorelease();
				delegateSecure = null;
			}
		}

		public virtual bool queryActive() {
			return (hReadstream != null);
		}

		public virtual void stopQuery() {
			if(hReadstream != null) {
				hReadstream.Close();
				hReadstream = null;
				if(timer != null) {
					timer.invalidate();
					timer.autorelease();
					timer = null;
				}
			}
		}

		public virtual NSString decodeStreamError() {
			return null;
		}

		public virtual void timeoutWithTimer(NSTimer timer, NSObject info) {

			// terminate the buffer stream
			stopQuery();

			// send notification to client of time-out delegate, quit if we are already stopped (stream event beat us to it)
			if(delegateSecure != null) {
				delegateSecure.queryFailedWithReason((NSString)"server communication timed out");
				delegateSecure.autorelease();
				delegateSecure=null;
			}
		}

		public virtual void callBackEOF() {
			if(hReply == null) {
				delegateSecure.queryFailedWithReason((NSString)"could not obtain NSData reply body");
				delegateSecure.autorelease();
				delegateSecure = null;
			} else {
				// The client is detached before it is notified, so a new query it starts from
				// queryCompletedWithBody is not cleared by this method afterwards.
				SecureTransaction releaseMeAfferButBeforeCallingQueryCompletedWithBody = delegateSecure; // do not allow Boomerang queries here
				delegateSecure.autorelease();
				delegateSecure = null;
				releaseMeAfferButBeforeCallingQueryCompletedWithBody.queryCompletedWithBody(hReply);
				hReply = null;
			}
		}

		public virtual void callBackWithStream(WebResponse aWebResponse, CFStreamEventType event_) {

			WindowsLog(ConfidentialityLevel.minimum, "callBackWithStream BEGIN");
			System.Byte[] ByteArray = new System.Byte[8192];
			// Any earlier stream is closed before the new response stream replaces it.
			if(hReadstream != null) {
				hReadstream.Close();
				hReadstream = null;
			}
			WindowsLog(ConfidentialityLevel.minimum, "Getting Response Stream");
			hReadstream = aWebResponse.GetResponseStream();
			WindowsLog(ConfidentialityLevel.minimum, "Got Response Stream");
			// try to read a chunk off the socket
			switch(event_) {

				// ignore this event
				case CFStreamEventType.OpenCompleted: {
					break;
				}

				// have our first read...full speed ahead!
				case CFStreamEventType.HasBytesAvailable: {
				    WindowsLog(ConfidentialityLevel.minimum, "Start reading the buffer");
					// Only one read is made before the branch; a zero result falls through to the
					// end-of-data path below.
					int nRead = hReadstream.Read(ByteArray, 0, 8192);
				    System.Byte[] tempBuffer = new System.Byte[nRead];
				    System.Array.Copy(ByteArray, 0, tempBuffer, 0, nRead);
				    NSData testData = new NSData(tempBuffer);
			        WindowsLog(ConfidentialityLevel.minimum, "buffer length is {0}", testData.length());
			        WindowsLog(ConfidentialityLevel.high,    "buffer is [{0}]", testData.FormatForSerialization());
					if(nRead > 0) {
						// do only once: if this is our first bytes, init mutable data object
						if(hReply == null) {
							hReply = new NSMutableData(NSData.dataWithBytes(ByteArray, nRead));

                            // nRead and nBytesRead are int while ContentLength is long, so the
                            // comparisons widen to long.
                            int nBytesRead = nRead;
                            if(nBytesRead < aWebResponse.ContentLength) {
                                WindowsLog(ConfidentialityLevel.minimum, "Connection speed is too slow, need to read more");
                            }
                            // Loops until Content-Length bytes have arrived, or, for a response
                            // with no length header (-1), until the end of the stream. Read
                            // returns 0 at the end of the stream, which also ends a body shorter
                            // than its Content-Length.
                            while((nBytesRead < aWebResponse.ContentLength || aWebResponse.ContentLength < 0) && nRead > 0) {
                                if(hReadstream.CanRead) {
                                    nRead = hReadstream.Read(ByteArray, 0, 8192);
    						        hReply.appendBytes(ByteArray, nRead);
    						        nBytesRead += nRead;
    						        tempBuffer = new System.Byte[nRead];
                                    System.Array.Copy(ByteArray, 0, tempBuffer, 0, nRead);
    						        testData = new NSData(tempBuffer);
			                        WindowsLog(ConfidentialityLevel.minimum, "buffer length is {0}", testData.length());
			                        WindowsLog(ConfidentialityLevel.high,    "buffer is [{0}]", testData.FormatForSerialization());
                                }
                            }

							// if it is still null
							if(hReply == null) {
								stopQuery();
								delegateSecure.queryFailedWithReason((NSString)"could not obtain NSData reply object");
								delegateSecure.autorelease();
								delegateSecure = null;
								break;
							}
						} else {
							hReply.appendBytes(ByteArray, nRead);
						}
                        if(aWebResponse.ContentLength > 0 || nRead == 0) {
                            int totalBytesExpectedToRead = (int)aWebResponse.ContentLength;
                            // The reply is complete once Content-Length bytes have arrived or the
                            // stream has ended.
                            if(this.hReply.length() >= totalBytesExpectedToRead || nRead == 0) {
							    stopQuery();
							    callBackEOF();
                            }
                        }
					} else {
						if(nRead == 0) {
							stopQuery();
							callBackEOF();
						} else {
							NSString error = decodeStreamError();
							stopQuery();
							delegateSecure.queryFailedWithReason(error);
							delegateSecure.autorelease();
							delegateSecure = null;
						}
					}
					break;
				}

				// buffer stream shut us down...only a timeout case should trigger this
				// we will shut down the connection and signal the host
				case CFStreamEventType.EndEncountered: {
					if(hReply == null) {
						stopQuery();
						delegateSecure.queryFailedWithReason((NSString)"could not obtain NSData reply body");
						delegateSecure.autorelease();
						delegateSecure=null;
					} else {
						stopQuery();
						callBackEOF();
					}
					break;			
				}

				// decode the stream error and send it to our host
				// we will shut down the connection and signal the host
				case CFStreamEventType.ErrorOccurred: {
					NSString error = decodeStreamError();
					stopQuery();
					delegateSecure.queryFailedWithReason(error);
					delegateSecure.autorelease();
					delegateSecure = null;
					break;
				}

				// should never get this
				default: {
					stopQuery();
					delegateSecure.queryFailedWithReason(NSString.stringWithFormat("unknown stream event code: {0}", (Int32) event_));
					delegateSecure.autorelease();
					delegateSecure = null;
					break;
				}
			}
			WindowsLog(ConfidentialityLevel.minimum, "callBackWithStream END");
		}
	}

}
