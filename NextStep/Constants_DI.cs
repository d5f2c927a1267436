/*
 * Collects the program's shared fixed values in one class. Compile-time const numbers and
 * characters encode enumerations, face and axis indices, and bit masks. Static NSString fields
 * hold keys, messages and protocol strings. A few mutable statics hold cursors and flags, and two
 * small static helpers are ns and isfinite. The static fields are built by the type's static
 * initializer in textual order the first time one is touched, so a field that reads another
 * (kRequestNonceLength reads kRequestNonce) must stay below it. Initialization also calls
 * Methods_di for the zero geometry values, so a failure there surfaces as a
 * TypeInitializationException on every later use of the class.
 */
using NextStep.Definitions;
using System;

namespace NextStep
{
	/// <summary>
	/// Apart from five int instance fields (Add, Subtract, Multiply, Divide and Invalid), every
	/// member is const or static, so members are read through the type name, e.g.
	/// Constants_DI.XAxis, without creating an instance.
	/// </summary>
	public class Constants_DI
	{
		public const int count = 0;
		public int Add;
		public int Subtract;
		public int Multiply;
		public int Divide;
		public const int GAP = 5;

		public const float ZOOM_MIDPOINT = 0.32f;
		public const float LOG_OF_ZOOM_RANGE = 11.29f;
		public const float SUPER_ZOOM_MIDPOINT = 0.52085f;
		public const float LOG_OF_SUPER_ZOOM_RANGE = 64.439f;

		public const bool OkayToPrintStackTrace = true;

		/// <summary>
		/// The three pixel distances rise 7 &lt; 20 &lt; 50. TINY has the same value as
		/// DESIGNER_HANDLE_WIDTH, but they are separate constants, and changing one leaves the
		/// other as it is.
		/// </summary>
		public const int TINY = 7; //pixels

		public const int PROXIMATE = 20; //pixels

		public const int SIGNIFICANT = 50; //pixels

		/// <summary>
		/// NoDirection is 0 and every other direction is a distinct single bit (1, 2, 8, 16, 32,
		/// 64, with 4 left out), so directions can be combined with | and tested with &amp;. For
		/// example UpRight | DownLeft is 40, and 40 &amp; Up is 0.
		/// </summary>
		public const int NoDirection = 0;
		public const int Up = 1;
		public const int Down = 2;
		public const int UpRight = 8;
		public const int UpLeft = 16;
		public const int DownLeft = 32;
		public const int DownRight = 64;

		/// <summary>
		/// Each field gets its own NSString, created once when the static fields initialize. Fields
		/// with equal text stay separate objects: DesignerRectXKey and DesignerAxisKey both hold
		/// "X". Whether two such keys match therefore depends on how NSString compares, not on
		/// which field was used.
		/// </summary>
		public static NSString NewLine = new NSString("\n");
		public static NSString CarriageReturn = new NSString("\r");
		public static NSString LineFeed = new NSString("\f");
		public static NSString WhiteSpace = new NSString(" ");
		public static NSString DesignerRectXKey = new NSString("X");
		public static NSString DesignerRectYKey = new NSString("Y");
		public static NSString DesignerRectWidthKey = new NSString("Width");
		public static NSString DesignerRectHeightKey = new NSString("Height");
		public static NSString DefaultColumnIdentifier = new NSString("Default");
		/// <summary>
		/// These four values come from Methods_di calls made during type initialization. The fields
		/// are not readonly, so assigning a new value to one, for example DPZeroRect, changes what
		/// every later reader of that field gets. MaximumLimits passes 100000 twice, the same
		/// number as KINDA_LARGE, but the two are not linked.
		/// </summary>
		public static DPPoint DPZeroPoint = Methods_di.DPMakePoint(0, 0);
		public static DPSize DPZeroSize = Methods_di.DPMakeSize(0, 0);
		public static DPRect DPZeroRect = Methods_di.DPMakeRect(0, 0, 0, 0);
		public static Limits MaximumLimits = Methods_di.MakeLimits(100000, 100000);
        public static NSString RegistrantKey = ns("Registrant");
        public static NSString ComputerNameKey = ns("Computer Name");
        public static NSString ExpirationDateKey = ns("Expiration Date");
		public static NSString ActivationCodeKey = ns("Activation Code");
		public static NSString ActivationSignatureKey = ns("Activation Signature");
		/// <summary>
		/// Messages for failed license checks. invalidLicense and expiredLicense end in a space, so
		/// a version or a date can be appended straight after them without adding a separator.
		/// </summary>
		public static NSString noLicense = ns("no known valid license");
		public static NSString invalidData = ns("activation data invalid");
		public static NSString invalidFormat = ns("activation format invalid");
		public static NSString invalidLicense = ns("license only valid for version ");
		public static NSString expiredLicense = ns("license expired on ");
		public static NSString invalidSignature = ns("activation signature invalid");
		public static NSString invalidHardwareID = ns("license is not for this machine");

		/// <summary>
		/// Most failures have a plain message and an _F twin with a printf-style %s slot for detail
		/// text. ALREADY_CONNECTED, BAD_SOCKET_DESCRIPTOR, INVALID_BUFFER, MALLOC_FAILED,
		/// NOT_CONNECTED and NOT_LISTENING have only the plain form. The %s is not a .NET {0}
		/// placeholder, so string.Format leaves it untouched.
		/// </summary>
		public static NSString SOCKET_EX_ACCEPT_FAILED = ns("Socket: Accept failed");
		public static NSString SOCKET_EX_ACCEPT_FAILED_F = ns("Socket: Accept failed: %s");
		public static NSString SOCKET_EX_ALREADY_CONNECTED = ns("Socket: Already connected");
		public static NSString SOCKET_EX_BAD_SOCKET_DESCRIPTOR = ns("Socket: Bad socket descriptor");
		public static NSString SOCKET_EX_BIND_FAILED = ns("Socket: Bind failed");
		public static NSString SOCKET_EX_BIND_FAILED_F = ns("Socket: Bind failed: %s");
		public static NSString SOCKET_EX_CANT_CREATE_SOCKET = ns("Socket: Can't create socket");
		public static NSString SOCKET_EX_CANT_CREATE_SOCKET_F = ns("Socket: Can't create socket: %s");
		public static NSString SOCKET_EX_CONNECT_FAILED = ns("Socket: Connect failed");
		public static NSString SOCKET_EX_CONNECT_FAILED_F = ns("Socket: Connect failed: %s");
		public static NSString SOCKET_EX_FCNTL_FAILED = ns("Socket: Fcntl failed");
		public static NSString SOCKET_EX_FCNTL_FAILED_F = ns("Socket: Fcntl failed: %s");
		public static NSString SOCKET_EX_HOST_NOT_FOUND = ns("Socket: Host not found");
		public static NSString SOCKET_EX_HOST_NOT_FOUND_F = ns("Socket: Host not found: %s");
		public static NSString SOCKET_EX_INVALID_BUFFER = ns("Socket: Invalid buffer");
		public static NSString SOCKET_EX_LISTEN_FAILED = ns("Socket: Listen failed");
		public static NSString SOCKET_EX_LISTEN_FAILED_F = ns("Socket: Listen failed: %s");
		public static NSString SOCKET_EX_MALLOC_FAILED = ns("Socket: Malloc failed");
		public static NSString SOCKET_EX_NOT_CONNECTED = ns("Socket: Not connected");
		public static NSString SOCKET_EX_NOT_LISTENING = ns("Socket: Not listening");
		public static NSString SOCKET_EX_RECV_FAILED = ns("Socket: Recv failed");
		public static NSString SOCKET_EX_RECV_FAILED_F = ns("Socket: Recv failed: %s");
		public static NSString SOCKET_EX_SELECT_FAILED = ns("Socket: Select failed");
		public static NSString SOCKET_EX_SELECT_FAILED_F = ns("Socket: Select failed: %s");
		public static NSString SOCKET_EX_SEND_FAILED = ns("Socket: Send failed");
		public static NSString SOCKET_EX_SEND_FAILED_F = ns("Socket: Send failed: %s");
		public static NSString SOCKET_EX_SETSOCKOPT_FAILED = ns("Socket: Setsockopt failed");
		public static NSString SOCKET_EX_SETSOCKOPT_FAILED_F = ns("Socket: Setsockopt failed: %s");

		public const int SMALLSOCKETS_VERSION = 96;

		/**
		 * This is the default value for a socket when we don't know what it should be.  Senders
		 * should make sure, though, that they're sending a bona fide value.
		 */
		public const int SOCKET_DEFAULT_READ_BUFFER_SIZE = 4096;
		public const int SOCKET_MAX_PENDING_CONNECTIONS = 5;

		/**
		 * This value is used when a port number is not valid.  The senders of messages
		 * must use their own valid port numbers.
		 */
		public const int SOCKET_INVALID_PORT = 0;
		/// <summary>
		/// -1 lies outside the range of real descriptors, which POSIX socket calls give as
		/// non-negative integers. Port 0 likewise cannot be the target of a connection, which is
		/// why each value can stand for none.
		/// </summary>
		public const int SOCKET_INVALID_DESCRIPTOR = -1;

