/*
 * Keeps a static table of length units measured in points, with lookups by full name and by
 * lowercase name or abbreviation. Each instance holds the settings a drawing uses for rulers,
 * grids, snapping and unit display. Each instance filters the table into _availableUnits using the
 * American, metric and obscure flags, and the ruler, larger and calculator units are picked from
 * that filtered set. Two formatters receive the ruler units: _scaledFormatter drives ruler and
 * grid spacing and formatted values, while _unscaledFormatter formats the inverse side of the zoom
 * indicator. init must run before any instance method, and the settings round-trip through a
 * string dictionary.
 */
using System;
using NextStep;
using NextStep.Definitions;
using TelnoNo;

namespace TelnoNo.DataModel {
	public class DesignerUnitsManager : NSObject {
		/// <summary>
		/// Both formatters get the same decimal, larger-unit and fine-grid settings through the
		/// setters below, but the getters read only _scaledFormatter.
		/// </summary>
		protected DesignerMeasurementFormatter _scaledFormatter;
		protected DesignerMeasurementFormatter _unscaledFormatter;
		
		protected DesignerGridUnit _calculatorMeasurementUnits;
		
		protected NSMutableDictionary _documentDictionary;
		protected NSMutableDictionary _availableUnits;
		protected NSArray _sortedUnitNames;
		
		protected double _unitsPerCoarseGridLine;
		/// <summary>
		/// Size in points of the calculator units; it is updated only when those units are set to a
		/// non-null unit.
		/// </summary>
		protected double _displayFactor;
		/// <summary>
		/// Defaults to 18.0 in init and is saved with one decimal.
		/// </summary>
		protected double _sawKerf;
		
		protected bool _unitsAreLocked;
		protected bool _unitsAreSynchronized;
		protected bool _showsAmericanTypes;
		protected bool _showsObscureTypes;
		protected bool _showsMetricTypes;
		protected bool _pad;
		
		/// <summary>
		/// Keyed by full unit name and filled once by initialize(). These null initializers sit
		/// above callInitialize because static field initializers run in text order, so moving
		/// callInitialize higher would let these lines wipe the filled tables.
		/// </summary>
		protected static NSMutableDictionary _measurementUnits = null;
		/// <summary>
		/// Keyed by lowercase full name, by abbreviation without its leading space, and by the
		/// extra in and ft names; the values are the same unit objects held in _measurementUnits.
		/// </summary>
		protected static NSMutableDictionary _abbreviatedMeasurementUnits = null;

//--Class Helpers -- START
		public static DesignerGridUnit measurementUnitForName(NSString name) {
			// Lookup is by exact full name such as Inches; a name not in the table gives null,
			// which the helpers below turn into fallback values.
			return (DesignerGridUnit)_measurementUnits.objectForKey(name);
		}

		public static NSString abbreviationOfMeasurementUnits(NSString units) {
			DesignerGridUnit unt = measurementUnitForName(units);
			return (bool)unt ? unt.abbreviation() : new NSString("??");
		}

		/// <summary>
		/// Unknown names count as 1.0 point here, while valueOfAbbreviatedMeasurementUnits returns
		/// -1.0, so its callers can tell a miss from a real unit.
		/// </summary>
		public static double valueOfMeasurementUnits(NSString units) {
			DesignerGridUnit unt = measurementUnitForName(units);
			return (bool)unt ? unt.doubleValue() : 1.0;
		}

		/// <summary>
		/// A unit with an existing name replaces the old entry; the abbreviation table is built
		/// once in initialize() and does not see units added later.
		/// </summary>
		public static void addGridUnit(DesignerGridUnit gridUnit) {
			_measurementUnits.setObject(gridUnit, gridUnit.name());
		}

		public static double valueOfAbbreviatedMeasurementUnits(NSString units) {
			DesignerGridUnit unt = (DesignerGridUnit)_abbreviatedMeasurementUnits.objectForKey(units);
			return (bool)unt ? unt.doubleValue() : -1.0;
		}

		/// <summary>
		/// Running initialize() from a field initializer, together with the empty static
		/// constructor below, makes both tables ready before any static member is used.
		/// </summary>
		static object callInitialize = initialize();
		static DesignerUnitsManager() { } // an explicit class constructor runs initialize() at the class's first use

