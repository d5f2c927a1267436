/*
 * Runs the designer application as its document controller. On launch it fetches the shared
 * banners, inspector and preferences controllers, primes their tabs and shows the banner and
 * inspector windows. It opens documents from an untitled file, the last saved file or a given
 * path. A family of tiling methods places the inspector, banner and document windows relative to
 * one another, and the public tiling wrappers only act when safeForTiling agrees.
 * _okayToDoProximityTesting is the shared gate: opening a document sets it, and methods that move
 * windows clear it while they work and then restore it, so tiling calls made in the meantime do
 * nothing. Menu and toolbar actions are forwarded to the inspector or banners controller, and
 * validateMenuItem enables them according to the license and the current document state.
 */
using Microsoft.Win32;
using NextStep;
using NextStep.Definitions;
using System;
using System.Windows.Forms;

namespace TelnoNo.DataModel
{
	public class DesignerApplicationController : NSDocumentController
	{
		/// <summary>
		/// Assigned only in applicationWillFinishLaunching, after the version check passes; the
		/// tiling, action and termination methods use these three without null checks.
		/// </summary>
		protected DesignerPreferencesController _preferences;
		protected DesignerInspectorController _inspector;
		protected DesignerBannersController _banners;
		/// <summary>
		/// Gate read by safeForTiling and snapWindow. It starts false at launch, becomes true once
		/// any open path runs, and is cleared temporarily by methods that move windows, which save
		/// and restore its previous value.
		/// </summary>
		protected bool _okayToDoProximityTesting;
		/// <summary>
		/// Re-entrancy guard: true only while _applicationOpenUntitledFile is choosing or creating
		/// a document.
		/// </summary>
		protected bool _engagedInOpeningUntitledFile;
		/// <summary>
		/// Set when an untitled-open attempt produced no document; until launch finishes, it stops
		/// further attempts.
		/// </summary>
		protected bool _cancelledAttemptToOpen;
		/// <summary>
		/// Becomes true at the end of applicationDidFinishLaunching. After that, untitled opens no
		/// longer try the last saved file, and a cancelled attempt no longer blocks them.
		/// </summary>
		protected bool _didFinishLaunching;
		protected bool _arrangement;
		protected INibCode _parentFormCode;
		/// <summary>
		/// Loads the "Apology" nib into a new controller and retains it so it outlives this call. A
		/// null title keeps the nib's own title. It then hands over the delegate and brings the
		/// window to the front as key window.
		/// </summary>
		public static void displayApologyWithDelegate(NSObject delegate_, string title)
		{
			DesignerApologyController apologyController = (DesignerApologyController) new DesignerApologyController().initWithWindowNibName("Apology").retain();
			NSWindow window = apologyController.window();
			if (title != null)
				window.winTitle = title;
			apologyController.delegate_ = delegate_;
			apologyController.showWindow(null);
			window.makeKeyAndOrderFront(null);
		}
		public DesignerApplicationController(INibCode parentFormCode)
		{
			_parentFormCode = parentFormCode;
		}
		/// <summary>
		/// Calls base init first, then registers the lock button cell class and installs the
		/// uncaught-exception printer, and returns this.
		/// </summary>
		public override NSObject init()
		{
			base.init();
			DesignerLockButton.setupCellClass();
			setupExceptionHandling();
			return this;
		}
		/// <summary>
		/// The three flags are reset before the version check, so they hold known values even when
		/// launch stops at the apology window.
		/// </summary>
		public override void applicationWillFinishLaunching(NSNotification notification)
		{
			_engagedInOpeningUntitledFile = false;
			_cancelledAttemptToOpen = false;
			_didFinishLaunching = false;
			
			// On failure the controllers are never fetched, so _banners, _inspector and
			// _preferences stay unset.
			if (!worksInCurrentAppKitVersion()) {
				displayApologyWithDelegate(this, null);
				return;
			}

			_banners = DesignerBannersController.sharedBannersController();
			_inspector = DesignerInspectorController.sharedInspectorController();
			_preferences = DesignerPreferencesController.sharedPreferencesController();
			_okayToDoProximityTesting = false;
			// The tab order matters: the library tab is selected last, so it is the one left
			// current in the inspector.
			_inspector.selectTab(Constants_DI.DesignerRepeatKey,true,true);
			_inspector.selectTab(Constants_DI.DesignerObjectKey,true,true);
			_inspector.selectTab(Constants_DI.DesignerLibraryKey,true,true);
			// The preferences tabs are cycled and end on the preferences key; the window is then
			// closed, so it starts hidden with that tab chosen.
			_preferences.selectTab(Constants_DI.DesignerPreferencesKey,false);
			_preferences.selectTab(Constants_DI.DesignerRegistrationKey,false);
			_preferences.selectTab(Constants_DI.DesignerPreferencesKey,false);
			_preferences.window().close();
			_inspector.showWindow(null);
			// The banners window is shown and closed straight away, so its window is loaded but
			// not left on screen.
			_banners.showWindow(null);
			_banners.window().close();
			tileWindowsForWindow(null,false);
		}
		/// <summary>
		/// Stops the shared application; the window argument is not used.
		/// </summary>
		public void apologyIsOkayCallback(NSWindow window)
		{
			NSApplication.NSApp.stop();
		}
		// Bogus "do nothing" method.
		public void _tileDocumentWindows()
		{
		}
		