		/// <summary>
		/// The stored text, not the field name, is what a key matches. DesignerDimensionsKey holds
		/// "Dimensionals" while DesignerOldDimensionsKey holds "Dimensions", so editing either text
		/// changes which entry that key names.
		/// </summary>
		public static NSString Designer3DBoundsKey = ns("Bounds3D");
		public static NSString DesignerFollowerKey = ns("Follower");
		public static NSString DesignerDimensionsKey = ns("Dimensionals");
		public static NSString DesignerOldDimensionsKey = ns("Dimensions");

		public static NSString GLRenderSetupKey = ns("GLRenderSetup");

		/// <summary>
		/// Wraps s in a new NSString on every call and caches nothing. Each field initialized with
		/// ns therefore owns a distinct instance even when its text repeats another field's, as
		/// DesignerNameKey and DesignerGraphicNameKey do with "Name".
		/// </summary>
		public static NSString ns(string s)
		{
			return (new NSString(s));
		}

		/// <summary>
		/// Returns false for positive or negative infinity and for NaN, and true for every other
		/// double, including zero, negatives and subnormals. For example isfinite(1.0 / 0.0) and
		/// isfinite(0.0 / 0.0) are false, while isfinite(-1E+308) is true. NaN needs Double.IsNaN
		/// as here, because NaN compares unequal to every value, itself included.
		/// </summary>
		public static bool isfinite(double d)
		{
			if ((Double.IsInfinity(d)) || (Double.IsNaN(d)))
				return false;
			return true;
		}

		/// <summary>
		/// Character codes are unique only within their own group. 'D' here is also
		/// UseDefaultExpressionForm, Data and DetailsViewType, and 'A' is also
		/// UseAnalyzedExpressionForm, After and SecretAnswer. A stored code must be compared only
		/// with constants of the group it came from.
		/// </summary>
		public const char Divisions = 'D';
		public const char Angle = 'A';
		public const char Rise = 'V';
		public const char Run = 'H';

		/// <summary>
		/// Cylinder axis descriptors use the same numbers as XAxis, YAxis and ZAxis (0, 1, 2). One
		/// can stand where the other is expected only while both lists keep these values.
		/// </summary>
		public const int CYLINDER_DESC_X_AXIS = 0;
		public const int CYLINDER_DESC_Y_AXIS = 1;
		public const int CYLINDER_DESC_Z_AXIS = 2;

		public const float CAMERA_SWIVEL_SCALE = 0.5f;

		public const int FUDGE_FRAME_OUTWARD = 10;

		/// <summary>
		/// Like OkayToPrintStackTrace and TEST_PERFORMANCE_ENHANCEMENT, these flags are const. The
		/// compiler copies their values into each assembly that uses them and treats guarded code
		/// as fixed at build time, so switching one means rebuilding every caller, not just this
		/// file.
		/// </summary>
		public const bool DEBUG_DRAW_SCENE = false;
		public const bool DEBUG_DRAW_BOXES = false;
		public const bool DEBUG_DRAW_PLANE = false;
		public const bool OLD_DEBUG_CREATE_OBJECT = false;

		public const int TEST_PERFORMANCE_ENHANCEMENT = 0; //0 is off; 1 is quick and dirty Service level and 2 is the real deal of looking through the route cache.

		public const bool DRAW_SELECTION_PLANE = false;

		/// <summary>
		/// The cursor fields have no initializer, so each reads as null until other code assigns
		/// it; the static initializer creates no cursor.
		/// </summary>
		public static NSCursor GrabCursor;
		public static NSCursor SnapCursor;
		public static NSCursor CloneCursor;
		public static NSCursor ObjectCursor;
		public static NSCursor SelectCursor;
		public static NSCursor ResizeTLCursor;
		public static NSCursor ResizeTRCursor;
		public static NSCursor ResizeBLCursor;
		public static NSCursor ResizeBRCursor;
		public static NSCursor DimensionCursor;
		public static NSCursor DrillDownCursor;
		public static NSCursor MagnifierCursor;
		public static NSCursor ConstrainDragCursor;
		public static NSCursor ConstrainGrabCursor;
		public static NSCursor ConstrainCloneCursor;
		public static NSCursor ResizeVerticalCursor;
		public static NSCursor ResizeHorizontalCursor;
		public static NSCursor ConstrainResizeTLCursor;
		public static NSCursor ConstrainResizeTRCursor;
		public static NSCursor ConstrainResizeBLCursor;
		public static NSCursor ConstrainResizeBRCursor;
		public static NSCursor ConstrainVerticalCursor;
		public static NSCursor ConstrainDimensionCursor;
		public static NSCursor ConstrainHorizontalCursor;
		public static NSCursor ConstrainGrabVerticalCursor;
		public static NSCursor ConstrainGrabHorizontalCursor;

		/// <summary>
		/// Drawing-purpose codes compare as case-sensitive chars. DesignDrawing ('d') shares its
		/// letter with DependentExpressionForm, and ResizeHandles ('h') differs only in case from
		/// Run and ComputerName ('H').
		/// </summary>
		public const char HitTest = 't';
		public const char RubberBanding = 'r';
		public const char DesignDrawing = 'd';
		public const char ResizeHandles = 'h';

		/// <summary>
		/// Expression-form codes fall into two sets: uppercase I, F, D and A, and lowercase v, n,
		/// s, d and c. ExpressionDataType at the end of the class takes its values from
		/// ForceExpressionForm and IgnoreExpressionForm, so changing either letter changes it too.
		/// </summary>
		public const char IgnoreExpressionForm = 'I';
		public const char ForceExpressionForm = 'F';
		public const char UseDefaultExpressionForm = 'D';
		public const char UseAnalyzedExpressionForm = 'A';
		public const char ValueExpressionForm = 'v';
		public const char NamedExpressionForm = 'n';
		public const char ScaledExpressionForm = 's';
		public const char DependentExpressionForm = 'd';
		public const char CustomExpressionForm = 'c';

		/// <summary>
		/// ULTRA_SMALL and ULTRA_LARGE are doubles, but SMALL is the int 0. A check against SMALL
		/// compares with exact zero, not with a tolerance such as ULTRA_SMALL or VALUE_THRESHOLD
		/// (0.00002).
		/// </summary>
		public const double ULTRA_SMALL = 1E-20;
		public const double ULTRA_LARGE = 1E+18;
		public const int SMALL = 0;
		public const int KINDA_LARGE = 100000;
		public const double VALUE_THRESHOLD = 0.00002;

		/// <summary>
		/// Dimension indices use the axis numbers: Width 0 with XAxis, Depth 1 with YAxis, Height 2
		/// with ZAxis.
		/// </summary>
		public const int Width = 0;
		public const int Depth = 1;
		public const int Height = 2;

		/// <summary>
		/// The value 64 matches the sixty-fourth-of-an-inch step given by AMERICAN_INCREMENT; the
		/// metric count is 2.
		/// </summary>
		public const float AMERICAN_KERF_INCREMENTS = 64;

		public const float METRIC_KERF_INCREMENTS = 2;

		/// <summary>
		/// Both increments are in pixels. 72 / 64 = 1.125 gives AMERICAN_INCREMENT at
		/// PIXELS_PER_INCH, and 28.34646 / 10 = 2.834646, one millimetre at PIXELS_PER_CENTIMETER,
		/// gives METRIC_INCREMENT. These are repeated literals, not computed values, so changing
		/// the pixel rates leaves them as they are.
		/// </summary>
		public const float METRIC_INCREMENT = 2.834646F;
		public const float AMERICAN_INCREMENT = 1.125F;	// the smallest progression of ruler units is one sixty-fourth of an inch. (= 1.125 / 2)

		/// <summary>
		/// In the same pixel units, METRIC_MINIMUM is 1 mm and METRIC_MAXIMUM 1 cm (28.34646).
		/// AMERICAN_MINIMUM 4.5 is 72 / 16, a sixteenth of an inch, and AMERICAN_MAXIMUM 27 is 72 ×
		/// 3 / 8, three-eighths of an inch.
		/// </summary>
		public const float METRIC_MINIMUM = 2.834646f;
		public const float METRIC_MAXIMUM = 28.34646f;
		public const float AMERICAN_MINIMUM = 4.5f;
		public const float AMERICAN_MAXIMUM = 27f;

		public const int Block = 0;
		public const int Cylinder = 1;

		/// <summary>
		/// Operation codes 0 to 3 and data tags 100 to 103 sit in separate ranges, and result codes
		/// start at 200. A number from one of these groups cannot be mistaken for one from another.
		/// </summary>
		public const int OP_NO_OP = 0;
		public const int OP_ACTIVATE = 1;
		public const int OP_FIND_VERSION_UPGRADE = 2;
		public const int OP_FIND_ACTIVATION_CODE_UPGRADE = 3;

		public const int DATA_ACTIVATION_CODE = 100;
		public const int DATA_HARDWARE_ID = 101;
		public const int DATA_LICENSE_ID = 102;
		public const int DATA_VERSION_STRING = 103;

		/// <summary>
		/// Result codes form three groups by hundreds: 200 to 204, 300 and 301, and 400. A new code
		/// belongs inside its hundred. ERROR_OK shares the value 200 with kHTTPResponseOK, but the
		/// two are unrelated constants.
		/// </summary>
		public const int ERROR_OK = 200; // return from NetworkLicenseProtocolTransaction()
		public const int ERROR_UNRECOGNIZED_OPERATION = 201;
		public const int ERROR_ACTIVATION_DECLINED = 202;
		public const int ERROR_NOT_AVAILABLE = 203;
		public const int ERROR_NO_SUCH_LICENSE = 204;