		private static object initialize() {
			if (_measurementUnits == null) {
				_measurementUnits = NSMutableDictionary.dictionary();
				// Sizes are in points at 72 per inch, and metric sizes use 25.4 mm per inch, so
				// Meters is 1000 × 72 / 25.4 ≈ 2834.65 points and Points is exactly 1.0.
				addGridUnit(DesignerGridUnit.unit(1, 1000.0 * 72.0/25.4 * 1.0e06, new NSString(" Mm"), new NSString("Megameters")));
				addGridUnit(DesignerGridUnit.unit(0, 3 * 5280 * 12 * 72.0, new NSString(" lg"), new NSString("Leagues")));
				addGridUnit(DesignerGridUnit.unit(0, 5280 * 12 * 72.0, new NSString(" mi"), new NSString("Miles")));
				addGridUnit(DesignerGridUnit.unit(1, 1000 * 72.0/25.4 * 1000, new NSString(" km"), new NSString("Kilometers")));
				addGridUnit(DesignerGridUnit.unit(0, 220 * 72 * 36.0, new NSString(" fur"), new NSString("Furlongs")));
				addGridUnit(DesignerGridUnit.unit(0, 22 * 72 * 36.0, new NSString(" ch"), new NSString("Chains")));
				addGridUnit(DesignerGridUnit.unit(0, 5.5 * 36 * 72.0, new NSString(" rd"), new NSString("Rods")));
				addGridUnit(DesignerGridUnit.unit(2, 2 * 3 * 12 * 72.0, new NSString(" fat"), new NSString("Fathoms")));
				addGridUnit(DesignerGridUnit.unit(1, 1000 * 72.0/25.4, new NSString(" m"), new NSString("Meters")));
				addGridUnit(DesignerGridUnit.unit(0, 36 * 72.0, new NSString(" yd"), new NSString("Yards")));
				addGridUnit(DesignerGridUnit.unit(2, 1.5 * 12 * 72.0, new NSString(" cu"), new NSString("Cubits")));
				addGridUnit(DesignerGridUnit.unit(0, 12 * 72.0, new NSString("'"), new NSString("Feet")));
				addGridUnit(DesignerGridUnit.unit(2, 9.0 * 72, new NSString(" sp"), new NSString("Spans")));
				addGridUnit(DesignerGridUnit.unit(2, 3.0 * 72, new NSString(" hb"), new NSString("Handsbreadths")));
				addGridUnit(DesignerGridUnit.unit(0, 72.0, new NSString("\""), new NSString("Inches")));
				addGridUnit(DesignerGridUnit.unit(1, 1000.0 * 72/25.4/100, new NSString(" cm"), new NSString("Centimeters")));
				addGridUnit(DesignerGridUnit.unit(2, 12.0, new NSString(" pi"), new NSString("Picas")));
				addGridUnit(DesignerGridUnit.unit(0, 6.0, new NSString(" li"), new NSString("Lines")));
				addGridUnit(DesignerGridUnit.unit(1, 1000.0 * 72/25.4/1000, new NSString(" mm"), new NSString("Millimeters")));
				addGridUnit(DesignerGridUnit.unit(2, 1.0, new NSString(" pt"), new NSString("Points")));
				addGridUnit(DesignerGridUnit.unit(0, 72.0/1000, new NSString(" mil"), new NSString("Mils")));
				addGridUnit(DesignerGridUnit.unit(1, 72.0/25400, new NSString(" \u00B5"), new NSString("Microns")));
				addGridUnit(DesignerGridUnit.unit(1, 72.0/25400000.0, new NSString(" nm"), new NSString("Nanometers")));
				addGridUnit(DesignerGridUnit.unit(1, 72.0/254000000.0, new NSString(" \u0081"), new NSString("Angstroms")));
			} if (_abbreviatedMeasurementUnits == null) {
				// Every unit gets its keys; for any key, the later setObject wins, so the walk
				// order matters only if two units produce the same key.
				NSArray nm = _measurementUnits.keysSortedByValueUsingSelector(new SEL("compare:"));
				int i = nm.count();
				_abbreviatedMeasurementUnits = NSMutableDictionary.dictionary();
				
				while (i-- > 0) {
					NSString somethingCool = (NSString)nm.objectAtIndex(i);
					DesignerGridUnit unt = (DesignerGridUnit)_measurementUnits.objectForKey(somethingCool);
					NSString abbrev = unt.abbreviation();
					
					// Every abbreviation in the table above is non-empty, so index 0 exists;
					// stripping the space lets " mm" be found as mm, while ' and " carry no space
					// and are stored unchanged.
					if (abbrev.characterAtIndex(0) == ' ') abbrev = abbrev.substringFromIndex(1);
					
					_abbreviatedMeasurementUnits.setObject(unt, somethingCool.lowercaseString());
					_abbreviatedMeasurementUnits.setObject(unt, abbrev);
					
					// Some added nicknames. The ' and " ones come free :)
					if ((string)somethingCool == "Inches")
						_abbreviatedMeasurementUnits.setObject(unt, "in");
					else if ((string)somethingCool == "Feet")
						_abbreviatedMeasurementUnits.setObject(unt, "ft");
				}
			}
			