		/// <summary>
		/// Stores the delegate straight into the inherited field, without calling the base
		/// implementation.
		/// </summary>
		public override void setDelegate(NSObject delegate_)
		{
			_delegate = delegate_;
		}
		/// <summary>
		/// Compares the fixed value 824.11 with the threshold, so the result does not depend on the
		/// running system; for a threshold of 663 it returns false.
		/// </summary>
		public static bool olderThanAppKitVersion(float threshold)
		{
			float version = 824.11f;
			return (version < threshold);
		}
		/// <summary>
		/// Returns a fixed constant, which olderThanSystemVersion compares with its threshold.
		/// </summary>
		public static int systemVersion()
		{
			return 0x1040;
		}
		public static bool olderThanSystemVersion(int threshold)
		{
			int version = systemVersion();
			return (version < threshold);
		}
		/// <summary>
		/// With the fixed values, 824.11 &lt; 663 is false, so this returns true and every
		/// version-guarded path goes ahead.
		/// </summary>
		public static bool worksInCurrentAppKitVersion()
		{
			float version = 663f;
			return (!olderThanAppKitVersion(version));
		}
		public bool licenseIsValid()
		{
			return DesignerLicensesManager.activeLicenseIsValid();
		}
		/// <summary>
		/// Hides the banner's inspector and controls when the app loses focus;
		/// applicationWillBecomeActive reveals them again.
		/// </summary>
		public virtual void applicationWillResignActive(NSNotification notification)
		{
			_banners.hideInspectorAndControls();
		}
		public virtual void applicationWillBecomeActive(NSNotification notification)
		{
			_banners.revealInspectorAndControls();
		}
		/// <summary>
		/// Works on a mutable copy, so removing entries leaves NSApp's own list untouched. It walks
		/// backwards so removing index i does not shift entries not yet visited. It keeps windows
		/// whose controller is a DesignerWindowController, other than movingWindow itself, and,
		/// when movingWindow is given, only those meeting its frame inset by 20 on each side. A
		/// 200x100 frame at (0,0) is tested as (20,20,160,60). With a null movingWindow it returns
		/// every designer window.
		/// </summary>
		public NSArray windowsOverlappingWindow(NSWindow movingWindow)
		{
			NSMutableArray windows = (NSMutableArray) NSApplication.NSApp.windows().mutableCopy();
			Type aClass = typeof(DesignerWindowController);
			NSRect r = movingWindow != null ? Methods_NS.NSInsetRect(movingWindow.frame(),20,20) : new NSRect();
			int i = windows.count();
			while (i-- > 0) {
				NSWindow window = (NSWindow) windows.objectAtIndex(i);
				NSWindowController controller = window.windowController();
				bool sameWindow = movingWindow != null && movingWindow.isEqualTo(window);
				bool isNotDesignerWindow = (controller == null || !controller.isKindOfClass(aClass));
				if (!controller || sameWindow || isNotDesignerWindow || (movingWindow && !Methods_NS.NSIntersectsRect(r,window.frame())))
					windows.removeObjectAtIndex(i);
			}
			return windows;
		}
		/// <summary>
		/// Walks the screens from last to first and returns the visible frame of the first whose
		/// visible frame meets the window's frame. Index 0 always matches, so a window on no screen
		/// gets screen 0's visible frame. NSZeroRect comes back only when there are no screens.
		/// </summary>
		public NSRect screenRectFor(NSWindowController controller)
		{
			NSRect windowFrame = controller.window().frame();
			NSArray screens = NSScreen.screens();
			int i = screens.count();
			while (i-- > 0) {
				NSScreen screen = (NSScreen) screens.objectAtIndex(i);
				NSRect visibleFrame = screen.visibleFrame();
				if (i == 0 || Methods_NS.NSIntersectsRect(visibleFrame,windowFrame))
					return screen.visibleFrame();
			}
			return Constants_NS.NSZeroRect;
		}
		/// <summary>
		/// Returns a bit mask of how far the window's centre moved since its previous frame.
		/// Vertical moves above 7 set 1, a drop below -50 with under 7 of horizontal drift sets 2,
		/// and the diagonal cases set 16, 8, 32 and 64. For a move of +60 horizontally and 0
		/// vertically, 4, 8 and 64 are all ORed in, giving 76.
		/// </summary>
		public int relativeMotionOf(NSWindow movingWindow)
		{
			// The cast requires the window's controller to be a DesignerWindowController, since
			// previousFrame comes from it.
			DesignerWindowController controller = (DesignerWindowController) movingWindow.windowController();
			NSRect previousFrame = controller.previousFrame();
			NSRect currentFrame = movingWindow.frame();
			float hMotion = (float) (Methods_NS.NSMidX(currentFrame) - Methods_NS.NSMidX(previousFrame));
			float vMotion = (float) (Methods_NS.NSMidY(currentFrame) - Methods_NS.NSMidY(previousFrame));
			int answer = 0;
			if (vMotion > 7)
				answer |= 1;
			if (vMotion < -50 && Math.Abs(hMotion) < 7)
				answer |= 2;
			// A rightward move of more than 50 sets bit 4, a single bit of its own.
			if (hMotion > 50)
				answer |= 4;
			if (hMotion < -50 && vMotion > -50)
				answer |= 16;
			if (hMotion > 50 && vMotion > -50)
				answer |= 8;
			if (hMotion < -50 && vMotion < 7)
				answer |= 32;
			if (hMotion > 50 && vMotion < 7)
				answer |= 64;
			return answer;
		}
		/// <summary>
		/// Hit-tests a rectangle against a path. It returns true if any of the four corners lies
		/// inside the path; otherwise it recurses into five smaller rectangles. Recursion stops
		/// once level reaches 3, so only levels 0 to 2 test corners, and the short-circuit ORs
		/// recurse only after a miss.
		/// </summary>
		public bool path(NSBezierPath path, int level, NSRect rect)
		{
			if (level < 3) {
				float left = (float) Methods_NS.NSMinX(rect);
				float bottom = (float) Methods_NS.NSMinY(rect);
				float right = (float) Methods_NS.NSMaxX(rect);
				float top = (float) Methods_NS.NSMaxY(rect);
				float halfwidth = (float) (Methods_NS.NSWidth(rect) * 0.5f);
				float halfheight = (float) (Methods_NS.NSHeight(rect) * 0.5f);
				float quarterwidth = halfwidth * 0.25f;
				float quarterheight = halfheight * 0.25f;
				float xmid0 = left + halfwidth * 0.5f;
				float ymid0 = bottom + halfheight * 0.5f;
				float xmid1 = left + halfwidth * 1.5f;
				float ymid1 = bottom + halfheight * 1.5f;
				float xmidright = right - quarterwidth;
				float ymidtop = top - quarterheight;

				// For rect (0,0,100,80) the sub-rectangles are left (0,20,12.5,40), bottom
				// (25,0,50,10), right (87.5,60,12.5,40), top (75,70,50,10) and centre
				// (25,20,50,40). Each child is tested with the incremented level.
				level += 1;
				return (
					path.containsPoint(rect.origin) ||
						path.containsPoint(Methods_NS.NSMakePoint(left,top)) ||
							path.containsPoint(Methods_NS.NSMakePoint(right,bottom)) ||
								path.containsPoint(Methods_NS.NSMakePoint(right,top)) ||
									
					this.path(path,level,Methods_NS.NSMakeRect(left,ymid0,quarterwidth,halfheight)) ||
						this.path(path,level,Methods_NS.NSMakeRect(xmid0,bottom,halfwidth,quarterheight)) ||
					this.path(path,level,Methods_NS.NSMakeRect(xmidright,ymid1,quarterwidth,halfheight)) ||
						this.path(path,level,Methods_NS.NSMakeRect(xmid1,ymidtop,halfwidth,quarterheight))) ||
							this.path(path,level,Methods_NS.NSMakeRect(xmid0,ymid0,halfwidth,halfheight));
			}
			else
				return false;
		}
		/// <summary>
		/// Starts from the banners' previous frame and appends the stored viewing frame of every
		/// window controller of every document except the inspector. The cast assumes each
		/// controller is a DesignerDocumentWindowController.
		/// </summary>
		public NSBezierPath pathForAllWindowsExceptInspector()
		{
			NSBezierPath path = NSBezierPath.bezierPathWithRect(_banners.previousFrame());
			NSArray documents = base.documents();
			int j = documents.count();
			while (j-- > 0) {
				NSDocument document = (NSDocument) documents.objectAtIndex(j);
				NSArray controllers = document.windowControllers();
				int i = controllers.count();
				while (i-- > 0) {
					DesignerDocumentWindowController controller = (DesignerDocumentWindowController) controllers.objectAtIndex(i);
					if (controller && !controller.isEqualTo(_inspector)) path.appendBezierPathWithRect(controller.viewingData().windowFrame());
				}
			}
			return path;
		}
		/// <summary>
		/// Starts from the visible frame of the window's screen and reshapes it only when the
		/// window shares the layout's screen. For the inspector, that means its screen meets the
		/// banner frame; for other windows, its screen equals the inspector's.
		/// </summary>
		public NSRect standardFrameForWindow(NSWindow window)
		{
			// Standard frame is just below the Banner/Palette window, right-aligned
			NSRect inspectorSRect = screenRectFor(_inspector);
			NSRect windowSRect = screenRectFor(window.windowController());
			NSRect bannerRect = _banners.window().frame();
			NSRect paletteRect = _inspector.window().frame();
			char position = _inspector.position();
			bool inspector = window.isEqualTo(_inspector.window());
			// Default shape: the top sits 5 below the banner's bottom, the left edge at the
			// banner's left, and the width runs to the screen's right edge. For a screen
			// (0,0,1440,878) and banner (0,800,600,78), that gives top 795, left 0, width 1440.
			bool bottomEdgesNearlySame = (inspector ? (Methods_NS.NSIntersectsRect(windowSRect,bannerRect)) : Methods_NS.NSEqualRects(windowSRect,inspectorSRect));
			if (bottomEdgesNearlySame) {
				float top = (float) Methods_NS.NSMinY(bannerRect) - 5;
				float left = (float) Methods_NS.NSMinX(bannerRect);
				float width = (float) Methods_NS.NSMaxX(windowSRect) - left;
				// Inspector cases: 'R' uses the full screen height starting 5 right of the banner;
				// 'C' uses the full height and the left half of the screen; 'B' uses the left half
				// below the banner.
				if (inspector) {
					switch (position)
					{
						case 'R':
							top = (float) Methods_NS.NSMaxY(windowSRect);
							left = (float) Methods_NS.NSMaxX(bannerRect) + 5;
							width = (float) Methods_NS.NSMaxX(windowSRect) - left;
							break;
						case 'C':
							top = (float) Methods_NS.NSMaxY(windowSRect);
							left = (float) Methods_NS.NSMinX(windowSRect);
							width = ((float) Methods_NS.NSMaxX(windowSRect) - left) / 2;
							break;
						case 'B':
							left = (float) Methods_NS.NSMinX(windowSRect);
							width = ((float) Methods_NS.NSMaxX(windowSRect) - left) / 2;
							break;
					}
				}
				else if (position != 'R') {
					// For a document window whose inspector is not at 'R', the area starts 5 right
					// of the inspector window.
					left = (float) Methods_NS.NSMaxX(paletteRect) + 5;
					width = (float) Methods_NS.NSMaxX(windowSRect) - left;
				}
				windowSRect.origin.x = left;
				windowSRect.origin.y = (float) Methods_NS.NSMinY(windowSRect);
				windowSRect.size.width = width;
				// The height runs from the screen bottom up to top, so the 795 top above gives a
				// height of 795 on a screen starting at 0.
				windowSRect.size.height = top - (float) Methods_NS.NSMinY(windowSRect);
			}
			return windowSRect;
		}
		/// <summary>
		/// Saves and clears the proximity flag while moving the inspector. It first tries placing
		/// the inspector's top-left at the banner screen's top, 5 right of the banner, and keeps
		/// that x if the candidate rectangle misses every other window.
		/// </summary>
		public void _moveInspectorToTheRight(bool inspectorWasAtLeft)
		{
			NSBezierPath path = pathForAllWindowsExceptInspector();
			NSRect bRect = screenRectFor(_banners);
			NSRect pRect = screenRectFor(_inspector);
			NSRect paletteRect = _inspector.window().frame();
			NSRect bannerRect = _banners.window().frame();
			float top = (float) Methods_NS.NSMaxY(bRect);
			float left = (float) Methods_NS.NSMinX(bRect);
			float right = (float) Methods_NS.NSMaxX(bannerRect) + 5;
			bool flag = _okayToDoProximityTesting;
			_okayToDoProximityTesting = false;
			paletteRect.origin.x = right;
			paletteRect.origin.y = top - (float) Methods_NS.NSHeight(paletteRect);
			// The hit test uses the candidate frame at the new x, with its top at the screen top.
			if (!this.path(path,0,paletteRect))
				left = right;
			else {
				NSRect r = path.bounds();
				// Shifting the origin moves MaxX too: bounds (100,y,800,h) on a screen starting at
				// 0 give MaxX 800 instead of 900, so the inspector goes to 805.
				if (inspectorWasAtLeft)
					r.origin.x = left;
				left = (float)(Methods_NS.NSMaxX(r) + 5);
				paletteRect.origin.x = left;
				// Clamps the position so the inspector's right edge does not pass its own screen's
				// right edge.
				if (Methods_NS.NSMaxX(paletteRect) > Methods_NS.NSMaxX(pRect))
					left = (float) (Methods_NS.NSMaxX(pRect)-(float) Methods_NS.NSWidth(paletteRect));
			}

			_inspector.updateFrameWithTopLeftPoint(Methods_NS.NSMakePoint(left,top));
			_okayToDoProximityTesting = flag;
		}
		/// <summary>
		/// Uses exact float equality. 'C' needs the moving frame's top and left on top and left.
		/// 'B' needs the left on left and the top exactly 5 below the fixed frame's bottom. 'R'
		/// needs the tops equal and the moving frame to start exactly 5 right of the fixed frame.
		/// Any other letter gives false.
		/// </summary>
		public bool isCanonicalPosition(char position, NSRect moving, NSRect fixed_, float top, float left)
		{
			bool tops = (Methods_NS.NSMaxY(moving) == top);
			bool lefts = (Methods_NS.NSMinX(moving) == left);
			switch (position)
			{
				case 'C':
					return (lefts && tops);
				case 'B':
					return (lefts && Methods_NS.NSMaxY(moving) + 5 == Methods_NS.NSMinY(fixed_));
				case 'R':
					return (tops && Methods_NS.NSMaxX(fixed_) + 5 == Methods_NS.NSMinX(moving));
				default:
					return false;
			}
		}
		public void _tileWindowsForWindow(NSWindow movingWindow, bool resizing)
		{
			DesignerPreferences p = DesignerPreferences.sharedPreferences();
			NSArray windows = windowsOverlappingWindow(movingWindow);
			NSWindow bannerWindow = _banners.window();
			NSWindow paletteWindow = _inspector.window();
			// bRect holds the inspector (palette) window's frame, and bannerRect the banner's.
			NSRect bRect = paletteWindow.frame();
			NSRect bannerRect = bannerWindow.frame();
			NSRect bSRect = screenRectFor(_banners);
			NSRect pSRect = screenRectFor(_inspector);
			float top = (float) Methods_NS.NSMaxY(bSRect);
			float left = (float) Methods_NS.NSMinX(bSRect);
			char position = _inspector.position();
			bool bannerIsAFloater = windows.containsObject(bannerWindow);
			bool paletteIsAFloater = windows.containsObject(paletteWindow);
			bool intersects = Methods_NS.NSIntersectsRect(bRect,bannerRect);
			bool flag = _okayToDoProximityTesting;
			// Captured before the position can change, and later passed to
			// _moveInspectorToTheRight as inspectorWasAtLeft.
			bool oneOfTheAboveMode = (position == 'C' || position == 'B');
			bool movingPalette = (movingWindow && movingWindow.isEqualTo(paletteWindow));
			bool movingBanner = (movingWindow && movingWindow.isEqualTo(bannerWindow));
			bool firstTimeUser = p.firstTimeUser();
			bool hasSameDesktop = Methods_NS.NSEqualRects(bSRect,pSRect);
			_okayToDoProximityTesting = false;
			// Outside the first launch and with neither window overlapping movingWindow, the
			// layout is only checked. If the inspector and banner are apart or on different
			// screens, the one being dragged is marked 'O' unless it still sits in its canonical
			// place.
			if (!firstTimeUser && !bannerIsAFloater && !paletteIsAFloater) {
				if (!intersects || !hasSameDesktop) {
					if (movingPalette) {
						if (!hasSameDesktop || !isCanonicalPosition(position,bRect,bannerRect,top,left))
							_inspector.setPosition('O');
					}
					else if (movingBanner) {
						if (!hasSameDesktop || !isCanonicalPosition(_banners.position(),bannerRect,bRect,top,left))
							_banners.setPosition('O');
					}
				}
			}
			else if (firstTimeUser || (intersects && hasSameDesktop != false)) {
				// The second branch runs at first launch, or when one of them overlaps
				// movingWindow and the two touch on the same screen. When a window is overlapping
				// but the two don't touch, nothing happens.
				if (!firstTimeUser && !resizing) {
					// A banner dragged +60 right gives 76, which contains bit 4, so the position
					// becomes 'C' unless it already is; 76 & 48 is 0, so an existing 'C' stays.
					// Bits 16 or 32 (leftward) choose 'R'.
					int relativeMotion = (movingWindow ? relativeMotionOf(movingWindow) : 0);
					bool inspectorIsBelowBanner = (Methods_NS.NSMaxY(bRect) >= Methods_NS.NSMaxY(bannerRect));
					if (movingBanner) {
						bool newModeIsNotAbove = (position != 'C');
						if (((relativeMotion & 4) != 0) && newModeIsNotAbove != false)
							position = 'C';
						else if ((relativeMotion & 48) != 0)
							position = 'R';
					}
					else if (movingPalette) {
						// For the inspector: bit 8 chooses 'R'; bit 1, or bit 16 when not at 'B',
						// chooses 'C'; bits 2, 32 or 64 (mask 98) choose 'B'.
						bool newModeIsNotBelow = (position != 'B');
						if ((relativeMotion & 8) != 0)
							position = 'R';
						else if ((relativeMotion & 1) != 0 || (newModeIsNotBelow && (relativeMotion & 16) != 0))
							position = 'C';
						else if ((relativeMotion & 98) != 0) {
							// 'B' is taken only if the inspector's top is below the banner's top,
							// or the two frames intersect.
							if (!inspectorIsBelowBanner || intersects)
								position = 'B';
						}
					}
					_inspector.setPosition(position);
					_inspector.updateTabViewType();
				}

				// 'C' puts the inspector at the screen's top-left and the banner 5 right of it.
				if (position == 'C') {
					bRect = _inspector.updateFrameWithTopLeftPoint(Methods_NS.NSMakePoint(left,top));
					left = (float)(Methods_NS.NSMaxX(bRect) + 5);
					_banners.updateFrameWithTopLeftPoint(Methods_NS.NSMakePoint(left,top));
				}
				else {
					// Otherwise the banner takes the top-left. With 'B', the inspector goes 5
					// below the banner; with 'R', _moveInspectorToTheRight places it.
					bannerRect = _banners.updateFrameWithTopLeftPoint(Methods_NS.NSMakePoint(left,top));
					if (position == 'B') {
						top = (float)(Methods_NS.NSMinY(bannerRect) - 5);
						_inspector.updateFrameWithTopLeftPoint(Methods_NS.NSMakePoint(left,top));
					}
					else if (position == 'R')
						_moveInspectorToTheRight(oneOfTheAboveMode);
				}
			}
			_okayToDoProximityTesting = flag;
		}
		/// <summary>
		/// Builds a path from the banner and inspector frames, then walks the documents' visible
		/// windows backwards, adding each window's rectangle after handling it. Only movingWindow
		/// is repositioned, so it is tested against the windows handled before it.
		/// </summary>
		public void _tileDocumentWindow(NSWindow movingWindow, bool resizingControls)
		{
			NSBezierPath path = NSBezierPath.bezierPath();
			NSBezierPath path2 = NSBezierPath.bezierPath();
			NSRect bannerRect = screenRectFor(_banners);
			NSArray documents = base.documents();
			int i;
			int documentCount = documents.count();
			path.appendBezierPathWithRect(_banners.window().frame());
			path.appendBezierPathWithRect(_inspector.window().frame());
			while (documentCount-- > 0) {
				NSDocument doc = (NSDocument) documents.objectAtIndex(documentCount);
				NSArray controllers = doc.windowControllers();
				i = controllers.count();
				while (i-- > 0) {
					DesignerDocumentWindowController ctl = (DesignerDocumentWindowController) controllers.objectAtIndex(i);
					NSWindow window = ctl.window();
					if (ctl && window && window.isVisible()) {
						NSRect viewingWindowRect = ctl.viewingData().windowFrame();
						NSRect bRect = _banners.window().frame();
						float width = (float) Methods_NS.NSWidth(viewingWindowRect);
						float height = (float) Methods_NS.NSHeight(viewingWindowRect);
						char position = ctl.position();
						// A stored viewing frame with zero width or height falls back to the
						// window's current frame, resized to 660x544.
						if (width == 0 || height == 0) {
							viewingWindowRect = window.frame();
							width = (float) (viewingWindowRect.size.width = 660);
							height = (float) (viewingWindowRect.size.height = 544);
						}
						if (window.isEqualTo(movingWindow)) {
							// A window already at 'B', or one that hits the path, is docked 5
							// below the banner. It moves right to 5 past the inspector when the
							// inspector is at 'B' or 'C' and that edge is further right.
							if (position == 'B' || this.path(path,0,viewingWindowRect)) {
								float top = (float) (Methods_NS.NSMinY(bRect) - 5 - height);
								float left = (float) Methods_NS.NSMinX(bRect);
								char positione;

								positione = _inspector.position();
								if (positione == 'B' || positione == 'C') {
									float paletteRight = (float) (Methods_NS.NSMaxX(_inspector.window().frame()) + 5);
									if (paletteRight > left) {
										left = paletteRight;
									}
								}

								// bannerRect here is the banner screen's visible frame. With the
								// banner bottom at 700 and a height of 800, the origin is -105 and
								// the difference from a screen bottom of 22 is -127. The origin is
								// then raised to 22 and the height cut to 673, which keeps the top
								// at 695.
								float heightdiff = top - (float) Methods_NS.NSMinY(bannerRect);

								// top is below the bottom of the screen
								if (heightdiff < 0) {
									// set top to bottom of the screen
									top -= heightdiff;
									// decrease height
									viewingWindowRect.size.height += heightdiff;
								}
								position = 'B';
								viewingWindowRect.origin.y = top;
								// The window is only pushed right, never pulled left, and not at
								// all while its controls are being resized.
								if (!resizingControls && left > (float) Methods_NS.NSMinX(viewingWindowRect))
									viewingWindowRect.origin.x = left;

								// Width is trimmed so the right edge does not pass the screen's
								// visible right edge.
								float widthdiff = (float) Methods_NS.NSMaxX(viewingWindowRect) - (float) Methods_NS.NSMaxX(bannerRect);
								// right is outside of the screen's right edge
								if (widthdiff > 0) {
									// decrease width
									viewingWindowRect.size.width -= widthdiff;
								}
							}
							// The position is stored on the controller for every visible moving
							// window, and the frame is applied without retriggering tiling.
							ctl.setPosition(position);
							nonreactiveSetFrame(viewingWindowRect,window);
						}
						// Every visible window, moved or not, is added so later windows in the
						// walk test against it; path2 collects the same rectangles grown by 5.
						path.appendBezierPathWithRect(viewingWindowRect);
						path2.appendBezierPathWithRect(Methods_NS.NSInsetRect(viewingWindowRect,-5,-5));
					}
				}
			}
		}
		public bool safeForTiling()
		{
			// Requires the proximity flag and a current event. The result is the autotile
			// preference XOR the Option key, so holding Option inverts the preference: with
			// autotile on and Option held, it returns false.
			if (_okayToDoProximityTesting && NSApplication.NSApp.currentEvent() != null) {
				int flags = NSApplication.NSApp.currentEvent().modifierFlags();
				bool modifierIsDown = ((flags & Constants_NS.NSAlternateKeyMask) != 0);
				bool prefersTiling = DesignerPreferences.sharedPreferences().autoTileWindows();
				bool safe = ((prefersTiling && !modifierIsDown) || (!prefersTiling && modifierIsDown));
				return safe;
			}
			else
				return false;
		} 
		/// <summary>
		/// The three public wrappers do nothing unless safeForTiling returns true.
		/// </summary>
		public void moveInspectorToTheRight(bool inspectorWasAtLeft)
		{
			if (safeForTiling())
				_moveInspectorToTheRight(inspectorWasAtLeft);
		}
		public void tileWindowsForWindow(NSWindow window, bool resizing)
		{
			if (safeForTiling())
				_tileWindowsForWindow(window,resizing);
		}
		public void tileDocumentWindow(NSWindow window, bool resizingControls)
		{
			if (safeForTiling())
				_tileDocumentWindow(window,resizingControls);
		}
		/// <summary>
		/// Empty rectangles are ignored. The flag is cleared around setFrame, which is done without
		/// display, and then restored to its earlier value, whatever that was.
		/// </summary>
		public void nonreactiveSetFrame(NSRect rect, NSWindow window)
		{
			if (!Methods_NS.NSIsEmptyRect(rect)) {
				bool okaytorunenum = _okayToDoProximityTesting;
				_okayToDoProximityTesting = false;
				window.setFrame(rect,false);
				_okayToDoProximityTesting = okaytorunenum;
			}
		}
		public virtual void setProximityTestingEnabled(bool enabled)
		{
			_okayToDoProximityTesting = enabled;
		}
		public virtual bool proximityTestingEnabled()
		{
			return _okayToDoProximityTesting;
		}
		/// <summary>
		/// Both axes start from Constants_DI.MaximumLimits.
		/// </summary>
		public Values makeMaximumValues()
		{
			Values values;
			values.horizontal = Constants_DI.MaximumLimits;
			values.vertical = Constants_DI.MaximumLimits;
			return values;
		}
		/// <summary>
		/// Start is the minimum and end the maximum on each axis.
		/// </summary>
		public Values makeValuesFrom(NSRect rect)
		{
			Values values = new Values();
			values.horizontal.start = (float) Methods_NS.NSMinX(rect);
			values.horizontal.end = (float) Methods_NS.NSMaxX(rect);
			values.vertical.start = (float) Methods_NS.NSMinY(rect);
			values.vertical.end = (float) Methods_NS.NSMaxY(rect);
			return values;
		}
		/// <summary>
		/// True when distance a is under 20, no larger than the other three, and strictly smaller
		/// than both current limits in magnitude, so only a closer candidate replaces a stored one.
		/// Because the comparison uses &lt;=, ties go to the candidate that adjustLimits checks
		/// first.
		/// </summary>
		public bool isMinimal(float a, float b, float c, float d, Limits limits)
		{
			return (a < 20 && a <= b && a <= c && a <= d && a < Math.Abs(limits.start) && a < Math.Abs(limits.end));
		}
		/// <summary>
		/// Four candidate distances: measure1 puts a's end 5 before b's start, measure2 aligns the
		/// ends, measure3 aligns the starts, and measure4 puts a's start 5 past b's end. The winner
		/// goes into end for measures 1 and 2, or into start for measures 3 and 4, and the other
		/// field is set to 100000, a value changed() treats as unset.
		/// </summary>
		public Limits adjustLimits(Limits limits, bool tiling, bool horizontally, Limits a, Limits b)
		{
			float measure1 = b.start - a.end - 5;
			float measure2 = b.end - a.end;
			float measure3 = b.start - a.start;
			float measure4 = b.end - a.start + 5;
			float x1 = (float) Math.Abs(measure1);
			float x2 = (float) Math.Abs(measure2);
			float x3 = (float) Math.Abs(measure3);
			float x4 = (float) Math.Abs(measure4);

			// Without tiling, the horizontal axis considers only measures 1 and 2, and the
			// vertical axis only measures 3 and 4.
			if (!tiling) {
				if (horizontally)
					x3 = x4 = 100000;
				else
					x1 = x2 = 100000;
			}
			// For a at 0..100 and b at 110..300, measure1 is 5, while the others are 200, 110 and
			// 305. If both current limits exceed 5 in magnitude, end becomes 5 and start 100000.
			// When no distance is under 20, limits come back unchanged.
			if (isMinimal(x1,x2,x3,x4,limits)) {
				limits.end = measure1;
				limits.start = 100000;
			}
			else if (isMinimal(x2,x1,x3,x4,limits)) {
				limits.end = measure2;
				limits.start = 100000;
			}
			else if (isMinimal(x3,x1,x2,x4,limits)) {
				limits.start = measure3;
				limits.end = 100000;
			}
			else if (isMinimal(x4,x1,x2,x3,limits)) {
				limits.start = measure4;
				limits.end = 100000;
			}
			return limits;
		}
		public Values adjustValues(Values values, Values a, Values b, bool tiling)
		{
			values.horizontal = adjustLimits(values.horizontal,tiling,true,a.horizontal,b.horizontal);
			values.vertical = adjustLimits(values.vertical,tiling,false,a.vertical,b.vertical);
			return values;
		}
		/// <summary>
		/// Compares against the controller's own window; for the same window, values come back
		/// untouched.
		/// </summary>
		public Values adjustValues(Values values, Values a, NSWindow window, NSWindowController controller, bool tiling)
		{
		    NSWindow anotherWindow = controller.window();
			if (!window.isEqualTo(anotherWindow)) {
				Values b = makeValuesFrom(anotherWindow.frame());
				values = adjustValues(values,a,b,tiling);
			}
			return values;
		}
		/// <summary>
		/// 0 and 100000 both count as "not set".
		/// </summary>
		public bool changed(float value)
		{
			return (value != 0 && value != 100000);
		}
		public void _snapWindow(NSWindow window, bool tiling)
		{
		}
		/// <summary>
		/// Same gate pattern as safeForTiling, but based on the window-snap preference; Option
		/// inverts it.
		/// </summary>
		public void snapWindow(NSWindow window, bool tiling)
		{
			if (_okayToDoProximityTesting) {
				int flags = NSApplication.NSApp.currentEvent().modifierFlags();
				bool modifierIsDown = ((flags & Constants_NS.NSAlternateKeyMask) != 0);
				bool prefersSnapping = DesignerPreferences.sharedPreferences().windowSnap();
				if ((prefersSnapping && !modifierIsDown) || (!prefersSnapping && modifierIsDown))
					_snapWindow(window,tiling);
			}
		}
		public static void printStackTraceFromException(NSException exception) => exception.printStackTrace();
		/// <summary>
		/// Sets the default handler's mask to 1023 and routes uncaught exceptions to
		/// printStackTraceFromException.
		/// </summary>
		public static void setupExceptionHandling()
		{
			NSUncaughtExceptionHandler handler = new NSUncaughtExceptionHandler(printStackTraceFromException);
			NSExceptionHandler.defaultExceptionHandler().setExceptionHandlingMask(1023);
			Methods_NS.NSSetUncaughtExceptionHandler(handler);
		}
		public bool didFinishLaunching()
		{
			return _didFinishLaunching;
		}
		/// <summary>
		/// Clearing firstTimeUser here means later tiling takes the first-launch branch only until
		/// this runs. Setting _didFinishLaunching last changes how _applicationOpenUntitledFile
		/// behaves from then on.
		/// </summary>
		public override void applicationDidFinishLaunching(NSNotification notification)
		{
			_inspector.selectTab(Constants_DI.DesignerLibraryKey,true,true);
			DesignerPreferences.sharedPreferences().setFirstTimeUser(false);
			DesignerPreferencesController.sharedPreferencesController().registrationController().activateUserInterface();
			_didFinishLaunching = true;
		}
		/// <summary>
		/// Each controller saves its own frame; the preferences window is also saved under the name
		/// "Preferences".
		/// </summary>
		public override void applicationWillTerminate(NSNotification notification)
		{
			_banners.saveWindowFrame();
			_inspector.saveWindowFrame();
			_preferences.saveWindowFrame();
			_preferences.window().saveFrameUsingName((NSString) "Preferences");
		}
		/// <summary>
		/// The menu item's title is used directly as the tab identifier.
		/// </summary>
		public IBAction preferencesTabMenuItemAction(NSObject sender)
		{
			_preferences.selectTab(((NSMenuItem)sender).title(),true);
			return null;
		}
		public IBAction inspectorTabMenuItemAction(NSObject sender)
		{
			_inspector.selectTab(((NSMenuItem)sender).title(),true,true);
			return null;
		}
		public IBAction openAttributeInspector(NSObject sender)
		{
			_inspector.openAttributeInspector(sender);
			return null;
		}
		public IBAction openObjectInspector(NSObject sender)
		{
			_inspector.openObjectInspector(sender);
			return null;
		}
		public IBAction groupObjectsAction(NSObject sender)
		{
			_inspector.groupObjectsAction(sender);
			return null;
		}
		public IBAction ungroupObjectsAction(NSObject sender)
		{
			_inspector.ungroupObjectsAction(sender);
			return null;
		}
		public IBAction repeaterCreateMenuAction(NSObject sender)
		{
			_inspector.repeatController().repeaterCreateMenuAction(sender);
			return null;
		}
		public IBAction repeaterRestoreMenuAction(NSObject sender)
		{
			_inspector.repeatController().repeaterRestoreMenuAction(sender);
			return null;
		}
		/// <summary>
		/// Saves the inspector's current document; with none, nothing happens.
		/// </summary>
		public IBAction saveDocument(NSObject sender)
		{
			NSDocument document = _inspector.document();
			if (document != null)
				document.saveDocument(sender);
			return null;
		}
		/// <summary>
		/// Does nothing without a valid license; the inspector's document is cast to
		/// DesignerDocument.
		/// </summary>
		public IBAction saveInSmartObjectsLibraryAction(NSObject sender)
		{
			if (licenseIsValid()) {
				DesignerSmartObjectsManager manager = _inspector.smartObjectsManager();
				DesignerDocument document = (DesignerDocument) _inspector.document();
				manager.saveDocumentAs(document);
			}
			return null;
		}
		public IBAction saveAsStationeryAction(NSObject sender)
		{
			if (licenseIsValid())
				_preferences.stationeryManager().saveDocumentAs((DesignerDocument) _inspector.document());
			return null;
		}
		/// <summary>
		/// Returns null when the version check fails. It skips the open step while already opening,
		/// and, before launch finishes, after a cancelled attempt.
		/// </summary>
		public NSObject _applicationOpenUntitledFile(NSApplication application)
		{
			DesignerDocument newDocument = null;
			if (!worksInCurrentAppKitVersion())
				return null;

			if (!_engagedInOpeningUntitledFile)
				if (!_cancelledAttemptToOpen || _didFinishLaunching) {
					DesignerPreferences prefs = DesignerPreferences.sharedPreferences();
					NSString lastSavedFile = (NSString) prefs.lastSavedFile();
					// The last saved file is tried only before launch finishes, when one is
					// recorded and the reopen preference is on.
					bool openLastSaved = (!_didFinishLaunching && lastSavedFile && prefs.opensLastSavedFileOnRelaunch());
					_engagedInOpeningUntitledFile = true;
					// A document not initialised from a file is replaced by a new untitled
					// document.
					if (openLastSaved)
						newDocument = (DesignerDocument) DesignerOpenFilesList.openFile(lastSavedFile);
					// A null newDocument from openFile falls through to a new untitled document.
					if (!openLastSaved || newDocument == null || !newDocument.documentData().wasInitedFromFile()) {
						newDocument = DesignerNewDocumentManager.openNewFile();
						if (newDocument != null)
							newDocument.setFileName(DesignerOpenFilesList.untitiledFileName());
					}
					// No document at all marks the attempt as cancelled.
					if (!newDocument)
						_cancelledAttemptToOpen = true;
					_engagedInOpeningUntitledFile = false;
				}
			// Set whether or not a document opened, once past the version check.
			_okayToDoProximityTesting = true;
			if (newDocument != null)
				return newDocument.documentData().finishOpeningAndNeedsDisplay(true);
			return null;
		}
		/// <summary>
		/// True only when a document finished opening with display.
		/// </summary>
		public override bool applicationOpenUntitledFile(NSApplication application)
		{
			return (_applicationOpenUntitledFile(application) != null);
		}