		public const int ERROR_SERVER_NOT_AVAILABLE = 300; // return from OnlinePing
		public const int ERROR_SERVER_PROBLEM = 301;

		public const int ERROR_LOCAL_PROBLEM = 400;

		public static char[] UnicodeForCylinder = new char[] { '%', 'ï' };
		public static char[] UnicodeForBlock = new char[] { '%', '¡' };
		public static char[] UnicodeForCheckmark = new char[] { '\'', '\x13' };

		public static NSString MarkerForCylinder = new NSString("C");

		public static NSString UserAgentName = ns("TelnoNo");
		/// <summary>
		/// The header ends with a newline and the footer begins with one. Header + body + footer
		/// therefore puts an encoded body on lines of its own between the two markers, and the
		/// response pair is built the same way.
		/// </summary>
		public static NSString RequestHeader = ns("-----BEGIN ENCODED REQUEST-----\n");	// not configurable
		public static NSString RequestFooter = ns("\n-----END ENCODED REQUEST-----\n");	// not configurable
		public static NSString ResponseHeader = ns("-----BEGIN ENCODED RESPONSE-----\n");	// not configurable
		public static NSString ResponseFooter = ns("\n-----END ENCODED RESPONSE-----\n");	// not configurable
		/// <summary>
		/// These hold exception names as NSString text, not exception types.
		/// </summary>
		public static NSString InvalidResponseException = ns("InvalidResponseException");
		public static NSString CannotConnectException = ns("CannotConnectException");
		public static NSString CannotReadResponseException = ns("CannotReadResponseException");

		public const int kHTTPResponseOK = 200;

		public static NSString kHTTPPOSTRequest = ns("POST");
		public static NSString kHTTPContentTypeHeader = ns("Content-Type");
		public static NSString kHTTPContentLengthHeader = ns("Content-Length");
		public static NSString kHTTPUserAgentHeader = ns("User-Agent");
		public static NSString kHTTPCacheControlHeader = ns("Cache-Control");
		public static NSString kHTTPPragmaHeader = ns("Pragma");
		public static NSString kHTTPContentMD5Header = ns("Content-MD5");
		public static NSString kHTTPDateHeader = ns("Date");

		public static NSString kHTTPNoCache = ns("no-cache");
		public static NSString kRequestBodyMIMEType = ns("application/x-binary");
		/// <summary>
		/// Half of SOCKET_DEFAULT_READ_BUFFER_SIZE (2048 against 4096), though the two sizes are
		/// set independently.
		/// </summary>
		public const int kHTTPReadBufferSize = 2048;

		public static NSString DesignerCuttingDiagramShouldChange = ns("Cutting Diagram Should Change");
		public static NSString enableGroupSelecting = ns("Stop Arranging Objects in Containing Group");
		public static NSString enableGroupEditing = ns("Arrange Objects in Group");

		/// <summary>
		/// One-letter keys for dimension data. Some letters recur with other meanings: "X" is also
		/// DesignerRectXKey, "A" also AlphaKey, and "D" also DistributionCodeKey.
		/// </summary>
		public static NSString DesignerAxisKey = ns("X");
		public static NSString DesignerVisibileKey = ns("V");
		public static NSString DesignerWitnessPositionKey = ns("W");
		public static NSString DesignerDimensionPositionKey = ns("P");
		public static NSString DesignerDistanceFromObjectKey = ns("O");
		public static NSString DesignerPre13DimensionPositionKey = ns("D");
		public static NSString DesignerPre13DistanceFromObjectKey = ns("F");
		public static NSString DesignerDistanceAlongDimensionLineKey = ns("A");
		/// <summary>
		/// Character forms of the three positions whose int forms are SNAP_BEFORE, SNAP_MIDDLE and
		/// SNAP_AFTER (0, 1, 2), kept in the same order.
		/// </summary>
		public const char Before = 'B';
		public const char Middle = 'M';
		public const char After = 'A';

		public static NSString DesignerValueKey = ns("Value");
		public static NSString DesignerElementKey = ns("Element");
		public static NSString DesignerDimensionKey = ns("Dimension");
		public static NSString DesignerExpressionKey = ns("Expression");
		public static NSString HueKey = ns("H");
		public static NSString SaturationKey = ns("S");
		public static NSString BrightnessKey = ns("B");
		public static NSString AlphaKey = ns("A");
		public static NSString HueKeyPre0200 = ns("Hue");
		public static NSString SaturationKeyPre0200 = ns("Saturation");
		public static NSString BrightnessKeyPre0200 = ns("Brightness");
		public static NSString AlphaKeyPre0200 = ns("Alpha");

		public static NSString EmptyString = ns("");

		/// <summary>
		/// These sizes are related only by hand-done arithmetic. HALF_FONT_GAP 5 is FONT_GAP / 2 as
		/// a float, and WITNESS_GAP equals FONT_GAP at 10.
		/// </summary>
		public const int MINGAP = 3;
		public const int FONT_GAP = 10;
		public const int WITNESS_GAP = 10;
		public const float HALF_FONT_GAP = 5;

		/// <summary>
		/// TWO_ARROWHEAD_LENGTHS is 2 × ARROWHEAD_LENGTH (20), and ARROWS_AND_FONT_GAP is that plus
		/// FONT_GAP (20 + 10 = 30). They are literals, so changing ARROWHEAD_LENGTH or FONT_GAP
		/// leaves them at their current values.
		/// </summary>
		public const int ARROWHEAD_WIDTH = 3;
		public const int ARROWHEAD_LENGTH = 10;
		public const int TWO_ARROWHEAD_LENGTHS = 20;
		public const int ARROWS_AND_FONT_GAP = 30;
		public const int OUTIE_ARROW_LENGTH = 20;

		public static NSString DesignerDocumentVersionKey = ns("DocumentVersion");
		public static NSString DesignerNextIdentifierKey = ns("NextIdentifier");
		public static NSString DesignerCuttingDiagramKey = ns("CuttingDiagram");
		public static NSString DesignerUnitsManagerKey = ns("UnitsManager");
		public static NSString DesignerPrintInfoKey = ns("PrintInfo");
		public static NSString DesignerGroupKey = ns("Group");

		public static NSString DesignerToggleRefersToDiagramNotification = ns("DesignerToggleRefersToDiagram");
		public static NSString DesignerGraphicDidChange = ns("DesignerGraphicDidChange");

		public static NSString DesignerFollowerOrientationKey = ns("FollowerOrientation");
		public static NSString DesignerSmartObjectType = ns("Hierarchal Object");
		public static NSString DesignerOldFollowerFaceKey = ns("FollowerFace");
		public static NSString DesignerRotatedKey = ns("Rotated");
		/// <summary>
		/// Three kind letters and three column numbers (0, 1, 2), listed in the same order.
		/// </summary>
		public const char KeyKind = 'K';
		public const char LockKind = 'L';
		public const char ValueKind = 'V';
		public const int NAME_COLUMN = 0;
		public const int LOCK_COLUMN = 1;
		public const int VALUE_COLUMN = 2;
		public static NSString DesignerIndexKey = ns("Index");

		/// <summary>
		/// Unlike the constants, these three are mutable state shared by the whole process. An
		/// assignment, such as setting GraphicsClassInitialized to true, is seen by every later
		/// reader, and the class applies no locking to them.
		/// </summary>
		public static NSCursor CrosshairCursor = null;
		public static bool GraphicsClassInitialized = false;
		public static double DesignerDefaultPasteCascadeDelta = 0;

		/// <summary>
		/// Twelve indices, 0 to 11, each named for two faces, so an array indexed by them needs 12
		/// slots.
		/// </summary>
		public const int TopRight = 0;
		public const int TopLeft = 1;
		public const int TopFront = 2;
		public const int TopBack = 3;
		public const int FrontRight = 4;
		public const int FrontLeft = 5;
		public const int BottomRight = 6;
		public const int BottomLeft = 7;
		public const int BottomFront = 8;
		public const int BottomBackv = 9;
		public const int BackRight = 10;
		public const int BackLeftv = 11;

		/// <summary>
		/// Equals the count of XAxis, YAxis and ZAxis (0 to 2), so it can serve as the length of a
		/// per-axis array.
		/// </summary>
		public const int NUMBER_OF_AXES = 3;

		/// <summary>
		/// Six face indices, 0 to 5, with iNoFace (-1) outside that range; a face index is valid
		/// exactly when it lies from 0 to 5.
		/// </summary>
		public const int iNoFace = -1;
		public const int iTop = 0;
		public const int iBottom = 1;
		public const int iFront = 2;
		public const int iBack = 3;
		public const int iRight = 4;
		public const int iLeft = 5;

		/// <summary>
		/// Letter forms of the faces. Letters within this set must differ, so Bottom is 'U' because
		/// 'B' is Back. CUTTING_DIAGRAM_VIEW_FACE is the same char as Front.
		/// </summary>
		public const char NoFace = 'N';
		public const char Top = 'T';
		public const char Bottom = 'U';
		public const char Front = 'F';
		public const char Back = 'B';
		public const char Right = 'R';
		public const char Left = 'L';
		public const char CUTTING_DIAGRAM_VIEW_FACE = 'F';