			return null;
		}
//--Class Helpers -- END

		public double sawKerf() {
			return _sawKerf;
		}

		public void setSawKerf(double sawKerf) {
			_sawKerf = sawKerf;
		}

		/// <summary>
		/// Doubles value until it reaches at least limit: value 3 with limit 10 gives 6, then 12. A
		/// value already at or above limit comes back unchanged, and value must be positive for the
		/// loop to end when limit is larger.
		/// </summary>
		public double makeSureValue(double value, double limit) {
			while (limit > value) value *= 2;
			return value;
		}

		/// <summary>
		/// Coarse step after zoom is units per coarse line times ruler spacing, divided by zoom;
		/// with 1 unit, a ruler spacing of 72 and zoom 2 this gives 36.
		/// </summary>
		public double computeRulerSpacingUsingZoomFactor(double zoomFactor) {
			return _unitsPerCoarseGridLine * _scaledFormatter.rulerSpacing() / zoomFactor;
		}

		/// <summary>
		/// Same spacing, doubled by makeSureValue until it reaches limit.
		/// </summary>
		public double computeRulerSpacingUsingZoomFactor(double zoomFactor, double limit) {
			double val = computeRulerSpacingUsingZoomFactor(zoomFactor);
			return makeSureValue(val, limit);
		}

		public double rulerSpacing() {
			return _scaledFormatter.rulerSpacing();
		}

		public double largeRulerSpacing() {
			return _scaledFormatter.largeRulerSpacing();
		}

		public NSString rulerSpacingVerbiage() {
			return _scaledFormatter.rulerSpacingVerbiage();
		}

		public NSString format(double value, bool scaledUnits, bool hasAbbreviation) {
			return _scaledFormatter.format(value, scaledUnits, hasAbbreviation);
		}

		/// <summary>
		/// Points per basis length for a unit type: type 1 uses 28.34646, which is 72 / 2.54, and
		/// every other type uses 72.
		/// </summary>
		public double pixelsPerBasisForType(int type) {
			switch (type) {
				case 1: return 28.34646f;
			}
			return 72;
		}

		/// <summary>
		/// drawn is the zoom at which one ruler unit prints at its basis size; for Inches this is
		/// 72 / 72 = 1. At or above it, value is turned into points and formatted by
		/// _scaledFormatter on the left of the equals sign. Below it, the reciprocal caliber /
		/// value is formatted by _unscaledFormatter on the right. scaleFactorFromValue takes value
		/// by ref, so the formatter can change it before format sees it.
		/// </summary>
		public NSString zoomIndicatorTerse(double value) {
			DesignerGridUnit unt = _scaledFormatter.rulerMeasurementUnits();
			NSString units = unt.abbreviation();
			double drawingResolution = pixelsPerBasisForType(unt.type());
			double computationCaliber = unt.doubleValue();
			double drawn = computationCaliber / drawingResolution;
			NSString scaleFactor;
			NSString first;
			NSString ret;
			
			if (value >= drawn) {
				value *= computationCaliber;
				scaleFactor = _scaledFormatter.scaleFactorFromValue(ref value);
				first = _scaledFormatter.format(value, true);
				ret = NSString.stringWithFormat("{0} = {1}{2}", first, scaleFactor, units);
			} else {
				value = computationCaliber / value;
				scaleFactor = _unscaledFormatter.scaleFactorFromValue(ref value);
				first = _unscaledFormatter.format(value, false, true);
				ret = NSString.stringWithFormat("{0}{1} = {2}", scaleFactor, units, first);
			}
			
			return ret;
		}

		public NSString zoomIndicatorLong(double value) {
			return NSString.stringWithFormat("In scale of drawing, {0} printed", zoomIndicatorTerse(value));
		}

		public void setShowsLargerUnits(bool showsLargerUnits) {
			_scaledFormatter.setShowsLargerUnits(showsLargerUnits);
			_unscaledFormatter.setShowsLargerUnits(showsLargerUnits);
		}

		public bool showsLargerUnits() {
			return _scaledFormatter.showsLargerUnits();
		}

		public void setUsesDecimals(bool usesDecimals) {
			_scaledFormatter.setUsesDecimals(usesDecimals);
			_unscaledFormatter.setUsesDecimals(usesDecimals);
		}

		public bool usesDecimals() {
			return _scaledFormatter.usesDecimals();
		}

