/*
 * Holds a designer window's display settings: which overlays are switched on (origin, grids,
 * rulers, dimensions, names, print area, cutting diagram, invisible objects), the colors used to
 * draw them, and the window's frame, opacity, position and view type. Position and view type are
 * stored as single characters and converted to and from display strings. init must run first: it
 * sets default flags and colors and builds the two font attribute dictionaries that the dimension
 * color setters later update. propertyListRepresentation writes the state as strings and nested
 * dictionaries, and initFromPropertyListRepresentation reads it back, applying only the keys it
 * finds.
 */
using System;

using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Toggle methods that return bool give the new state, and the flag setters that return bool
    /// report whether the value actually changed.
    /// </summary>
    public class DesignerViewingData : NSObject
    {
        /// <summary>
        /// The three axis colors are addressed by index through setColor and colorForAxis: 0 is x,
        /// 1 is y, 2 is z.
        /// </summary>
        protected NSColor _xAxisColor;
        protected NSColor _yAxisColor;
        protected NSColor _zAxisColor;
        protected NSColor _fineGridColor;
        protected NSColor _coarseGridColor;
        protected NSColor _dimensionsColor;
        protected NSColor _selectedFacesColor;
        protected NSColor _printAreaOutlineColor;
        protected NSColor _hiddenDimensionsColor;
        protected NSColor _selectedDimensionsColor;
        protected NSColor _orientationCubetteColor;

        /// <summary>
        /// Each dictionary pairs the shared system font with a foreground color; init creates them,
        /// and setDimensionsColor and setHiddenDimensionsColor keep their foreground entry equal to
        /// the matching color field.
        /// </summary>
        protected NSMutableDictionary _hiddenFontAttributes;
        protected NSMutableDictionary _dimensionsFontAttributes;
        /// <summary>
        /// Set to NSZeroRect by init and saved through a DPRect conversion.
        /// </summary>
        protected NSRect _windowFrame;
        /// <summary>
        /// Set to 1 by init and saved as a string with four decimals, so 0.75 is written as
        /// "0.7500".
        /// </summary>
        protected double _opacity;
        /// <summary>
        /// Holds 'C', 'R' or 'B' for the three named positions, or any other character; init sets
        /// 'B'.
        /// </summary>
        protected Char _position;
        /// <summary>
        /// Holds '2', '3', 'M' or 'D'; init sets '3'.
        /// </summary>
        private Char _viewType;
        /// <summary>
        /// Holds every on/off switch read and written by the flag methods below.
        /// </summary>
        protected __vdFlags _vdFlags;

        // Accessors
        public virtual NSRect windowFrame() { return _windowFrame; }
        public virtual void setWindowFrame(NSRect windowFrame) { _windowFrame = windowFrame; }

        public virtual Char position() { return _position; }
        public virtual void setPosition(Char position) { _position = position; }
        
        /// <summary>
        /// Any character other than 'C', 'R' or 'B', including 'O', yields sOther.
        /// </summary>
        public virtual NSString positionString() {
            switch (_position) {
                case 'C': return Constants_DI.sInCorner; 
                case 'R': return Constants_DI.sAtRight; 
                case 'B': return Constants_DI.sBelow; 
                default: return Constants_DI.sOther; 
            }
        }
        /// <summary>
        /// Inverse of positionString, where an unmatched string becomes 'O'; for example 'C'
        /// round-trips to sInCorner and back to 'C', while 'X' becomes sOther and then 'O'.
        /// </summary>
        public virtual void setPositionFromString(NSString positionString) {
            _position = positionString.isEqualToString(Constants_DI.sInCorner) ? 'C' 
                : positionString.isEqualToString(Constants_DI.sAtRight) ? 'R' 
                    : positionString.isEqualToString(Constants_DI.sBelow) ? 'B' : 'O'; 
        }

        public virtual double opacity() { return _opacity; }
        public virtual void setOpacity(double opacity) { _opacity = opacity; }

        // Rendering Mode
        public static Char viewTypeForRenderingMode(NSString mode) {
            // Tests are applied in the order TwoD, ThreeD, Details; any other string, sMaterials
            // included, falls through to 'M'.
            bool isD = mode.isEqualToString(Constants_DI.sDetails);
            bool is2 = mode.isEqualToString(Constants_DI.sTwoD);
            bool is3 = mode.isEqualToString(Constants_DI.sThreeD);
            // The character literals are held as an int here and cast back to Char on return.
            int viewTypeChar = is2 ? '2' : is3 ? '3' : isD ? 'D' : 'M';
            return (Char)viewTypeChar;
        }
        /// <summary>
        /// An unknown view type yields EmptyString, which viewTypeForRenderingMode turns into 'M'
        /// when the saved string is read back.
        /// </summary>
        public virtual NSString renderingMode() {
            switch (_viewType) {
                case 'M': return Constants_DI.sMaterials; 
                case 'D':  return Constants_DI.sDetails; 
                case '3':  return Constants_DI.sThreeD; 
                case '2':  return Constants_DI.sTwoD; 
                default:  return Constants_DI.EmptyString; 
            }
        }
        /// <summary>
        /// Tab order is 2D = 0, 3D = 1, Materials = 2, Details = 3; an unknown view type also maps
        /// to 0, the same tab as 2D.
        /// </summary>
        public virtual int viewTabIndex() {
            switch (_viewType) {
                case '2': return 0; 
                case '3': return 1; 
                case 'M': return 2; 
                case 'D': return 3; 
                default: return 0; 
            }
        }

        public virtual Char viewType() { return _viewType; }
        public virtual void setViewType(Char viewType) { _viewType = viewType; }
        /// <summary>
        /// Goes through viewTypeForRenderingMode, so an unrecognised mode name sets 'M'.
        /// </summary>
        public virtual void setViewTypeFromRenderingMode(NSString renderingMode) {
            setViewType(viewTypeForRenderingMode(renderingMode));
        }

        // Show the origin
        public virtual bool showsOrigin()
        {
            return _vdFlags.showsOrigin;
        }

        public virtual void toggleShowsOrigin()
        {
            _vdFlags.showsOrigin = !_vdFlags.showsOrigin;
        }

        // Handle the axes colors
        public virtual bool setColor(NSColor color, int axis)
        {
            // Stays null when axis is outside 0 to 2, so nothing is stored and the result compares
            // color with null.
            NSColor returnColor = null;
            switch (axis) {
                case 0:       returnColor = _xAxisColor = color;  break;
                case 1:       returnColor = _yAxisColor = color;  break;
                case 2:       returnColor = _zAxisColor = color;  break;
            }
            return (color == returnColor);
        }

        /// <summary>
        /// Returns null for any axis outside 0 to 2.
        /// </summary>
        public virtual NSColor colorForAxis(int axis)
        {
            switch (axis) {
                case 0:     return _xAxisColor;
                case 1:     return _yAxisColor;
                case 2:     return _zAxisColor;
            }
            return null;
        }

        /// <summary>
        /// Keeps the axis color's hue and saturation, halves its brightness and forces alpha to 1;
        /// a brightness of 0.6 becomes 0.3. axis must be 0, 1 or 2, since the components are read
        /// from the result of colorForAxis.
        /// </summary>
        public virtual NSColor enhancedColorForAxis(int axis)
        {
            NSColor enhancedColor = colorForAxis(axis);
            float hue, saturation, brightness;
            hue = enhancedColor.hueComponent();
            saturation = enhancedColor.saturationComponent();
            brightness = enhancedColor.brightnessComponent() / 2f;
            enhancedColor = NSColor.colorWithCalibratedHue(hue, saturation, brightness, 1.0f);
            return enhancedColor;
        }

        // handle the Invisible Objects

        public virtual void setShowsInvisibleObjects(bool showsInvisibleObjects)
        {
            _vdFlags.showsInvisibleObjects = showsInvisibleObjects;
        }

        public virtual bool showsInvisibleObjects()
        {
            return _vdFlags.showsInvisibleObjects;
        }

        /// <summary>
        /// Flips the flag and returns its new value, so calling it twice restores the original
        /// state.
        /// </summary>
        public virtual bool toggleShowsInvisibleObjects()
        {
            _vdFlags.showsInvisibleObjects = !_vdFlags.showsInvisibleObjects;
            return _vdFlags.showsInvisibleObjects;
        }

        // Handle the object names

        public virtual void setShowsNames(bool showsNames)
        {
            _vdFlags.showsNames = showsNames;
        }

        public virtual bool showsNames()
        {
            return _vdFlags.showsNames;
        }

        public virtual bool toggleShowsNames()
        {
            _vdFlags.showsNames = !_vdFlags.showsNames;
            return _vdFlags.showsNames;
        }

        // Handle the Dimensions

        public virtual bool showsDimensions()
        {
            return _vdFlags.showsDimensions;
        }

        public virtual void setShowsDimensions(bool showsDimensions)
        {
            _vdFlags.showsDimensions = showsDimensions;
        }

        public virtual bool toggleShowsDimensions()
        {
            _vdFlags.showsDimensions = !_vdFlags.showsDimensions;
            return _vdFlags.showsDimensions;
        }

        public virtual bool showsHiddenDimensions()
        {
            return _vdFlags.showsHiddenDimensions;
        }

        public virtual void setShowsHiddenDimensions(bool showsHiddenDimensions)
        {
            _vdFlags.showsHiddenDimensions = showsHiddenDimensions;
        }

        public virtual bool toggleShowsHiddenDimensions()
        {
            _vdFlags.showsHiddenDimensions = !_vdFlags.showsHiddenDimensions;
            return _vdFlags.showsHiddenDimensions;
        }

        // Handle the Print Area

        public virtual bool showsPrintArea()
        {
            return _vdFlags.showsPrintArea;
        }

        public virtual bool toggleShowsPrintArea()
        {
            _vdFlags.showsPrintArea = !_vdFlags.showsPrintArea;
            return _vdFlags.showsPrintArea;
        }

        /// <summary>
        /// Returns true only when the value changed; if the print area is already hidden, passing
        /// false returns false and stores nothing.
        /// </summary>
        public virtual bool setShowsPrintArea(bool showsPrintArea)
        {
            if (_vdFlags.showsPrintArea != showsPrintArea) {
                _vdFlags.showsPrintArea = showsPrintArea;
                return true;
            }
            return false;
        }

        public virtual NSColor printAreaOutlineColor()
        {
            return _printAreaOutlineColor;
        }

        /// <summary>
        /// Assigns and then returns the result of comparing the field with the argument.
        /// </summary>
        public virtual bool setPrintAreaOutlineColor(NSColor printAreaOutlineColor)
        {
            _printAreaOutlineColor = printAreaOutlineColor;
            return (_printAreaOutlineColor == printAreaOutlineColor);
        }

        // Handle the Orientation Cubette

		public virtual NSColor orientationCubetteColor()
		{
			return _orientationCubetteColor;
		}

        /// <summary>
        /// The result is the bool conversion of the color just assigned, not a comparison.
        /// </summary>
        public virtual bool setOrientationCubetteColor(NSColor orientationCubetteColor)
        {
            return (bool)(_orientationCubetteColor = orientationCubetteColor);
        }

        // Handle the Snapping

        public virtual bool snapsToGrid()
        {
            return _vdFlags.snapsToGrid;
        }

        public virtual bool toggleSnapsToGrid()
        {
            _vdFlags.snapsToGrid = !_vdFlags.snapsToGrid;
            return _vdFlags.snapsToGrid;
        }

        /// <summary>
        /// Reports a change in the same way as setShowsPrintArea.
        /// </summary>
        public virtual bool setSnapsToGrid(bool snapsToGrid)
        {
            if (_vdFlags.snapsToGrid != snapsToGrid) {
                _vdFlags.snapsToGrid = snapsToGrid;
                return true;
            }
            return false;
        }

        // Handle the Rulers

        public virtual bool rulersVisible()
        {
            return _vdFlags.showsRuler;
        }

        /// <summary>
        /// The rulers are stored in the showsRuler flag; the result is true only when the flag
        /// changed.
        /// </summary>
        public virtual bool setRulersVisible(bool flag)
        {
            if (_vdFlags.showsRuler != flag) {
                _vdFlags.showsRuler = flag;
                return true;
            }
            return false;
        }

        // Handle the Grids

        public virtual bool showsCoarseGrid()
        {
            return _vdFlags.showsCoarseGrid;
        }

        /// <summary>
        /// Unlike most toggles here, the grid toggles return nothing.
        /// </summary>
        public virtual void toggleShowsCoarseGrid()
        {
            _vdFlags.showsCoarseGrid = !_vdFlags.showsCoarseGrid;
        }

        public virtual NSColor coarseGridColor()
        {
            return _coarseGridColor;
        }

        /// <summary>
        /// Assigns the color and then reports the comparison, as setPrintAreaOutlineColor does.
        /// </summary>
        public virtual bool setCoarseGridColor(NSColor coarseGridColor)
        {
            _coarseGridColor = coarseGridColor;
            return (_coarseGridColor == coarseGridColor);
        }

        public virtual bool showsFineGrid()
        {
            return _vdFlags.showsFineGrid;
        }

        public virtual void toggleShowsFineGrid()
        {
            _vdFlags.showsFineGrid = !_vdFlags.showsFineGrid;
        }

        public virtual NSColor fineGridColor()
        {
            return _fineGridColor;
        }

        public virtual bool setFineGridColor(NSColor fineGridColor)
        {
            _fineGridColor = fineGridColor;
            return (_fineGridColor == fineGridColor);
        }

        /// <summary>
        /// True when at least one of the three is on; with both grids off and rulers on, the result
        /// is true.
        /// </summary>
        public virtual bool gridOrRulersVisible()
        {
            return (_vdFlags.showsFineGrid || _vdFlags.showsCoarseGrid || _vdFlags.showsRuler);
        }

        // Colors
        public virtual NSColor dimensionsColor()
        {
            return _dimensionsColor;
        }

        public virtual NSColor hiddenDimensionsColor()
        {
            return _hiddenDimensionsColor;
        }

        public virtual NSColor selectedDimensionsColor()
        {
            return _selectedDimensionsColor;
        }

        public virtual NSColor selectedFacesColor()
        {
            return _selectedFacesColor;
        }

        /// <summary>
        /// These two setters only store the color, because no attribute dictionary depends on it.
        /// </summary>
        public virtual void setSelectedDimensionsColor(NSColor selectedDimensionsColor)
        {
            _selectedDimensionsColor = selectedDimensionsColor;
        }

        public virtual void setSelectedFacesColor(NSColor selectedFacesColor)
        {
            _selectedFacesColor = selectedFacesColor;
        }

        // Handle Dimensions Font
        public virtual void setDimensionsColor(NSColor dimensionsColor)
        {
            // Writes the new color under the foreground key, so text drawn with
            // dimensionsFontAttributes follows it; the dictionary must already exist, which init
            // ensures.
            _dimensionsColor = dimensionsColor;
            _dimensionsFontAttributes.setObject(_dimensionsColor, Constants_NS.NSForegroundColorAttributeName);
        }

        public virtual void setHiddenDimensionsColor(NSColor hiddenDimensionsColor)
        {
            // Keeps hiddenFontAttributes' foreground color matched to the hidden dimensions color.
            _hiddenDimensionsColor = hiddenDimensionsColor;
            _hiddenFontAttributes.setObject(_hiddenDimensionsColor, Constants_NS.NSForegroundColorAttributeName);
        }

        /// <summary>
        /// Returns the stored dictionary itself, not a copy made here.
        /// </summary>
        public virtual NSMutableDictionary dimensionsFontAttributes()
        {
            return _dimensionsFontAttributes;
        }

        public virtual NSMutableDictionary hiddenFontAttributes()
        {
            return _hiddenFontAttributes;
        }

        // handle the Cutting Diagram

        public virtual bool showsCuttingDiagram()
        {
            return _vdFlags.showsCuttingDiagram;
        }

        public virtual void setShowsCuttingDiagram(bool showsCuttingDiagram)
        {
            _vdFlags.showsCuttingDiagram = showsCuttingDiagram;
        }

        /// <summary>
        /// Flips the flag and returns the new state.
        /// </summary>
        public virtual bool toggleShowsCuttingDiagram()
        {
            _vdFlags.showsCuttingDiagram = !_vdFlags.showsCuttingDiagram;
            return _vdFlags.showsCuttingDiagram;
        }

        // Reset

        public virtual void clearViewingData()
        {
            // Passes each of the eleven color fields to conditionalRelease; flags, dictionaries,
            // frame and opacity are left untouched.
            conditionalRelease(_orientationCubetteColor);
            conditionalRelease(_printAreaOutlineColor);
            conditionalRelease(_coarseGridColor);
            conditionalRelease(_fineGridColor);
            conditionalRelease(_dimensionsColor);
            conditionalRelease(_hiddenDimensionsColor);
            conditionalRelease(_selectedDimensionsColor);
            conditionalRelease(_selectedFacesColor);
            conditionalRelease(_xAxisColor);
            conditionalRelease(_yAxisColor);
            conditionalRelease(_zAxisColor);
        }

        public override void dealloc()
        {
            // The colors are passed through clearViewingData before the base class runs its own
            // dealloc.
            clearViewingData();
            base.dealloc();
        }

        public override NSObject init()
        {
            // The base class is initialised before any of this object's state is set.
            base.init();

            // One 11-point system font is shared by both attribute dictionaries.
            NSFont systemFont = NSFont.systemFontOfSize(11f);

            // Run on whatever colors the fields hold before the defaults below replace them.
            clearViewingData();
            // Default flags; showsNames is not assigned here, so it keeps whatever _vdFlags
            // already holds.
            _vdFlags.showsRuler = true;
            _vdFlags.showsOrigin = true;
            _vdFlags.snapsToGrid = true;
            _vdFlags.showsFineGrid = true;
            _vdFlags.showsDimensions = true;
            _vdFlags.showsCoarseGrid = true;
            _vdFlags.showsPrintArea = false;
            _vdFlags.showsCuttingDiagram = false;
            _vdFlags.showsInvisibleObjects = false;
            _vdFlags.showsHiddenDimensions = false;
            _position = 'B';
            _viewType = '3';

            // These defaults go through the setters, whose bool results are ignored.
            setPrintAreaOutlineColor(NSColor.redColor());
            setOrientationCubetteColor(NSColor.orangeColor());
            setCoarseGridColor(NSColor.colorWithCalibratedRed_green_blue_alpha(0.88281f, 0.54688f, 0.83203f, 1.0f));
            setFineGridColor(NSColor.colorWithCalibratedRed_green_blue_alpha(0.47656f, 0.98828f, 0.38672f, 1.0f));
            setWindowFrame(Constants_NS.NSZeroRect);
            setOpacity(1);

            // Assigned directly instead of through setDimensionsColor and
            // setHiddenDimensionsColor, because those write into the attribute dictionaries, which
            // are only created below.
            _dimensionsColor = NSColor.blueColor();             // 1
            _hiddenDimensionsColor = NSColor.lightGrayColor();  // 2
            _selectedDimensionsColor = NSColor.redColor();              // 3
            _selectedFacesColor = NSColor.greenColor();                 // 4

            // The x, y and z axes default to red, green and blue, and are stored directly rather
            // than through setColor.
            _xAxisColor = NSColor.redColor();                   // 5
            _yAxisColor = NSColor.greenColor();                 // 6
            _zAxisColor = NSColor.blueColor();                          // 7

            // The dictionaries are built after the colors so their foreground entries can take the
            // field values just assigned.
            _dimensionsFontAttributes = NSMutableDictionary.dictionary();
            _dimensionsFontAttributes.setObject(systemFont, Constants_NS.NSFontAttributeName);
            _dimensionsFontAttributes.setObject(_dimensionsColor, Constants_NS.NSForegroundColorAttributeName);
            _hiddenFontAttributes = NSMutableDictionary.dictionary();
            _hiddenFontAttributes.setObject(systemFont, Constants_NS.NSFontAttributeName);
            _hiddenFontAttributes.setObject(_hiddenDimensionsColor, Constants_NS.NSForegroundColorAttributeName);

            return this;
        }

        // Saving and Opening
        public override NSMutableDictionary propertyListRepresentation()
        {
            // Each flag is written as the YES or NO string under its own key.
            NSMutableDictionary ns = new NSMutableDictionary();

            ns.setObject((showsNames() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsNamesKey);
            ns.setObject((snapsToGrid() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.SnapsToGridKey);
            ns.setObject((showsOrigin() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsOriginKey);
            ns.setObject((showsFineGrid() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsFineGridKey);
            ns.setObject((rulersVisible() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsRulerKey);
            ns.setObject((showsPrintArea() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsPrintAreaKey);
            ns.setObject((showsCoarseGrid() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsCoarseGridKey);
            ns.setObject((showsDimensions() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsDimensionsKey);
            ns.setObject((showsCuttingDiagram() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsCuttingDiagramKey);
            ns.setObject((showsHiddenDimensions() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsHiddenDimensionsKey);
            ns.setObject((showsInvisibleObjects() ? Constants_DI.YESNSString : Constants_DI.NONSString), Constants_DI.ShowsInvisibleObjectsKey);
            // The frame is converted to a DPRect and then to a nested dictionary.
            ns.setObject(this.propertyListRepresentationOfDPRect(windowFrame().ToDPRect()), Constants_DI.WindowFrameKey);

            // Each color getter must return a non-null color here, since
            // propertyListRepresentation is called on the result.
            ns.setObject(colorForAxis(0).propertyListRepresentation(), Constants_DI.XAxisColorKey);
            ns.setObject(colorForAxis(1).propertyListRepresentation(), Constants_DI.YAxisColorKey);
            ns.setObject(colorForAxis(2).propertyListRepresentation(), Constants_DI.ZAxisColorKey);
            ns.setObject(coarseGridColor().propertyListRepresentation(), Constants_DI.CoarseGridColorKey);
            ns.setObject(fineGridColor().propertyListRepresentation(), Constants_DI.FineGridColorKey);
            ns.setObject(printAreaOutlineColor().propertyListRepresentation(), Constants_DI.PrintAreaColorKey);
            ns.setObject(orientationCubetteColor().propertyListRepresentation(), Constants_DI.OrientationCubetteColorKey);
            ns.setObject(dimensionsColor().propertyListRepresentation(), Constants_DI.DimensionLinesColorKey);
            ns.setObject(hiddenDimensionsColor().propertyListRepresentation(), Constants_DI.HiddenDimensionsColorKey);
            ns.setObject(selectedDimensionsColor().propertyListRepresentation(), Constants_DI.SelectedDimensionsColorKey);
            ns.setObject(selectedFacesColor().propertyListRepresentation(), Constants_DI.SelectedFacesColorKey);

            // Opacity is formatted with four decimals, so 1 is written as "1.0000".
            ns.setObject(NSString.stringWithFormat("{0:f4}", opacity()), Constants_DI.DesignerOpacityKey);
            // Position and view type are saved as display strings, through positionString and
            // renderingMode, rather than as raw characters.
            ns.setObject(NSString.stringWithFormat("{0}", positionString()), Constants_DI.WindowLocationKey);
            ns.setObject(NSString.stringWithFormat("{0}", renderingMode()), Constants_DI.RenderingModeKey);
            return ns;
        }

        /// <summary>
        /// A key is applied only when its looked-up object converts to true, so settings whose keys
        /// are absent keep their current values.
        /// </summary>
        public override NSObject initFromPropertyListRepresentation(NSDictionary dict) {
            NSObject ns;

            // A flag becomes true only when its string equals YESNSString; any other string,
            // NONSString included, gives false.
            if ((bool)(ns = dict.objectForKey(Constants_DI.SnapsToGridKey))) setSnapsToGrid(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsRulerKey))) setRulersVisible(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsPrintAreaKey))) setShowsPrintArea(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsDimensionsKey))) setShowsDimensions(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsHiddenDimensionsKey))) setShowsHiddenDimensions(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsInvisibleObjectsKey))) setShowsInvisibleObjects(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsNamesKey))) setShowsNames(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsCuttingDiagramKey))) setShowsCuttingDiagram(((NSString)ns).isEqualToString(Constants_DI.YESNSString));
            // Opacity is parsed from its string with doubleValue.
            if ((bool)(ns = dict.objectForKey(Constants_DI.DesignerOpacityKey))) setOpacity(((NSString)ns).doubleValue());

            // These three flags have toggles but no setters, so they are written straight into
            // _vdFlags.
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsFineGridKey))) _vdFlags.showsFineGrid = ((NSString)ns).isEqualToString(Constants_DI.YESNSString);
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsCoarseGridKey))) _vdFlags.showsCoarseGrid = ((NSString)ns).isEqualToString(Constants_DI.YESNSString);
            if ((bool)(ns = dict.objectForKey(Constants_DI.ShowsOriginKey))) _vdFlags.showsOrigin = ((NSString)ns).isEqualToString(Constants_DI.YESNSString);
            // These keys hold a character as an integer code. WindowLocationKey and
            // RenderingModeKey are read after them, so when both forms are present the string
            // forms win.
            if ((bool)(ns = dict.objectForKey(Constants_DI.WindowPositionKey))) setPosition(Convert.ToChar(((NSString)ns).intValue())); 
            if ((bool)(ns = dict.objectForKey(Constants_DI.ViewTypeKey))) setViewType(Convert.ToChar(((NSString)ns).intValue()));
            if ((bool)(ns = dict.objectForKey(Constants_DI.WindowLocationKey))) setPositionFromString((NSString)ns);
            if ((bool)(ns = dict.objectForKey(Constants_DI.RenderingModeKey))) setViewTypeFromRenderingMode((NSString)ns);
            // The nested dictionary is turned into a DPRect and then into an NSRect.
            if ((bool)(ns = dict.objectForKey(Constants_DI.WindowFrameKey))) setWindowFrame(this.DPRectFromPropertyListRepresentation((NSDictionary)ns as NSDictionary).ToNSRect());

            // A color is applied only when its key exists and its decoded color converts to true;
            // otherwise the current color is kept.
            if ((bool)(ns = dict.objectForKey(Constants_DI.XAxisColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setColor((NSColor)ns as NSColor, 0);
            if ((bool)(ns = dict.objectForKey(Constants_DI.YAxisColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setColor((NSColor)ns as NSColor, 1);
            if ((bool)(ns = dict.objectForKey(Constants_DI.ZAxisColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setColor((NSColor)ns as NSColor, 2);
            if ((bool)(ns = dict.objectForKey(Constants_DI.CoarseGridColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setCoarseGridColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.FineGridColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setFineGridColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.PrintAreaColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setPrintAreaOutlineColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.OrientationCubetteColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setOrientationCubetteColor((NSColor)ns as NSColor);
            // Going through setDimensionsColor and setHiddenDimensionsColor keeps the font
            // attribute dictionaries in step with the loaded colors.
            if ((bool)(ns = dict.objectForKey(Constants_DI.DimensionLinesColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setDimensionsColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.HiddenDimensionsColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setHiddenDimensionsColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.SelectedDimensionsColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setSelectedDimensionsColor((NSColor)ns as NSColor);
            if ((bool)(ns = dict.objectForKey(Constants_DI.SelectedFacesColorKey))) if ((bool)(ns = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)ns as NSDictionary))) setSelectedFacesColor((NSColor)ns as NSColor);

            // Returns the object it was called on, now carrying any values read from dict.
            return this;
        }

    }
}