		public const int XAxis = 0;
		public const int YAxis = 1;
		public const int ZAxis = 2;

		/// <summary>
		/// π / 180 ≈ 0.0174533, so 90 × DEGREES_TO_RADIANS ≈ 1.5708. As a float it carries about
		/// seven significant digits.
		/// </summary>
		public const float DEGREES_TO_RADIANS = 0.0174533f;

		public const int OFFSET_OUT_OF_RANGE_LIMIT = 20000000;
		public const int DEGREE_THRESHOLD_FOR_SNAP = 4;

		/// <summary>
		/// MINIMUM_VIEWING_INCLINATION (271) is larger than MAXIMUM_VIEWING_INCLINATION (89.9).
		/// Taken as degrees, 271 is -89 modulo 360, so the pair bounds angles near zero from either
		/// side. VIEWING_INCLINATION_CUTOFF (180) lies between 89.9 and 271.
		/// </summary>
		public const float MAXIMUM_VIEWING_INCLINATION = 89.9f;
		public const float MINIMUM_VIEWING_INCLINATION = 271;
		//! It is not an error to have an inclination of 90 degrees, 180, or 270.
		public const float VIEWING_INCLINATION_CUTOFF = 180;

		public static NSString DesignerShowAsOneObjectInBOMKey = ns("ShowAsOneObjectInBOM");
		public static NSString DesignerPropagatesFillKey = ns("ApplyFillToContainedObjects");
		public static NSString DesignerPropagatesLineKey = ns("ApplyOutlineToContainedObjects");
		public static NSString DesignerShowsContainedNamesKey = ns("ShowsContainedNames");
		public static NSString DesignerShowsContainedDimensionsKey = ns("ShowsContainedDimensions");
		public static NSString DesignerShowsContainedObjectsKey = ns("ShowsContainedObjects");
		public static NSString DesignerSnapsToContainedObjectsKey = ns("SnapsToContainedObjects");
		public static NSString DesignerContainedObjectSelectabilityKey = ns("ContainedObjectSelectability");
		public static NSString DesignerAppearsOnlyInCuttingDiagramsKey = ns("AppearsOnlyInCuttingDiagrams");
		public static NSString DesignerNameKey = ns("Name");
		public static NSString DesignerValuesKey = ns("Values");
		public static NSString DesignerExpressionsKey = ns("Expressions");

		public static NSString DesignerAttributeDeletionWarning = ns("Can't delete (has dependencies)");

		public static NSString DesignerCantUndoPromotionWarning = ns("WARNING: Can't undo promotion");

		public static NSString DesignerCantEditExpressionsWarning = ns("Can't edit: Requires Authoring Mode");

		/// <summary>
		/// -1 lies outside the axis indices 0 to 2, as iNoFace lies outside the face indices 0 to
		/// 5.
		/// </summary>
		public const int IGNORE_AXIS = -1;

		public const float ALPHA_MINIMUM = 0.005F;
		public const int NUMBER_OF_DIMENSION_OBJECTS = 6;

		/// <summary>
		/// Knob numbers run 0 to 9, with 0 as NoKnob; TotalKnobs (10) counts all of them, NoKnob
		/// included.
		/// </summary>
		public const int NoKnob = 0;
		public const int UpperLeftKnob = 1;
		public const int UpperMiddleKnob = 2;
		public const int UpperRightKnob = 3;
		public const int MiddleLeftKnob = 4;
		public const int CenterKnob = 5;
		public const int MiddleRightKnob = 6;
		public const int LowerLeftKnob = 7;
		public const int LowerMiddleKnob = 8;
		public const int LowerRightKnob = 9;
		public const int TotalKnobs = 10;

		public const int NoKnobsMask = 0;
		/// <summary>
		/// Each mask is 1 shifted left by its knob number, so bit 0 stays clear. UpperLeftKnobMask
		/// is 2, CenterKnobMask 1 &lt;&lt; 5 = 32, and LowerRightKnobMask 1 &lt;&lt; 9 = 512.
		/// </summary>
		public const int UpperLeftKnobMask = 1 << UpperLeftKnob;
		public const int UpperMiddleKnobMask = 1 << UpperMiddleKnob;
		public const int UpperRightKnobMask = 1 << UpperRightKnob;
		public const int MiddleLeftKnobMask = 1 << MiddleLeftKnob;
		public const int CenterKnobMask = 1 << CenterKnob;
		public const int MiddleRightKnobMask = 1 << MiddleRightKnob;
		public const int LowerLeftKnobMask = 1 << LowerLeftKnob;
		public const int LowerMiddleKnobMask = 1 << LowerMiddleKnob;
		public const int LowerRightKnobMask = 1 << LowerRightKnob;
		public const int AllKnobsMask = 4063;

		/// <summary>
		/// Unit systems are numbered 0 to 2, and each bit mask below is 1 shifted by the system's
		/// number. AmericanBitMask is written as the literal 1, the same value as 1 &lt;&lt;
		/// American.
		/// </summary>
		public const int American = 0;
		public const int Metric = 1;
		public const int Obscure = 2;

		public const int AmericanBitMask = 1;
		public const int MetricBitMask = 1 << Metric;
		public const int ObscureBitMask = 1 << Obscure;

		public const int MoveFirst = 0;
		public const int MoveBefore = 1;
		public const int MoveAfter = 2;
		public const int MoveLast = 3;

		public const int Selecting = 0;
		public const int Zooming = 1;
		public const int CreatingBlocks = 2;
		public const int CreatingCylinders = 3;

		public const char InspectorDecides = 'I';
		public const char ShowsExpressions = 'E';
		public const char ShowsValues = 'V';

		/// <summary>
		/// The four negative codes (Faces -4 up to Vertices -1) and the four codes 0 to 3 are
		/// separated by sign alone.
		/// </summary>
		public const int Faces = -4;
		public const int Dimensions = -3;
		public const int Edges = -2;
		public const int Vertices = -1;
		public const int Elements = 0;
		public const int AuthoredAttributes = 1;
		public const int FacesAndDimensions = 2;
		public const int MaximumAsElements = 3;

		public const int DesignerSizeIdentifier = 0;
		public const int DesignerPointIdentifier = 1;
		public const int DesignerExtentIdentifier = 2;
		public const int DesignerCenterIdentifier = 3;

		/// <summary>
		/// These letters recur in other groups: 'P' is also Password, 'S' also
		/// SECURITY_INFORMATION_SUBMIT and NEW_PASSWORD_SUBMIT, 'D' also Divisions, and 'N' also
		/// NoFace. They are distinct only inside this list.
		/// </summary>
		public const char None = 'N';
		public const char Data = 'D';
		public const char Full = 'F';
		public const char AllowPasswordRequest = 'P';
		public const char Security = 'S';

        /// <summary>
        /// Registration field codes are case-sensitive chars: 'a' OldSecretAnswer against 'A'
        /// SecretAnswer, 'p' OldPassword against 'P' Password, and 'c' City against 'C' Country.
        /// </summary>
        public const char RegistrationCode = 'R';
		public const char OldSecretAnswer = 'a';
		public const char MeansOfContact = 'M';
		public const char SecretQuestion = 'Q';
		public const char SecretAnswer = 'A';
		public const char ComputerName = 'H';
		public const char OldPassword = 'p';
		public const char AddressOne = '1';
		public const char AddressTwo = '2';
		public const char FirstName = 'f';
		public const char LastName = 'l';
		public const char Password = 'P';
		public const char Country = 'C';
		public const char Email = 'E';
		public const char Phone = 't';
		public const char State = 's';
		public const char City = 'c';
		public const char Zip = 'z';

		/// <summary>
		/// Bit positions run 1 to 16 and position 0 is not used, so maskNone (0) means no field at
		/// all.
		/// </summary>
		public const int bitZip = 1;
		public const int bitCity = 2;
		public const int bitState = 3;
		public const int bitPhone = 4;
		public const int bitEmail = 5;
		public const int bitCountry = 6;
		public const int bitPassword = 7;
		public const int bitLastName = 8;
		public const int bitFirstName = 9;
		public const int bitAddressTwo = 10;
		public const int bitAddressOne = 11;
		public const int bitComputerName = 12;
		public const int bitSecretAnswer = 13;
		public const int bitSecretQuestion = 14;
		public const int bitMeansOfContact = 15;
		public const int bitRegistrationCode = 16;

		/// <summary>
		/// Each mask is 1 shifted by its bit position: maskZip is 1 &lt;&lt; 1 = 2 and
		/// maskRegistrationCode 1 &lt;&lt; 16 = 65536. All sixteen ORed together give 131070, which
		/// fits in an int. Membership is tested with &amp;: (maskEmail | maskPhone) is 48, and 48
		/// &amp; maskEmail is 32, nonzero.
		/// </summary>
		public const int maskRegistrationCode = 1 << bitRegistrationCode;
		public const int maskMeansOfContact = 1 << bitMeansOfContact;
		public const int maskSecretQuestion = 1 << bitSecretQuestion;
		public const int maskSecretAnswer = 1 << bitSecretAnswer;
		public const int maskComputerName = 1 << bitComputerName;
		public const int maskAddressOne = 1 << bitAddressOne;
		public const int maskAddressTwo = 1 << bitAddressTwo;
		public const int maskFirstName = 1 << bitFirstName;
		public const int maskLastName = 1 << bitLastName;
		public const int maskPassword = 1 << bitPassword;
		public const int maskCountry = 1 << bitCountry;
		public const int maskEmail = 1 << bitEmail;
		public const int maskPhone = 1 << bitPhone;
		public const int maskState = 1 << bitState;
		public const int maskCity = 1 << bitCity;
		public const int maskZip = 1 << bitZip;
		public const int maskNone = 0;