		public void setDecimalDigits(uint decimalDigits) {
			_scaledFormatter.setDecimalDigits(decimalDigits);
			_unscaledFormatter.setDecimalDigits(decimalDigits);
		}

		public uint decimalDigits() {
			return _scaledFormatter.decimalDigits();
		}

		/// <summary>
		/// Checks every unit in the static table, not only the available ones, and matches each
		/// abbreviation with its leading space. "12 mm" contains " mm" and gives true, while "12mm"
		/// matches no abbreviation and gives false. A location of int.MaxValue counts as not found.
		/// </summary>
		public bool containsUnits(NSString string_) { int i;
			NSArray keys = _measurementUnits.allKeys();
			int keyCount = _measurementUnits.count();
			
			for (i = 0; i < keyCount; i++) {
				DesignerGridUnit gridUnit = _measurementUnits.objectForKey((NSString)keys.objectAtIndex(i)) as DesignerGridUnit;
				NSString abbrev = gridUnit.abbreviation();
				if (string_.rangeOfString(abbrev, 1).location != int.MaxValue) return true;
			}

			return false;
		}

		/// <summary>
		/// Trims the string through removePrefixAndSuffixWhitespaceFromString, then appends the
		/// ruler abbreviation with its leading space when containsUnits finds none, so "12" with
		/// Millimeters as ruler units becomes "12 mm".
		/// </summary>
		public NSString appendMeasurementUnitsIfMissingFrom(NSString string_) {
			NSString abbrev = (NSString)_scaledFormatter.rulerMeasurementUnits().abbreviation();
			
			string_ = (NSString)this.removePrefixAndSuffixWhitespaceFromString(string_);
			if (!containsUnits(string_)) string_ = string_.stringByAppendingString(abbrev);
			
			return string_;
		}

		/// <summary>
		/// The zoom is first expressed relative to drawnResolution. Values below 1 are inverted, so
		/// rounding always works on a number of 1 or more, and are inverted back afterwards. With
		/// drawnResolution 1, value 0.3 and granularity 1: 1 / 0.3 ≈ 3.33, floor(3.83) = 3, and the
		/// result is 1/3. value must be non-zero.
		/// </summary>
		public double fineZoomFactorNearestTo(double value) {
			bool negated = false;
			int type = _scaledFormatter.rulerMeasurementUnits().type();
			double drawnResolution = _scaledFormatter.rulerSpacing() / pixelsPerBasisForType(type);
			
			value /= drawnResolution;
			
			if (value < 1) {
				value = 1 / value;
				negated = true;
			}
			
			double granularity = _scaledFormatter.granularityFromValue(value);
			
			value = value * granularity + 0.5;
			value = System.Math.Floor(value) / granularity;
			
			if (negated) value = 1 / value;
			
			return value * drawnResolution;
		}

		/// <summary>
		/// Checks by full name, so the answer follows the type flags as of the last
		/// updateAvailableMeasurementUnits.
		/// </summary>
		public bool unitIsAvailable(DesignerGridUnit unit) {
			return _availableUnits.objectForKey(unit.name()) != null;
		}

		/// <summary>
		/// Takes the name that follows unit in the compare: order of available units; unit itself
		/// is returned when it is last, or when the computed index is not positive.
		/// </summary>
		public DesignerGridUnit nextLargerUnit(DesignerGridUnit unit) {
			NSArray names = _availableUnits.keysSortedByValueUsingSelector(new SEL("compare:"));
			int index = names.indexOfObject(unit.name()) + 1;
			return !(index > 0 && index < names.count()) ? unit : 
				_availableUnits.objectForKey((NSString)names.objectAtIndex(index)) as DesignerGridUnit;
		}

		public void setUnitsAreSynchronized(bool unitsAreSynchronized) {
			_unitsAreSynchronized = unitsAreSynchronized;
		}

		public bool unitsAreSynchronized() {
			return _unitsAreSynchronized;
		}

		public void setUnitsAreLocked(bool unitsAreLocked) {
			_unitsAreLocked = unitsAreLocked;
		}

		public bool unitsAreLocked() {
			return _unitsAreLocked;
		}

		public double displayFactor() {
			return _displayFactor;
		}

		public DesignerGridUnit calculatorMeasurementUnits() {
			return _calculatorMeasurementUnits;
		}

		/// <summary>
		/// Assigns first and updates _displayFactor only for a non-null unit, so passing null
		/// clears the units but keeps the old factor.
		/// </summary>
		public void setCalculatorMeasurementUnits(DesignerGridUnit units) {
			if ((bool)(_calculatorMeasurementUnits = units))
				_displayFactor = units == null ? 0.0 : units.doubleValue();
		}