		/// <summary>
		/// The type and display arguments are ignored.
		/// </summary>
		public NSObject openUntitledDocumentOfType(NSString docType, bool display)
		{
			return _applicationOpenUntitledFile(null);
		}

		public void newDocumentAction(NSObject sender)
		{
			applicationOpenUntitledFile(null);
		}

		/// <summary>
		/// Unlike application_openFile, this returns true when the version check fails, and it
		/// finishes opening without display.
		/// </summary>
		public bool application_openFileWithoutUI(NSApplication application, NSString fileName)
		{
			if (!worksInCurrentAppKitVersion())
				return true;
			DesignerDocument document = (DesignerDocument) DesignerOpenFilesList.openFile(fileName);
			_okayToDoProximityTesting = true;
			return (document != null && document.documentData().finishOpeningAndNeedsDisplay(false) != null);
		}
		public override bool application_openFile(NSApplication application, NSString fileName)
		{
			if (!worksInCurrentAppKitVersion())
				return false;
			DesignerDocument document = (DesignerDocument) DesignerOpenFilesList.openFile(fileName);
			_okayToDoProximityTesting = true;
			return (document != null && document.documentData().finishOpeningAndNeedsDisplay(true) != null);
		}
		/// <summary>
		/// Passes flag to finishOpeningAndNeedsDisplay and returns the document only if that yields
		/// a non-null result.
		/// </summary>
		public override NSObject openDocumentWithContentsOfFile(NSString fileName, bool flag)
		{
			if (worksInCurrentAppKitVersion()) {
				DesignerDocument document = DesignerOpenFilesList.openFile(fileName) as DesignerDocument;
				_okayToDoProximityTesting = true;
				if (document && document.documentData().finishOpeningAndNeedsDisplay(flag) != null)
					return document;
			}
			return null;
		}
		public IBAction showHelp(NSObject sender)
		{
			((DesignerHelpManager) DesignerHelpManager.sharedHelpManager()).goToPage((NSString) "");
			return null;
		}
		public IBAction showHelpForSpecialKeysAction(NSObject sender)
		{
			((DesignerHelpManager) DesignerHelpManager.sharedHelpManager()).goToPage((NSString) "hotkeys/index.html");
			return null;
		}
		public IBAction activateContextHelpMode(NSObject sender)
		{
			NSApplication.NSApp.activateContextHelpMode(null);
			return null;
		}
		/// <summary>
		/// Scans windows from last to first and returns the first panel that has no controller, or
		/// whose controller is neither a document window controller, the inspector nor the banners.
		/// Returns null if none match.
		/// </summary>
		public NSWindow aboutBox()
		{
			NSArray windows = NSApplication.NSApp.windows();
			int i = windows.count();
			while (i-- > 0) {
				NSWindow window = (NSWindow) windows.objectAtIndex(i);
				NSWindowController controller = window.windowController();
				if (!controller || !controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
					if (window.isKindOfClass(typeof(NSPanel)) && (controller == null || (!controller.isEqualTo(_inspector) && !controller.isEqualTo(_banners))))
						return window;
			}
			return null;
		}
		public void adjustAboutPanel()
		{
 			NSWindow window;
			NSRect aboutRect;
			NSRect firstRect;
 			window = aboutBox();
			aboutRect = window.frame();
			// Needs at least one document with a window controller, and an about box returned by
			// aboutBox; the panel is then centred on that window.
			firstRect = ((NSWindowController) ((NSDocument) documents().objectAtIndex(0)).windowControllers().objectAtIndex(0)).window().frame();
			aboutRect.origin.x = (float) (Methods_NS.NSMidX(firstRect) - Methods_NS.NSWidth(aboutRect) / 2);
			aboutRect.origin.y = (float) (Methods_NS.NSMidY(firstRect) - Methods_NS.NSHeight(aboutRect) / 2);
			window.setFrame(aboutRect,true);
		}
		/// <summary>
		/// The panel is ordered front before adjusting, so aboutBox can find it among the app's
		/// windows.
		/// </summary>
		public IBAction orderFrontStandardAboutPanel(NSObject sender)
		{
			NSApplication.NSApp.orderFrontStandardAboutPanel(sender);
			adjustAboutPanel();
			return null;
		}
		/// <summary>
		/// These view, grid, zoom and close actions pass straight through to the banners controller
		/// and return its result.
		/// </summary>
		public IBAction changeViewMenuItemAction(NSObject sender)
		{
			return _banners.changeViewMenuItemAction(sender);
		}
		public IBAction selectRenderingModeMenuAction(NSObject sender)
		{
			return _banners.selectRenderingModeMenuAction(sender);
		}
		public IBAction showsNamesCheckboxAction(NSObject sender)
		{
			return _banners.showsNamesCheckboxAction(sender);
		}
		public IBAction showsAllDimensionsCheckboxAction(NSObject sender)
		{
			return _banners.showsAllDimensionsCheckboxAction(sender);
		}
		public IBAction showsFineGridMenuAction(NSObject sender)
		{
			return _banners.showsFineGridMenuAction(sender);
		}
		public IBAction showsCoarseGridMenuAction(NSObject sender)
		{
			return _banners.showsCoarseGridMenuAction(sender);
		}
		public IBAction showsOriginMenuAction(NSObject sender)
		{
			return _banners.showsOriginMenuAction(sender);
		}
		public IBAction zoomOutMenuAction(NSObject sender)
		{
			return _banners.zoomOutMenuAction(sender);
		}
		public IBAction zoomInMenuAction(NSObject sender)
		{
			return _banners.zoomInMenuAction(sender);
		}
		public IBAction closeDesignMenuAction(NSObject sender)
		{
			return _banners.closeDesignMenuAction(sender);
		}
		public IBAction closeWindowMenuAction(NSObject sender)
		{
			return _banners.closeWindowMenuAction(sender);
		}
		/// <summary>
		/// Toolbar validation is handed to the banners controller.
		/// </summary>
		public override bool validateToolbarItem(NSToolbarItem toolbarItem)
		{
			return ((NSObject) _banners).validateToolbarItem(toolbarItem);
		}
		public override bool validateMenuItem(NSMenuItem item)
		{
			// Reads the license once. Repeater items are validated by the repeat controller with
			// no license check.
			bool valid = licenseIsValid();
			SEL action = item.action();
			if (action == new SEL("repeaterCreateMenuAction:") || action == new SEL("repeaterRestoreMenuAction:"))
				return _inspector.repeatController().validateMenuItem(item);
			else if (action == new SEL("saveAllDocuments:")) {
				NSArray documents = base.documents();
				int i = documents.count();
				bool canSaveAll = false;
				// The OR means a single edited document is enough to enable Save All.
				while (i-- > 0)
					canSaveAll |= ((NSDocument) documents.objectAtIndex(i)).isDocumentEdited();
				// Save All also needs a valid license; Save needs a license and a current banner
				// controller.
				return (valid && canSaveAll);
			}
			else if (action == new SEL("saveDocument:"))
				return (valid && _banners.currentController() != null);
			else if (action == new SEL("ungroupObjectsAction:") || action == new SEL("groupObjectsAction:"))
				if (_inspector.relevantView() != null)
			 		return ((NSObject) _inspector.relevantView()).validateMenuItem(item);
			 	else
			 		return false;
			else if (action == new SEL("saveAsStationeryAction:") ||
			 	action == new SEL("saveInSmartObjectsLibraryAction:") ||
			 	action == new SEL("saveInSmartObjectsLibraryAction:"))
				return (valid && (bool) _banners.currentController());
			else if (action == new SEL("closeWindowMenuAction:") ||
			 	action == new SEL("closeDesignMenuAction:") ||
				action == new SEL("moveOriginToCenterAction:") ||
				action == new SEL("showsOriginMenuAction:") ||
				action == new SEL("showsCoarseGridMenuAction:") ||
				action == new SEL("showsFineGridMenuAction:") ||
				action == new SEL("showsNamesCheckboxAction:") ||
				action == new SEL("showsAllDimensionsCheckboxAction:") ||
				action == new SEL("selectRenderingModeMenuAction:") ||
				action == new SEL("changeViewMenuItemAction:") ||
				action == new SEL("zoomOutMenuAction:") ||
				action == new SEL("zoomInMenuAction:"))
				return ((NSObject) _banners).validateMenuItem(item);
			else
				return base.validateMenuItem(item);
		}
	}
}