		public const int LONG_FIELD_LENGTH = 64;
		public const int SHORT_FIELD_LENGTH = 16;

		/// <summary>
		/// Submit and cancel use the same letters in both dialogs ('S' and 'C'), so a code tells
		/// the action but not which dialog it came from.
		/// </summary>
		public const char NEW_PASSWORD_CANCEL = 'C';
		public const char NEW_PASSWORD_SUBMIT = 'S';
		public const char SECURITY_REQUEST_NEW_PASSWORD = 'N';
		public const char SECURITY_INFORMATION_SUBMIT = 'S';
		public const char SECURITY_INFORMATION_CANCEL = 'C';

		/// <summary>
		/// DESIGNER_HALF_HANDLE_WIDTH is exactly half of DESIGNER_HANDLE_WIDTH (3.5 = 7 / 2). As
		/// floats, a handle centred on position p spans p - 3.5 to p + 3.5 with no rounding.
		/// </summary>
		public const float DESIGNER_HALF_HANDLE_WIDTH = 3.5f;
		public const float DESIGNER_HANDLE_WIDTH = 7;

		public static NSString LicensesKey = ns("Licenses");
		public static NSString ActiveLicenseKey = ns("Active License");

		/// <summary>
		/// Int forms of the four repeater types, 0 to 3, in the same order as the char forms Row,
		/// Column, Stairs and Tiles below.
		/// </summary>
		public const int nRow = 0;
		public const int nColumn = 1;
		public const int nStairs = 2;
		public const int nTiles = 3;

		/// <summary>
		/// Int forms of the four spacing kinds, 0 to 3, ordered like the chars NoGap, FixedGap,
		/// CenterToCenter and HasRange.
		/// </summary>
		public const int nNoGap = 0;
		public const int nFixedGap = 1;
		public const int nCenterToCenter = 2;
		public const int nHasRange = 3;

		public const int EXTRA_SECTIONS_IN_STRUCTURE_VIEW = 3;

		/// <summary>
		/// Row through Tiles equal DesignerRowRepeater through DesignerTilesRepeater. NoGap through
		/// HasRange equal DesignerNoSpacing, DesignerGapSpacing, DesignerCenterSpacing and
		/// DesignerStairSpacing. Each pair is two separate constants with the same value, so both
		/// sides need the same edit.
		/// </summary>
		public const char Row = 'R';
		public const char Column = 'C';
		public const char Stairs = 'S';
		public const char Tiles = 'T';

		public const char NoGap = 'n';
		public const char FixedGap = 'g';
		public const char CenterToCenter = 'c';
		public const char HasRange = 'r';

		/// <summary>
		/// SNAP_START and SNAP_END are ±1E+20, far beyond OFFSET_OUT_OF_RANGE_LIMIT (2E+7), so any
		/// coordinate within that limit lies strictly between them. For example -5000 and 5000 both
		/// satisfy SNAP_START &lt; x &lt; SNAP_END.
		/// </summary>
		public const float SNAP_END = 1E+20f;
		public const float SNAP_START = -1E+20f;
		public const int SNAP_BEFORE = 0;
		public const int SNAP_MIDDLE = 1;
		public const int SNAP_AFTER = 2;
		public const float SNAP_LINE_WIDTH = 0.6f;
		public const float SNAP_EMPHASIS_WIDTH = 1.5f;
		public const int SNAP_HORIZONTAL = 0;
		public const int SNAP_VERTICAL = 1;
		public const float SNAP_MICRO_TOLERANCE = 0.01f;

		public const int STEPS_TO_CACHE_OUT = 10;

		/// <summary>
		/// 72 pixels to the inch; 28.34646 is 72 / 2.54, the same scale per centimetre.
		/// </summary>
		public const float PIXELS_PER_INCH = 72f;
		public const float PIXELS_PER_CENTIMETER = 28.34646f;
		/// <summary>
		/// 9 pixels is an eighth of an inch at PIXELS_PER_INCH (72 / 8).
		/// </summary>
		public const float MINIMUM_GRID_SPACING = 9f;

		/// <summary>
		/// Eight corner indices, 0 to 7. The top four come first, then the bottom four in the same
		/// front/back, right/left order, so adding 4 turns a top corner into the bottom corner
		/// below it (TopBackLeft 3 becomes BottomBackLeft 7).
		/// </summary>
		public const int TopFrontRight = 0;
		public const int TopFrontLeft = 1;
		public const int TopBackRight = 2;
		public const int TopBackLeft = 3;
		public const int BottomFrontRight = 4;
		public const int BottomFrontLeft = 5;
		public const int BottomBackRight = 6;
		public const int BottomBackLeft = 7;

		public const float FIT_THRESHOLD = 0.5f;
		public const float FIT_MARGIN = 5f;

		public static NSString DesignerLockKey = ns("Lock");
		public static NSString DesignerLockValueKey = ns("Lock Value");
		public static NSString DesignerLockExpressionKey = ns("Lock Expression");

		/// <summary>
		/// Parser messages are short lowercase phrases with no final punctuation;
		/// DesignerParseTreeDoublecheckError and DesignerEmptyExpressionError further down follow
		/// the same form.
		/// </summary>
		public static NSString DesignerParserUnknownUnitsError = ns("unknown units");
		public static NSString DesignerParserDivisionByZeroError = ns("division by zero");
		public static NSString DesignerParserUnknownOperatorError = ns("unknown operator");
		public static NSString DesignerParserUnknownAttributeError = ns("unknown attribute");
		public static NSString DesignerParserUnknownCharacterError = ns("unknown character");
		public static NSString DesignerParserMissingParenthesisError = ns("missing closing parenthesis");
		public static NSString DesignerParserMalformedExpressionError = ns("malformed expression");
		public static NSString DesignerParserAttributeSelfReferenceError = ns("self-referential attribute");

		/// <summary>
		/// Preference keys: the text, spaces and capitals included, is the key itself. Editing a
		/// phrase such as "Object Snap Radius" changes which entry the key matches.
		/// </summary>
		public static NSString AuthoringModeKey = ns("Object Authoring Mode");
		public static NSString NewDimensionsAreVisibleKey = ns("New Dimensions Are Visible");
		public static NSString UseAquaWindowStyleKey = ns("Use Aqua Window Style");
		public static NSString OpensLastSavedFileOnRelaunchKey = ns("Opens Last Saved File On Relaunch");
		public static NSString DefaultStationeryKey = ns("Default Stationery");
		public static NSString InstallationPathKey = ns("Installation Path");
		public static NSString ShowNewDocumentDialogKey = ns("Show New Document Dialog");
		public static NSString DialogAffectsDefaultStationeryKey = ns("Dialog Affects Default Stationery");
		public static NSString LastSavedFileKey = ns("Last Saved File");
		public static NSString FirstTimeUserKey = ns("First Time User");
		public static NSString ShortDocNameKey = ns("Doc");
		public static NSString OwnerNameKey = ns("Owner's Name");
		public static NSString ObjectSnapRadiusKey = ns("Object Snap Radius");
		public static NSString ListItemColorSaturationKey = ns("List Item Color Saturation");
		public static NSString ObjectSnapEnabledKey = ns("Object Snap Enabled");
		public static NSString ObjectSnapColorKey = ns("Object Snap Color");
		public static NSString InstructionsColorKey = ns("Instructions Color");
		public static NSString RulerColorKey = ns("Ruler Color");
		public static NSString RulerTicksColorKey = ns("Ruler Ticks Color");
		public static NSString DefaultDistanceToDimensionsKey = ns("Default Distance To Dimensions");
		public static NSString ElementsAreNamedMathematicallyKey = ns("Elements Are Named Mathematically");
		public static NSString Experimental3DRenderingKey = ns("Experimental 3D Rendering");
		public static NSString FullyQualifyNamesKey = ns("Fully Qualify Names");
		public static NSString WindowSnapKey = ns("Window Snap");
		public static NSString AutoTileWindowsKey = ns("Auto-tile Windows");
		public static NSString AutoHideInspectorAndControlsKey = ns("Auto-hide Inspector and Controls");
		public static NSString WindowArrangementKey = ns("Window Arrangement");
		public static NSString ShowsElementsInHierarchyKey = ns("Show Elements In Hierarchy");
		public static NSString MentionDocumentInFullyQualifiedNameKey = ns("Mention Document In Fully-Qualified Names");
		public static NSString MentionDocumentByNameInFullyQualifiedNameKey = ns("Mention Document By Name In Fully-Qualified Names");

		/// <summary>
		/// The compiler joins the two literals into one string before ns wraps it; the text ends
		/// with a newline.
		/// </summary>
		public static NSString ActivationCodeExplanation = ns("Enter your license activation code into this box (first erasing this message), " +
		  "then hit Enter.  If you don't have an activation code, you may acquire one, by visiting:\n");