		/// <summary>
		/// Current calculator units must be non-null for the name comparison; a name not in the
		/// table sets the units to null.
		/// </summary>
		public void setCalculatorMeasurementUnitsFromString(NSString units) {
			if (!units.isEqualToString(_calculatorMeasurementUnits.name())) 
				setCalculatorMeasurementUnits(measurementUnitForName(units));
		}

		public DesignerGridUnit rulerMeasurementUnits() {
			return _scaledFormatter.rulerMeasurementUnits();
		}

		/// <summary>
		/// The inverse-side units are the available unit nearest 0.4 inch for type 1, or 1 inch
		/// otherwise. With only metric units shown, 0.4 inch is 28.8 points, nearest to Centimeters
		/// at 28.35. When units are synchronized, the calculator units follow the ruler.
		/// </summary>
		public void setRulerMeasurementUnits(DesignerGridUnit units) {
			double limit = units.type() == 1 ? 0.4 : 1.0;
			DesignerGridUnit unicorn = measurementUnitsNearestTo(limit);
			
			_scaledFormatter.setLargerMeasurementUnits(nextLargerUnit(units));
			
			_scaledFormatter.setRulerMeasurementUnits(units);
			_unscaledFormatter.setRulerMeasurementUnits(unicorn);
			
			if (_unitsAreSynchronized) setCalculatorMeasurementUnits(units);
		}

		public void setRulerMeasurementUnitsFromString(NSString units) {
			setRulerMeasurementUnits(measurementUnitForName(units));
		}

		/// <summary>
		/// Maps a unit type to its visibility flag: 0 American, 1 metric, 2 obscure; any other type
		/// is never shown.
		/// </summary>
		public bool selectedUnitType(int type) {
			switch (type) {
				case 0: return _showsAmericanTypes;
				case 1: return _showsMetricTypes;
				case 2: return _showsObscureTypes;
			}
			return false;
		}