		public static NSString DesignerPreferenceDidChange = ns("Preference Did Change");
		public static NSString DesignerLicenseDidChange = ns("License Did Change");
		public static NSString NameOfPreferencesWindow = ns("Preferences");

		public static NSString RegistrationCodeKey = ns("R");
		public static NSString DistributionCodeKey = ns("D");

		public static NSString publicKey = ns("MIIBCgKCAQEAuJt+fM5/KuomW0UgNUbpADXW6FaxT94abZeYckyI+4cGw/7vzCTs\\\r\n\t\t\tEOpYJEo/5WR3NduLLywc94OEGwYXJbbTpefharYHv5xRRJOdMDzNkVe5dXJNCZcf\\\r\n\t\t\tRu+yb+l2O1ZkSeWmUd7U5k1LC/KkcN2y5Zev7AVabEx6TXv3JqNHCje8KXwpUt9Q\\\r\n\t\t\tettHFD7KxQueY5HuvuxZQgIYQJVr1/IX5r6jxb9o6krhDyVyrX9bdPJyMrUcpSU+\\\r\n\t\t\tuBdAjfLsQ6P00U/E2PhQjRzstm9z86T3Er08Uc87epVzwDmZpC7/P8ZJTty+HLAV\\\r\n\t\t\tC4I8EaEzvPnXupdf5VGQ8Px4lz1e0qB0oQIDAQAB");
		public static NSString PermissionsCountKey = ns("Permissions Count");
		public static NSString SecretQuestionKey = ns("Secret Question");
		public static NSString RegistrantIDKey = ns("Registrant ID");
		public static NSString PermissionsKey = ns("Permissions");
		/// <summary>
		/// Field names and stored text differ here: AddressOneKey holds "Address", AddressTwoKey
		/// "Subordinate Address" and CountryKey "Country Code".
		/// </summary>
		public static NSString AddressOneKey = ns("Address");
		public static NSString AddressTwoKey = ns("Subordinate Address");
		public static NSString FirstNameKey = ns("First Name");
		public static NSString LastNameKey = ns("Last Name");
		public static NSString CountryKey = ns("Country Code");
		public static NSString EmailKey = ns("Email");
		public static NSString PhoneKey = ns("Phone");
		public static NSString StateKey = ns("State");
		public static NSString CityKey = ns("City");
		public static NSString ZipKey = ns("Zip");
		public static NSString LicenseDecommissionFailureString = ns("Could not deactivate your license registration, try again later");
		public static NSString ClientCancelButtonString = ns("Cancel");
		public static NSString EnterRegistrationString = ns("You may now enter your personal and security information, below");
		public static NSString ConnectionAbortedString = ns("Synchronization with CyvoVio server was cancelled");
		public static NSString YouAreRegisteredString = ns("You are registered");
		public static NSString ContactingServerString = ns("Synchronizing with CyvoVio server ...");
		public static NSString TransactionNotStarted = ns("Licensing server is not available, please check your internet connection");
		public static NSString ContactServerString = ns("Synchronize with CyvoVio Server");
		public static NSString CannotContactServer = ns("Please check the box labeled 'Allow Contact with CyvoVio Server,' in Registration preferences");
		public static NSString ConnectNotAllowed = ns("To synchronize, please check the checkbox below -- the one labeled 'Allow Contact with CyvoVio Server'");
		public static NSString DecryptedReplyBad = ns("The response of the license server was garbled");
		public static NSString RegistrationURL = ns("http://licensing.cyvovio.example/register.cgi");
		public const int kAuthenticationTagLength = 16;
		public static byte[] pubkey = new byte[256];

		/// <summary>
		/// Record type codes for the registration messages, with TLV_END as 0. Requests take 1 to
		/// 6, replies 11 to 13 and 21 to 27, input controls 40 to 44, and fields 60 to 95. Every
		/// code in the block is distinct, so one number identifies one record type.
		/// </summary>
		public const int TLV_END = 0;
		public const int TLV_REGISTER_REQUEST = 1;
		public const int TLV_ACTIVATION_REQUEST = 2;
		public const int TLV_SERVER_KEY_REQUEST = 3;
		public const int TLV_PING_REQUEST = 4;
		public const int TLV_DECOMMISSION_REQUEST = 5;
		public const int TLV_NEW_PASSWORD_REQUEST = 6;
		public const int TLV_REGISTER_REPLY_MORE = 11;
		public const int TLV_REGISTER_REPLY_ERROR = 12;
		public const int TLV_REGISTER_REPLY_ID = 13;
		public const int TLV_ACTIVATION_REPLY_ERROR = 21;
		public const int TLV_ACTIVATION_REPLY_OK = 22;
		public const int TLV_PING_RESPONSE = 23;
		public const int TLV_DECOMMISSION_ERROR = 24;
		public const int TLV_DECOMMISSION_OK = 25;
		public const int TLV_NEW_PASSWORD_ERROR = 26;
		public const int TLV_NEW_PASSWORD_OK = 27;
		public const int TLV_REG_INPUT_ENABLE = 40;
		public const int TLV_REG_INPUT_MARK = 41;
		public const int TLV_REG_DATA_QUESTIONS = 42;
		public const int TLV_REG_DATA_COUNTRY_CODES = 43;
		public const int TLV_REG_DATA_MEANS_OF_CONTACT = 44;
		/// <summary>
		/// Field codes run without gaps from 60 (TLV_REG_FIELD_REGCODE) to 95
		/// (TLV_REG_FIELD_OS_VERSION), 36 codes in all.
		/// </summary>
		public const int TLV_REG_FIELD_REGCODE = 60;
		public const int TLV_REG_FIELD_EMAIL = 61;
		public const int TLV_REG_FIELD_LASTNAME = 62;
		public const int TLV_REG_FIELD_FIRSTNAME = 63;
		public const int TLV_REG_FIELD_PHONE = 64;
		public const int TLV_REG_FIELD_ADDRESS_ONE = 65;
		public const int TLV_REG_FIELD_ADDRESS_TWO = 66;
		public const int TLV_REG_FIELD_CITY = 67;
		public const int TLV_REG_FIELD_ZIP = 68;
		public const int TLV_REG_FIELD_STATE = 69;
		public const int TLV_REG_FIELD_COUNTRY = 70;
		public const int TLV_REG_FIELD_SECRET_QUESTION = 71;
		public const int TLV_REG_FIELD_SECRET_ANSWER = 72;
		public const int TLV_REG_FIELD_NOTICE = 73;
		public const int TLV_REG_FIELD_DISTCODE = 74;
		public const int TLV_REG_FIELD_SUBMIT_LABEL = 75;
		public const int TLV_REG_FIELD_OLD_PASSWORD = 76;
		public const int TLV_REG_FIELD_REGISTRANT_ID = 77;
		public const int TLV_REG_FIELD_PERMISSIONS = 78;
		public const int TLV_REG_FIELD_HARDWARE_ID = 79;
		public const int TLV_REG_FIELD_NEW_PASSWORD = 80;
		public const int TLV_REG_FIELD_VERSION = 81;
		public const int TLV_REG_FIELD_OLD_SECRET_ANSWER = 82;
		public const int TLV_REG_FIELD_OLD_EMAIL = 83;
		public const int TLV_REG_FIELD_COMPUTERNAME = 84;
		public const int TLV_REG_FIELD_EXPIRATION = 85;
		public const int TLV_REG_FIELD_EXPIRATION_VERSION = 86;
		public const int TLV_REG_FIELD_PRODUCT_ID = 87;
		public const int TLV_REG_FIELD_OLD_ACTIVATION_CODE = 88;
		public const int TLV_REG_FIELD_LICENSE_ID = 89;
		public const int TLV_REG_FIELD_LICENSE_DESCRIPTION = 90;
		public const int TLV_REG_FIELD_LICENSE_STATUS_VALID = 91;
		public const int TLV_REG_FIELD_LICENSE_STATUS_INVALID = 92;
		public const int TLV_REG_FIELD_ACTIVATION_SIGNATURE = 93;
		public const int TLV_REG_FIELD_PLATFORM = 94;
		public const int TLV_REG_FIELD_OS_VERSION = 95;


		public static NSString AlterSecurityInformationString = ns("Alter My Security Information");
		public static NSString SubmitNewInformationString = ns("Submit New Information");
		public static NSString OkayToContactServerKey = ns("Check For TelnoNo Updates");
		public static NSString IssueNewPasswordString = ns("Generate and Email me a New Password");
		public static NSString EnterSecurityString = ns("Enter Your Security Information, Below");
		public static NSString EnableThisPanelKey = ns("Enable this panel");
		public static NSString SecretQuestionsKey = ns("Secret Questions");
		public static NSString MeansOfContactKey = ns("Means Of Contact");
		public static NSString CountryCodesKey = ns("Country Codes");

		/// <summary>
		/// SpacingIdentifier, MinimumIdentifier and MaximumIdentifier hold the same text as
		/// DesignerSpacingKey, DesignerMinimumKey and DesignerMaximumKey below, as separate
		/// NSString objects.
		/// </summary>
		public static NSString KeyIdentifier = ns("Key");
		public static NSString RequiredIdentifier = ns("Required");
		public static NSString OptionalIdentifier = ns("Optional");
		public static NSString SpacingIdentifier = ns("Spacing");
		public static NSString MinimumIdentifier = ns("Minimum");
		public static NSString MaximumIdentifier = ns("Maximum");

		/// <summary>
		/// DesignerGapKey stores as "FixedGap", the same word as the FixedGap char constant's name
		/// but unrelated to its value 'g'.
		/// </summary>
		public static NSString DesignerGapKey = ns("FixedGap");
		public static NSString DesignerCountKey = ns("Count");
		public static NSString DesignerSpacingKey = ns("Spacing");
		public static NSString DesignerInUseKey = ns("InUse");
		public static NSString DesignerRowAxisKey = ns("RowAxis");
		public static NSString DesignerMinimumKey = ns("Minimum");
		public static NSString DesignerMaximumKey = ns("Maximum");
		public static NSString DesignerConstantsKey = ns("Constants");
		public static NSString DesignerColumnAxisKey = ns("ColumnAxis");
		public static NSString DesignerFirstRepeatKey = ns("FirstRepeat");
		public static NSString DesignerHasPartialsKey = ns("HasPartials");
		public static NSString DesignerLockedCountKey = ns("LockedCount");
		public static NSString DesignerSpacingTypeKey = ns("SpacingType");
		public static NSString DesignerRepeaterAxisKey = ns("RepeaterAxis");
		public static NSString DesignerInitiallyWasKey = ns("InitiallyWas");
		public static NSString DesignerRepeaterTypeKey = ns("RepeaterType");
		public static NSString DesignerSkipsLastFewKey = ns("SkipsLastFew");
		public static NSString DesignerSkipsFirstFewKey = ns("SkipsFirstFew");
		public static NSString DesignerOriginalGraphicKey = ns("OriginalGraphic");
		public static NSString DesignerMaximumRepetitionsKey = ns("MaximumRepetitions");
		public static NSString DesignerOrientOnCenterlineKey = ns("OrientOnCenterline");

		public static NSString SaturationViewString = ns("colors will seem darker in tables");

		public static NSString StationeryResourceKey = ns("Stationery");
		public static NSString DesignerModificationDateKey = ns("ModificationDate");
		public static NSString DesignerCopyrightKey = ns("Copyright");
		public static NSString DesignerAuthorKey = ns("Author");
		public static NSString SmartObjectsResourceKey = ns("Smart Objects");
		/// <summary>
		/// These five are built with new NSString directly instead of through ns, giving the same
		/// result: one new instance per field.
		/// </summary>
		public static NSString DesignerCuttingDiagramGeometryKey = new NSString("CuttingDiagramGeometry");
		public static NSString DesignerGraphicsGeometryKey = new NSString("GraphicsGeometry");
		public static NSString Designer2DGeometryKey = new NSString("2DGeometry");
		public static NSString Designer3DGeometryKey = new NSString("3DGeometry");
		public static NSString DesignerGeometryKey = new NSString("Geometry");
		public static NSString UndoStrings = ns("UndoStrings");
		public static NSString HOFDocumentType = ns("CyvoVioHierarchalObjectFormat");

		/// <summary>
		/// Several keys store text unlike their field names: DesignerFillKey is "DrawsFill",
		/// DesignerStrokeKey "DrawsStroke", DesignerPreambleKey "Designer", and
		/// DesignerVisibilityKey further down "Visible".
		/// </summary>
		public static NSString DesignerFillKey = ns("DrawsFill");
		public static NSString DesignerPathKey = ns("Path");
		public static NSString DesignerClassKey = ns("Class");
		public static NSString DesignerStrokeKey = ns("DrawsStroke");
		public static NSString DesignerColorsKey = ns("Colors");
		public static NSString DesignerObjectKey = ns("Object");
		public static NSString DesignerRotateKey = ns("Rotate");
		public static NSString DesignerLayoutKey = ns("Layout");
		public static NSString DesignerRepeatKey = ns("Repeat");
		public static NSString DesignerLibraryKey = ns("Library");
		public static NSString DesignerOpacityKey = ns("Opacity");
		public static NSString Designer2DBoundsKey = ns("Bounds2D");
		public static NSString DesignerPreambleKey = ns("Designer");
		public static NSString DesignerDocumentKey = ns("Document");
		public static NSString DesignerUntitledKey = ns("Untitled");
		public static NSString DesignerSetValueKey = ns("SetValue");
		public static NSString DesignerDesignGroup = ns("Design Group");
		public static NSString DesignerTemplatesKey = ns("Templates");
		public static NSString DesignerHierarchyKey = ns("Hierarchy");
		public static NSString DesignerStructureKey = ns("Structure");
		public static NSString DesignerShowsNameKey = ns("ShowsName");
		public static NSString DesignerFillColorKey = ns("FillColor");
		public static NSString DesignerAttributeKey = ns("Attribute");
		public static NSString DesignerAttributesKey = ns("Attributes");
		public static NSString DesignerVisibilityKey = ns("Visible");
		public static NSString DesignerControllerKey = ns("Controller");
		public static NSString DesignerViewingDataKey = ns("ViewingData");
		public static NSString DesignerPreferencesKey = ns("Preferences");
		public static NSString DesignerControllersKey = ns("Controllers");

		public static NSString NameOfInspectorsWindow = ns("Inspectors");

		/// <summary>
		/// DesignerGraphicNameKey holds "Name", the same text as DesignerNameKey.
		/// </summary>
		public static NSString DesignerGraphicNameKey = ns("Name");
		public static NSString DesignerGraphicPathKey = ns("GraphicPath");
		public static NSString DesignerStrokeColorKey = ns("StrokeColor");
		public static NSString DesignerRegistrationKey = ns("Registration");
		public static NSString DesignerGraphicsListKey = ns("GraphicsList");
		public static NSString DesignerObjectDidChange = ns("ObjectDidChange");
		public static NSString DesignerSetExpressionKey = ns("SetExpression");
		public static NSString DesignerSelectabilityKey = ns("Selectable");
		public static NSString DesignerDeleteabilityKey = ns("Deletable");
		public static NSString DesignerRepeaterDidChange = ns("RepeaterDidChange");
		public static NSString DesignerAttributeDidChange = ns("AttributeDidChange");
		public static NSString DesignerSelectionDidChange = ns("DesignerSelectionDidChange");
		public static NSString DesignerStrokeLineWidthKey = ns("StrokeLineWidth");
		public static NSString DesignerShowsDimensionsKey = ns("ShowsDimensions");
		/// <summary>
		/// DesignerOldDeleteabilityKey ("OkayToDelete") and DesignerOlderDeleteabilityKey
		/// ("OkaytoDelete") differ only by the case of one letter. They stay distinct only where
		/// keys compare case-sensitively.
		/// </summary>
		public static NSString DesignerOldDeleteabilityKey = ns("OkayToDelete");
		public static NSString DesignerDimensionsDidChange = ns("DimensionsDidChange");
		public static NSString DesignerUpdateAllInspectors = ns("UpdateAllInspectors");
		public static NSString DesignerAddAttributeToObject = ns("Add Authored Attribute to Object");
		public static NSString DesignerOlderDeleteabilityKey = ns("OkaytoDelete");
		/// <summary>
		/// Built once during static initialization by appending Build.Version to a fixed prefix;
		/// the stored NSString does not follow later changes to Build.Version.
		/// </summary>
		public static NSString DesignerCurrentDocumentVersion = ns("1.5.0." + Build.Version);
		public static NSString DesignerAddAttributeToDocument = ns("Add Authored Attribute to Document");
		public static NSString DesignerAbortEditingInHierarchy = ns("DesignerAbortEditingInHierarchy");
		public static NSString DesignerContainsSmartAttributesKey = ns("ContainsSmartAttributes");
		public static NSString DesignerRefreshBOMDataNotification = ns("DesignerRefreshBOMDataNotification");
		public static NSString DesignerRefreshBOMViewNotification = ns("DesignerRefreshBOMViewNotification");
		public static NSString DesignerSelectionInViewsShouldChange = ns("DesignerSelectionInViewsShouldChange");
		public static NSString DesignerFirstVersionWithExpressionForms = ns("1.4.2.1");
		public static NSString DesignerRefreshHierarchyViewNotification = ns("DesignerRefreshHierarchyView");
		public static NSString DesignerRefreshHierarchyDataNotification = ns("DesignerRefreshHierarchyData");
		public static NSString DesignerRefreshHierarchySelectionsNotification = ns("DesignerRefreshHierarchySelections");
		public static NSString DesignerParseTreeDoublecheckError = ns("expression doublecheck failure");
		public static NSString DesignerEmptyExpressionError = ns("empty expression");

		public static NSString MetricTypesKey = new NSString("MetricTypes");
		public static NSString UsesDecimalsKey = new NSString("UsesDecimals");
		public static NSString ObscureTypesKey = new NSString("ObscureTypes");
		public static NSString AmericanTypesKey = new NSString("AmericanTypes");
		public static NSString DecimalDigitsKey = new NSString("DecimalDigits");
		public static NSString UnitsAreLockedKey = new NSString("UnitsAreLocked");
		public static NSString DesignerSawKerfKey = new NSString("SawKerf");
		public static NSString ShowsLargerUnitsKey = new NSString("ShowsLargerUnits");
		public static NSString UnitsAreSynchronizedKey = new NSString("UnitsAreSynchronized");
		public static NSString FineGridLinesPerUnitKey = new NSString("FineGridLinesPerUnit");
		public static NSString RulerMeasurementUnitsKey = new NSString("RulerMeasurementUnits");
		public static NSString UnitsPerCoarseGridLineKey = new NSString("UnitsPerCoarseGridLine");