		/// <summary>
		/// Returns the first entry in case-insensitive order whose lowercase form starts with the
		/// lowercase input. Entries hold both full names and abbreviations, so the match may be an
		/// abbreviation; the result is null when nothing matches.
		/// </summary>
		public NSString typeAheadMatch(NSString string_) {
			NSEnumerator enums = _sortedUnitNames.objectEnumerator(); NSString name;
			while ((bool)(name = enums.nextObject() as NSString)) {
				if (name.lowercaseString().hasPrefix(string_.lowercaseString())) return name;
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the available set, keyed by full name, and the type-ahead list from the static
		/// table using the current flags. It must run after any flag change and before
		/// measurementUnitsNearestTo or nextLargerUnit, which read _availableUnits.
		/// </summary>
		public void updateAvailableMeasurementUnits() {
			NSMutableArray newNames = NSMutableArray.arrayWithCapacity(100);
			NSArray keys = _measurementUnits.allKeys();
			int keyCount = _measurementUnits.count();
			
			_availableUnits.removeAllObjects();
			
			while (keyCount-- > 0) {
				DesignerGridUnit gridUnit = (DesignerGridUnit)_measurementUnits.objectForKey(keys.objectAtIndex(keyCount));
				int gridType = gridUnit.type();
				
				if (selectedUnitType(gridType)) {
					NSString name = gridUnit.name();
					NSString abbrev = gridUnit.abbreviation();
					
					if (abbrev.isEqualTo("'")) abbrev = new NSString("in");
					 else if (abbrev.isEqualTo("\"")) abbrev = new NSString("ft");
					  else if (abbrev.characterAtIndex(0) == ' ') abbrev = abbrev.substringFromIndex(1);
					
					_availableUnits.setObject(gridUnit, name);
					
					newNames.addObject(name);
					newNames.addObject(abbrev);
				}
			}
			
			_sortedUnitNames = newNames.sortedArrayUsingSelector(new SEL("caseInsensitiveCompare:"));
		}

		/// <summary>
		/// Bit 1 is American, 2 metric and 4 obscure, so American plus metric gives 3.
		/// </summary>
		public uint availableUnitsMask() {
			uint mask = 0;
			if (_showsAmericanTypes) mask |= 1u;
			if (_showsMetricTypes) mask |= 2u;
			if (_showsObscureTypes) mask |= 4u;
			return mask;
		}

		/// <summary>
		/// Only a different mask changes anything; then the flags, the available set and the
		/// formatter's larger units are refreshed, and true tells the caller this happened.
		/// </summary>
		public bool setAvailableUnitsMask(uint availableUnitsMask) {
			bool changed = availableUnitsMask != this.availableUnitsMask();
			if (changed) {
				_showsAmericanTypes = (availableUnitsMask & 1u) != 0;
				_showsMetricTypes = (availableUnitsMask & 2u) != 0;
				_showsObscureTypes = (availableUnitsMask & 4u) != 0;
				updateAvailableMeasurementUnits();
				// The ruler unit's points divided by 72 give inches, the input
				// measurementUnitsNearestTo expects before it multiplies by 72 again.
				_scaledFormatter.setLargerMeasurementUnits(
					measurementUnitsNearestTo(_scaledFormatter.rulerMeasurementUnits().doubleValue() / 72));
			}
			return changed;
		}

		/// <summary>
		/// Replaces the popup's items with the full names of the available units in reverseCompare:
		/// order; abbreviations are not added.
		/// </summary>
		public void loadMeasurementUnitsInto(NSPopUpButton popup) {
			NSArray titles = _availableUnits.keysSortedByValueUsingSelector(new SEL("reverseCompare:"));
			
			popup.removeAllItems();
			popup.addItemsWithTitles(titles);
		}

		/// <summary>
		/// value is in inches and becomes points. The walk starts at the end of the compare: order
		/// and stops at the first unit no larger than the target; the ratio test then keeps the
		/// previously seen unit when it is closer by ratio, which assumes the walk meets units in
		/// decreasing size. With Feet (864) seen just before Inches (72) and a target of 100: 100 /
		/// 72 ≈ 1.39 is not above 864 / 100 = 8.64, so Inches wins. With no available units the
		/// result is null.
		/// </summary>
		public DesignerGridUnit measurementUnitsNearestTo(double value) {
			DesignerGridUnit retUnit = null;
			DesignerGridUnit lastUnit = null;
			NSArray keys = _availableUnits.keysSortedByValueUsingSelector(new SEL("compare:"));
			int keyCount = keys.count();
			double lastUnitValue = -1;
			
			value *= 72;

			// keyCount also equals _availableUnits.allValues().count()
			while (keyCount-- > 0) {
				NSString key = keys.objectAtIndex(keyCount) as NSString;
				retUnit = _availableUnits.objectForKey(key) as DesignerGridUnit;
				double retUnitValue = retUnit.doubleValue();
				
				if (retUnitValue <= value) {
					if (lastUnitValue != -1 && value / retUnitValue > lastUnitValue / value) return lastUnit;
					break;
				}
				
				lastUnit = retUnit;
				lastUnitValue = retUnitValue;
			}

			return retUnit;
		}

		public bool isZoomedCoarseGridSpacing(double zoomFactor, double limit) {
			return limit > computeZoomedCoarseGridSpacing(zoomFactor);
		}

		public double computeZoomedCoarseGridSpacing(double zoomFactor) {
			return _unitsPerCoarseGridLine * _scaledFormatter.rulerSpacing() / zoomFactor;
		}

		public double computeZoomedCoarseGridSpacing(double zoomFactor, double limit) {
			double val = computeZoomedCoarseGridSpacing(zoomFactor);
			return makeSureValue(val, limit);
		}

		public double unitsPerCoarseGridLine() {
			return _unitsPerCoarseGridLine;
		}

		/// <summary>
		/// Zero and the current value are rejected, while negative values are accepted; true means
		/// the value changed.
		/// </summary>
		public bool setUnitsPerCoarseGridLine(double units) {
			if (_unitsPerCoarseGridLine != units && units != 0) {
				_unitsPerCoarseGridLine = units;
				return true;
			}
			return false;
		}

		public bool isZoomedFineGridSpacing(double zoomFactor, double limit) {
			return limit > computeZoomedFineGridSpacing(zoomFactor);
		}

		public double computeZoomedFineGridSpacing(double zoomFactor, double limit) {
			double val = computeZoomedFineGridSpacing(zoomFactor);
			return makeSureValue(val, limit);
		}

		/// <summary>
		/// Fine step is ruler spacing / fine lines per unit / zoom; with 72, 4 lines and zoom 2
		/// this gives 9.
		/// </summary>
		public double computeZoomedFineGridSpacing(double zoomFactor) {
			return _scaledFormatter.rulerSpacing() / _scaledFormatter.fineGridLinesPerUnit() / zoomFactor;
		}

		public double fineGridLinesPerUnit() {
			return _scaledFormatter.fineGridLinesPerUnit();
		}

		/// <summary>
		/// Only positive counts are passed on. Both formatters are always called, and true means
		/// either one reported a change.
		/// </summary>
		public bool setFineGridLinesPerUnit(double lines) {
			bool ret = false;
			
			if (lines > 0) {
				ret = _scaledFormatter.setFineGridLinesPerUnit(lines);
				ret |= _unscaledFormatter.setFineGridLinesPerUnit(lines);
			}

			return ret;
		}

		/// <summary>
		/// Rounds each coordinate half up to a multiple of the fine step: with step 9, 13 gives
		/// floor(1.94) = 1, so 9, and 14 gives floor(2.06) = 2, so 18.
		/// </summary>
		public DPPoint snapPoint(DPPoint point, double zoomFactor) {
			double zoomedFine = computeZoomedFineGridSpacing(zoomFactor);
			
			point.x = System.Math.Floor(point.x / zoomedFine + 0.5) * zoomedFine;
			point.y = System.Math.Floor(point.y / zoomedFine + 0.5) * zoomedFine;
			
			return point;
		}

		/// <summary>
		/// Snaps the origin-relative corner and the size separately, so width and height also
		/// become multiples of the fine step, then moves the corner back by origin.
		/// </summary>
		public DPRect adjustRectForSnap(DPRect rect, double zoomFactor, DPPoint origin) {
			DPPoint position = Methods_di.DPMakePoint(Methods_di.DPMinX(rect) - origin.x, Methods_di.DPMinY(rect) - origin.y);
			DPPoint size = Methods_di.DPMakePoint(Methods_di.DPWidth(rect), Methods_di.DPHeight(rect));
			
			position = snapPoint(position, zoomFactor);
			size = snapPoint(size, zoomFactor);
			
			rect = Methods_di.DPMakeRect(origin.x + position.x, origin.y + position.y, size.x, size.y);
			
			return rect;
		}

		/// <summary>
		/// Anchors the grid at origin instead of at zero before snapping.
		/// </summary>
		public DPPoint snapPoint(DPPoint point, double zoomFactor, DPPoint origin) {
			DPPoint modifier = Methods_di.DPMakePoint(point.x - origin.x, point.y - origin.y);

			modifier = snapPoint(modifier, zoomFactor);
			point = Methods_di.DPMakePoint(origin.x + modifier.x, origin.y + modifier.y);

			return point;
		}

		/// <summary>
		/// True when a shown grid would space its lines closer than 9.0 after zoom.
		/// </summary>
		public bool willDrawIncompleteGridWith(double zoomFactor, DesignerViewingData viewingData) {
			return (viewingData.showsFineGrid() && isZoomedFineGridSpacing(zoomFactor, 9.0)) ||
				(viewingData.showsCoarseGrid() && isZoomedCoarseGridSpacing(zoomFactor, 9.0));
		}

		public bool fineGridIsTooFineWith(double zoomFactor) {
			return isZoomedFineGridSpacing(zoomFactor, 1.0);
		}

		/// <summary>
		/// init calls this before creating new objects, and dealloc calls it before the base class.
		/// </summary>
		public void clearUnitsManager() {
			this.conditionalRelease(_availableUnits);
			this.conditionalRelease(_unscaledFormatter);
			this.conditionalRelease(_scaledFormatter);
		}

		public override void dealloc() {
			this.clearUnitsManager();
			base.dealloc();
		}

		/// <summary>
		/// Order matters: the flags are set before updateAvailableMeasurementUnits, which must fill
		/// _availableUnits before measurementUnitsNearestTo reads it. If compare: orders units by
		/// size, the American-only default gives Inches for 1.0 and Feet for 12.0. Both formatters
		/// start with those, and the calculator takes the first, setting _displayFactor to its
		/// size.
		/// </summary>
		public override NSObject init() {
			base.init();
			
			this.clearUnitsManager();
			_unitsAreSynchronized = true;
			
			_showsAmericanTypes = true;
			_showsObscureTypes = false;
			_showsMetricTypes = false;
			_unitsPerCoarseGridLine = 1.0;
			_sawKerf = 18.0;
			
			_availableUnits = NSMutableDictionary.dictionary();
			updateAvailableMeasurementUnits();
			
			DesignerGridUnit ret = measurementUnitsNearestTo(1.0);
			DesignerGridUnit forced = measurementUnitsNearestTo(12.0);
			
			_unscaledFormatter = (DesignerMeasurementFormatter)(new DesignerMeasurementFormatter()).initWithUnits(
				ret, forced);
			_scaledFormatter = (DesignerMeasurementFormatter)(new DesignerMeasurementFormatter()).initWithUnits(
				ret, forced);
			
			setCalculatorMeasurementUnits(ret);

			return this;
		}

		/// <summary>
		/// Numbers are written with one decimal, so 0.3333 lines per unit is stored as 0.3. Decimal
		/// digits are stored as a whole number, booleans as YES or NO, and the ruler units by full
		/// name.
		/// </summary>
		public override NSMutableDictionary propertyListRepresentation() {
			NSMutableDictionary dictionary = NSMutableDictionary.dictionary();
			
			dictionary.setObject(NSString.stringWithFormat("{0:f1}", this.unitsPerCoarseGridLine()), 
				Constants_DI.UnitsPerCoarseGridLineKey);
			dictionary.setObject(NSString.stringWithFormat("{0:f1}", this.fineGridLinesPerUnit()), 
				Constants_DI.FineGridLinesPerUnitKey);
			dictionary.setObject(NSString.stringWithFormat("{0:f1}", this.sawKerf()),
				Constants_DI.DesignerSawKerfKey);
			dictionary.setObject(NSString.stringWithFormat("{0}", this.decimalDigits()), 
				Constants_DI.DecimalDigitsKey);
			
			dictionary.setObject(rulerMeasurementUnits().name(), Constants_DI.RulerMeasurementUnitsKey);
			dictionary.setObject(unitsAreSynchronized() ? "YES" : "NO", Constants_DI.UnitsAreSynchronizedKey);
			dictionary.setObject(showsLargerUnits() ? "YES" : "NO", Constants_DI.ShowsLargerUnitsKey);
			dictionary.setObject(unitsAreLocked() ? "YES" : "NO", Constants_DI.UnitsAreLockedKey);
			dictionary.setObject(usesDecimals() ? "YES" : "NO", Constants_DI.UsesDecimalsKey);
			dictionary.setObject(_showsAmericanTypes ? "YES" : "NO", Constants_DI.AmericanTypesKey);
			dictionary.setObject(_showsMetricTypes ? "YES" : "NO", Constants_DI.MetricTypesKey);
			dictionary.setObject(_showsObscureTypes ? "YES" : "NO", Constants_DI.ObscureTypesKey);
			
			return dictionary;
		}

		/// <summary>
		/// Every key is optional and a missing one keeps the current value, so init must run first.
		/// Type flags and updateAvailableMeasurementUnits come before the ruler units because
		/// setRulerMeasurementUnits looks units up in the available set. The ruler is also set
		/// before the synchronized flag is read, so the flag held before loading decides whether
		/// the calculator follows. Only the exact text YES counts as true.
		/// </summary>
		public override NSObject initFromPropertyListRepresentation(NSDictionary dict) {
			NSObject thing;

			if ((bool)(thing = dict.objectForKey(Constants_DI.AmericanTypesKey))) 
				_showsAmericanTypes = ((NSString)thing).isEqualToString("YES");
			if ((bool)(thing = dict.objectForKey(Constants_DI.MetricTypesKey))) 
				_showsMetricTypes = ((NSString)thing).isEqualToString("YES");
			if ((bool)(thing = dict.objectForKey(Constants_DI.ObscureTypesKey))) 
				_showsObscureTypes = ((NSString)thing).isEqualToString("YES");
			
			this.updateAvailableMeasurementUnits();

			if ((bool)(thing = dict.objectForKey(Constants_DI.RulerMeasurementUnitsKey)))
				setRulerMeasurementUnitsFromString((NSString)thing);
			if ((bool)(thing = dict.objectForKey(Constants_DI.ShowsLargerUnitsKey)))
				setShowsLargerUnits(((NSString)thing).isEqualToString("YES"));
			if ((bool)(thing = dict.objectForKey(Constants_DI.UsesDecimalsKey)))
				setUsesDecimals(((NSString)thing).isEqualToString("YES"));
			if ((bool)(thing = dict.objectForKey(Constants_DI.DesignerSawKerfKey)))
				setSawKerf(((NSString)thing).doubleValue());
			if ((bool)(thing = dict.objectForKey(Constants_DI.UnitsAreSynchronizedKey)))
				setUnitsAreSynchronized(((NSString)thing).isEqualToString("YES"));
			if ((bool)(thing = dict.objectForKey(Constants_DI.UnitsAreLockedKey)))
				setUnitsAreLocked(((NSString)thing).isEqualToString("YES"));
			if ((bool)(thing = dict.objectForKey(Constants_DI.UnitsPerCoarseGridLineKey)))
				setUnitsPerCoarseGridLine(((NSString)thing).doubleValue());
			if ((bool)(thing = dict.objectForKey(Constants_DI.FineGridLinesPerUnitKey)))
				setFineGridLinesPerUnit(((NSString)thing).doubleValue());
			if ((bool)(thing = dict.objectForKey(Constants_DI.DecimalDigitsKey)))
				setDecimalDigits((uint)((NSString)thing).intValue());

			return this;
		}
	}
}