		/// <summary>
		/// Layout names in string form, matched by name with the char codes InCorner, AtRight,
		/// Below and Other further down ('C', 'R', 'B', 'O').
		/// </summary>
		public static NSString sInCorner = ns("InCorner");
		public static NSString sAtRight = ns("AtRight");
		public static NSString sBelow = ns("Below");
		public static NSString sOther = ns("Other");

		/// <summary>
		/// Strings for four of the five view types below; TwoDOldViewType ('O') has no string here.
		/// </summary>
		public static NSString sTwoD = ns("2D");
		public static NSString sThreeD = ns("3D");
		public static NSString sDetails = ns("Details");
		public static NSString sMaterials = ns("Materials");

		public const char TwoDViewType = '2';
		public const char ThreeDViewType = '3';
		public const char TwoDOldViewType = 'O';
		public const char DetailsViewType = 'D';
		public const char MaterialsViewType = 'M';

		public const char InCorner = 'C';
		public const char AtRight = 'R';
		public const char Below = 'B';
		public const char Other = 'O';

		/// <summary>
		/// WindowPositionKey and WindowLocationKey hold different text, so they name two different
		/// entries.
		/// </summary>
		public static NSString ViewTypeKey = new NSString("ViewType");
		public static NSString ShowsRulerKey = new NSString("ShowsRuler");
		public static NSString XAxisColorKey = new NSString("XAxisColor");
		public static NSString YAxisColorKey = new NSString("YAxisColor");
		public static NSString ZAxisColorKey = new NSString("ZAxisColor");
		public static NSString ShowsNamesKey = new NSString("ShowsNames");
		public static NSString WindowFrameKey = new NSString("WindowFrame");
		public static NSString ShowsOriginKey = new NSString("ShowsOrigin");
		public static NSString SnapsToGridKey = new NSString("SnapsToGrid");
		public static NSString RenderingModeKey = new NSString("RenderingMode");
		public static NSString ShowsFineGridKey = new NSString("ShowsFineGrid");
		public static NSString FineGridColorKey = new NSString("FineGridColor");
		public static NSString PrintAreaColorKey = new NSString("PrintAreaColor");
		public static NSString ShowsPrintAreaKey = new NSString("ShowsPrintArea");
		public static NSString WindowPositionKey = new NSString("WindowPosition");
		public static NSString WindowLocationKey = new NSString("WindowLocation");
		public static NSString ShowsDimensionsKey = new NSString("ShowsDimensions");
		public static NSString ShowsCoarseGridKey = new NSString("ShowsCoarseGrid");
		public static NSString CoarseGridColorKey = new NSString("CoarseGridColor");
		public static NSString SelectedFacesColorKey = new NSString("SelectedFacesColor");
		public static NSString ShowsCuttingDiagramKey = new NSString("ShowsCuttingDiagram");
		public static NSString DimensionLinesColorKey = new NSString("DimensionLinesColor");
		public static NSString HiddenDimensionsColorKey = new NSString("HiddenDimensionsColor");
		public static NSString ShowsHiddenDimensionsKey = new NSString("ShowsHiddenDimensions");
		public static NSString ShowsInvisibleObjectsKey = new NSString("ShowsInvisibleObjects");
		public static NSString SelectedDimensionsColorKey = new NSString("SelectedDimensionsColor");
		public static NSString OrientationCubetteColorKey = new NSString("OrientationCubetteColor");

		/// <summary>
		/// The nonces are the ASCII bytes of the words REQUEST (7 bytes) and REPLY (5 bytes).
		/// </summary>
		public static byte[] kRequestNonce = new byte[] { (byte) 'R', (byte) 'E', (byte) 'Q', (byte) 'U', (byte) 'E', (byte) 'S', (byte) 'T' };
		public static byte[] kReplyNonce = new byte[] { (byte) 'R', (byte) 'E', (byte) 'P', (byte) 'L', (byte) 'Y' };

		/// <summary>
		/// Taken from the arrays during static initialization. This works only because the arrays
		/// are declared above; moved higher, the lengths would read null arrays and the initializer
		/// would throw.
		/// </summary>
		public static int kRequestNonceLength = kRequestNonce.Length;
		public static int kReplyNonceLength = kReplyNonce.Length;
		public static uint kNetworkEvents = 27u;

		/// <summary>
		/// A static int, not a const, so it can be reassigned at run time and is read from this
		/// class on each use instead of being copied into callers.
		/// </summary>
		public static int DEFAULT_NUMBER_OF_ATTRIBUTES_FOR_3D_GRAPHIC = 9;

		/// <summary>
		/// Block and line keys share the text "Origin" (Designer3DBlockOriginKey and
		/// Designer3DLineOriginKey) while staying separate objects.
		/// </summary>
		public static NSString Designer3DBlockOriginKey = ns("Origin");
		public static NSString Designer3DBlockExtentKey = ns("Extent");
		public static NSString Designer3DBlockSizeKey = ns("Size");
		public static NSString Designer3DLineOriginKey = ns("Origin");
		public static NSString Designer3DLineTerminusKey = ns("Terminus");
		public static NSString VectorKey = ns("Vector");
		/// <summary>
		/// These two use an explicit (NSString) conversion from string instead of ns; NSString
		/// defines what that conversion returns.
		/// </summary>
		public static NSString kDesignerOpenGLHitRecord_designerGraphicKey = (NSString)"DesignerGraphic";
		public static NSString kDesignerOpenGLHitRecord_zNearKey = (NSString)"zNear";

		/// <summary>
		/// Describe a 16-bit unsigned digit. MAXDIGIT 0xFFFF is its largest value and DIGITBITS its
		/// width. DIGIT_TOPBIT and DIGITHIBIT are the same value, 0x8000 = 1 &lt;&lt; 15, its
		/// highest bit.
		/// </summary>
		public const ushort MAXDIGIT = unchecked((ushort)0xFFFF);
		public const ushort DIGIT_TOPBIT = unchecked((ushort)0x8000);
		public const int DIGITBITS = 16;
		public const ushort DIGITHIBIT = unchecked((ushort)((unchecked((ushort)1) << 15)));

		/// <summary>
		/// Passes are numbered 0 to 5, and kNumRenderingPasses (6) is one past the last. It can
		/// size an array indexed by pass and bound a loop such as p = 0 while p &lt; 6.
		/// </summary>
		public const int kRenderingPass_other = 0;
		public const int kRenderingPass_transformed = 1;
		public const int kRenderingPass_transparent = 2;
		public const int kRenderingPass_lines = 3;
		public const int kRenderingPass_transformedLines = 4;
		public const int kRenderingPass_text = 5;
		public const int kNumRenderingPasses = 6;
		public int Invalid = 0;

		/// <summary>
		/// Flags are stored in documents as these strings; any other text reads as NO.
		/// </summary>
		public static NSString YESNSString = ns("YES");
		public static NSString NONSString = ns("NO");

		/// <summary>
		/// A repeater's axes U, V and W: indices 0 to 2 into its per-axis counts, in the same order
		/// as XAxis, YAxis and ZAxis.
		/// </summary>
		public const int DI_U = 0;
		public const int DI_V = 1;
		public const int DI_W = 2;

		/// <summary>
		/// Repeater types, as the repeat panel's buttons create them ('R', 'C', 'S', 'T'); files
		/// before the RepeaterType key stored the character's code under InitiallyWas.
		/// </summary>
		public const char DesignerRowRepeater = 'R';
		public const char DesignerColumnRepeater = 'C';
		public const char DesignerStairsRepeater = 'S';
		public const char DesignerTilesRepeater = 'T';

		/// <summary>
		/// Repeater spacing types. A new repeater starts with 'n' (no gap), stairs with 'r' (a range
		/// of spacings); the repeat panel enables the gap field for 'g'.
		/// </summary>
		public const char DesignerNoSpacing = 'n';
		public const char DesignerGapSpacing = 'g';
		public const char DesignerCenterSpacing = 'c';
		public const char DesignerStairSpacing = 'r';

		/// <summary>
		/// View orientations as the repeater reads them, the same letters as the face codes above.
		/// Unrotated is the view from the top, looking down the W axis.
		/// </summary>
		public const char DesignerFront = 'F';
		public const char DesignerBack = 'B';
		public const char DesignerLeft = 'L';
		public const char DesignerRight = 'R';
		public const char DesignerUnrotated = 'T';

		/// <summary>
		/// Parsing states for attributes whose value is set by the program: the bounds of a repeat
		/// keep their expression forms; index attributes are plain values and are never morphed.
		/// </summary>
		public static class ExpressionDataType
		{
			/// <summary>
			/// Both values copy outer constants, so DataTypeLength is 'F' (ForceExpressionForm) and
			/// DataTypeLinear is 'I' (IgnoreExpressionForm). The nested class names them
			/// unqualified because a nested type sees its enclosing class's members.
			/// </summary>
			public const char DataTypeLength = ForceExpressionForm;
			public const char DataTypeLinear = IgnoreExpressionForm;
		}
	}
}
