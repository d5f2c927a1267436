/*
 * Turns ruler distances into display text, given a fine ruler unit and an optional larger unit
 * that each supply a spacing through doubleValue. Setting either unit caches its unzoomed spacing
 * and rebuilds the spacing caption, so the ruler unit must be set before the larger one, as
 * initWithUnits does. format splits a distance into whole larger units, whole ruler units and a
 * reduced fraction of fine grid steps, or gives a rounded decimal when usesDecimals is on.
 * scaleFactorFromValue and granularityFromValue pick a zoom ratio and a grid density from a size.
 */
using System;
using NextStep;
using NextStep.Definitions;


namespace TelnoNo.DataModel
{

public class DesignerMeasurementFormatter:NSObject
{
	protected
		DesignerGridUnit _rulerMeasurementUnits;
	protected
		DesignerGridUnit _largerMeasurementUnits;
	protected
		string _rulerSpacingVerbiage;
	protected
		double _fineGridLinesPerUnit;
	protected
		double _unzoomedRulerSpacing;
	protected
		double _unzoomedLargeUnitSpacing;
	protected
		__mfFlags _mfFlags;


public DesignerMeasurementFormatter()
{
}

/// <summary>
/// Defaults are: larger units shown, fractions rather than decimals, three decimal digits and eight
/// fine grid lines per ruler unit. The setters run after these, so the cached spacings and the
/// caption reflect the given units.
/// </summary>
public NSObject initWithUnits (	DesignerGridUnit units, DesignerGridUnit largerUnits)
{ 
	init();
	_mfFlags.showsLargerUnits = true;  
	_mfFlags.usesDecimals = false;
	_mfFlags.decimalDigits = 3u;
	_fineGridLinesPerUnit = 8.0;
	setRulerMeasurementUnits (units);
	setLargerMeasurementUnits (largerUnits);
	return (NSObject)this;
}

public override void dealloc()
{
	_rulerMeasurementUnits.release();
	// The larger unit is optional, so it is released only when present.
	if ((bool)(NSObject)_largerMeasurementUnits) 
		_largerMeasurementUnits.release();
	base.dealloc();
}


public double rulerSpacing()
{ 
	return 	_unzoomedRulerSpacing;
}

public double largeRulerSpacing()
{ 
	return 	_unzoomedLargeUnitSpacing;
}

public double fineGridLinesPerUnit()
{
	return _fineGridLinesPerUnit;
}

public void setShowsLargerUnits (bool showsLargerUnits)
{
	_mfFlags.showsLargerUnits = showsLargerUnits;
}

public bool showsLargerUnits()
{ 
	return _mfFlags.showsLargerUnits;
}

public void setUsesDecimals (bool usesDecimals)
{
	_mfFlags.usesDecimals = usesDecimals;
}

public bool usesDecimals()
{ 
	return _mfFlags.usesDecimals;
}

public void setDecimalDigits (uint decimalDigits)
{
	_mfFlags.decimalDigits = decimalDigits;
}

public uint decimalDigits()
{ 
	return _mfFlags.decimalDigits;
}

public NSString rulerSpacingVerbiage()
{ 
	return (NSString) _rulerSpacingVerbiage;
}

public void setRulerSpacingVerbiage (NSString rulerSpacingVerbiage)
{
	_rulerSpacingVerbiage = (string) rulerSpacingVerbiage;
}

public bool setFineGridLinesPerUnit (double fineGridLinesPerUnit)
{
	bool flag = !((_fineGridLinesPerUnit == fineGridLinesPerUnit));
	if (flag)
		_fineGridLinesPerUnit = fineGridLinesPerUnit;
	return flag;
}

public DesignerGridUnit rulerMeasurementUnits()
{
 return _rulerMeasurementUnits;
}

public DesignerGridUnit largerMeasurementUnits()
{
 return _largerMeasurementUnits;
}

public void updateRulerSpacingVerbiage()
{
	// The caption reads the units' names as "larger + ruler" or "Only ruler", so a ruler unit must
	// already be set.
	if ((NSObject)_largerMeasurementUnits != null)
		setRulerSpacingVerbiage (NSString.stringWithFormat ("{0} + {1}", _largerMeasurementUnits.name(), _rulerMeasurementUnits.name()));
	else
		setRulerSpacingVerbiage (NSString.stringWithFormat ("Only {0}", _rulerMeasurementUnits.name()));
}

public bool setRulerMeasurementUnits (DesignerGridUnit rulerMeasurementUnits)
{
	// Units are compared by reference, so the spacing and caption are recomputed only for a
	// different object, while the field is assigned either way.
	bool flag = !(((object)_rulerMeasurementUnits == (object)rulerMeasurementUnits));
	_rulerMeasurementUnits = rulerMeasurementUnits;
	if (flag)
	{
		_unzoomedRulerSpacing = _rulerMeasurementUnits.doubleValue();
		updateRulerSpacingVerbiage();
	}
	return flag;
}

public void setLargerMeasurementUnits (DesignerGridUnit largerMeasurementUnits)
{
	bool flag = !(((object)_largerMeasurementUnits == (object)largerMeasurementUnits));
	_largerMeasurementUnits = largerMeasurementUnits;
	if (flag)
	{
		// Clearing the larger unit zeroes its spacing, which format treats as having no larger
		// units.
		if ((NSObject)_largerMeasurementUnits != null)
			_unzoomedLargeUnitSpacing = _largerMeasurementUnits.doubleValue();
		else
			_unzoomedLargeUnitSpacing = 0.0;
		updateRulerSpacingVerbiage();
	}
}

/// <summary>
/// Euclid's algorithm on doubles, using floor remainders. Zero or non-finite input yields 1, so
/// callers can always divide by the result. Example gcd(8, 6): 8-1*6=2, then 6-3*2=0, giving 2.
/// </summary>
public static double gcd (double a, double b)
{
	double num = 1.0;
	if (a * b == 0.0 || !NextStep.Constants_DI.isfinite (a) || !NextStep.Constants_DI.isfinite (b))
		return 1.0;
	if (a < b)
	{
		double num2 = a;
		a = b;
		b = num2;
	}
	while (b != 0.0 && NextStep.Constants_DI.isfinite (b))
	{
		double num2 = System.Math.Floor (a / b);
		num = a - num2 * b;
		a = b;
		b = num;
	}
	return a;
}

public NSString rawFormatDecimal (double ratio, NSString suffix)
{
	NSString result;
	// Digits 1 to 9 print the ratio with that many places before the suffix; any other count
	// yields the suffix alone.
	switch (_mfFlags.decimalDigits)
	{
        case 1u:
            result = NSString.stringWithFormat ("{0:f1}{1}", ratio, suffix);
            break;
	    case 2u:
            result = NSString.stringWithFormat ("{0:f2}{1}", ratio, suffix);
            break;
        case 3u:
            result = NSString.stringWithFormat ("{0:f3}{1}", ratio, suffix);
            break;
        case 4u:
            result = NSString.stringWithFormat ("{0:f4}{1}", ratio, suffix);
            break;
        case 5u:
            result = NSString.stringWithFormat ("{0:f5}{1}", ratio, suffix);
            break;
        case 6u:
            result = NSString.stringWithFormat ("{0:f6}{1}", ratio, suffix);
            break;
        case 7u:
            result = NSString.stringWithFormat ("{0:f7}{1}", ratio, suffix);
            break;
        case 8u:
            result = NSString.stringWithFormat ("{0:f8}{1}", ratio, suffix);
            break;
        case 9u:
            result = NSString.stringWithFormat ("{0:f9}{1}", ratio, suffix);
            break;
        default:
            result = suffix;
            break;
	}
	return result;
}


public NSString formatDecimal (double value, NSString suffix, bool isNegative)
{
	uint digits = decimalDigits();
	int num = (int)System.Math.Pow (10.0, (double)digits);
	// Adding half of one last-digit step before flooring rounds to nearest. With spacing 72, three
	// digits and value 35.99: (35.99+0.036)/72 = 0.50036, floored at thousandths to 0.500. The
	// sign is applied after rounding.
	double num2 = (value + (_unzoomedRulerSpacing / 2.0) / (double)num) / _unzoomedRulerSpacing;
	num2 = (System.Math.Floor (num2 * (double)num));
	num2 /= (double)num;
	if (isNegative)
		num2 = (-num2);
	return rawFormatDecimal (num2, suffix);
}

public NSString scaleFactorFromValue (ref double value)
{
	if ((NSObject)_largerMeasurementUnits != null)
	{
		// Tries ratios 32, 16, 8, 4 and 2 against multiples of half a larger unit, and the first
		// one exceeded shrinks value in place. With larger spacing 72 and value 1000: 32*36=1152
		// fails, 16*36=576 passes, so value becomes 62.5 and the text is 1/16.
		double num = _largerMeasurementUnits.doubleValue() / 2.0;
		for (double num2 = 32.0; num2 > 1.0;  num2 /= 2.0)
		{
			if (value > num2 * num)
			{
				value = (value / num2);
				if (_mfFlags.usesDecimals)
					return rawFormatDecimal (1.0 / num2, (NSString) NextStep.Constants_DI.EmptyString);
				return NSString.stringWithFormat ("1/{0:f0}", num2);
            }
		}
	}
	return (NSString) "1";
}


public double granularityFromValue (double value)
{
	// Only when a larger unit exists, halves the line count until value times count is at most 12:
	// value 3 with 8 lines gives 24, so the result is 4.
	double num = _fineGridLinesPerUnit;
	if ((NSObject)_largerMeasurementUnits != null)
		while (value * num > 12.0)
			num /= 2.0;
	return num;
}

public NSString format (double value, bool hasAbbreviation)
{
	return format (value, false, hasAbbreviation);
}

public NSString format (double value, bool scaledUnits, bool hasAbbreviation)
{
	double num = 0.0;
	double num2 = 0.0;
	double num3 = 0.0;
	double num4 = 0.0;
	// Splitting off larger units needs both the setting and a nonzero larger spacing. nSString2 is
	// read only when whole larger units result.
	bool flag = _mfFlags.showsLargerUnits && _unzoomedLargeUnitSpacing != 0.0;
	bool flag2 = _mfFlags.usesDecimals;
	bool flag3 = false;
	NSString result;
	NSString nSString = (hasAbbreviation ? _rulerMeasurementUnits.abbreviation() : NextStep.Constants_DI.EmptyString);
	NSString nSString2 = null;
	if ((NSObject)_largerMeasurementUnits != null)
		nSString2 = (hasAbbreviation ? _largerMeasurementUnits.abbreviation() : NextStep.Constants_DI.EmptyString);
	if (scaledUnits)
		value *= _unzoomedRulerSpacing;
	// Work on the magnitude; flag3 later puts the sign on the leading nonzero part.
	if (value < 0.0)
	{
		value = (-value);
		flag3 = true;
	}
	if (flag)
	{
		// A remainder within half a fine grid step of the next larger unit rounds up. Ruler 72,
		// eight lines and larger 864 give a threshold of 1-4.5/864, so 860 becomes one larger unit
		// and nothing else.
		double num5 = 1.0 - _unzoomedRulerSpacing / _fineGridLinesPerUnit / 2.0 / _unzoomedLargeUnitSpacing;
		num = value / _unzoomedLargeUnitSpacing;
		num4 = (System.Math.Floor (num));
		value -= num4 * _unzoomedLargeUnitSpacing;
		num = value / _unzoomedLargeUnitSpacing;
		if (num >= num5)
		{
			value = 0.0;
			num4 += 1.0;
		}
	}
	if (flag2)
	{
		// The decimal carries the minus sign itself only when no larger-unit count does. Its text
		// then replaces the suffix, with the abbreviation appended.
		if (flag3 && num4 == 0.0)
			value = (-value);
		nSString = formatDecimal (value, nSString, false);
	}
	else
	{
		// Adds half a fine step, then splits the value into whole ruler units and a fine-step
		// numerator reduced by gcd. With spacing 72, eight lines and value 108 this gives 1.5625,
		// so 1 and 4/8, reduced to 1 1/2.
		num = (value + (_unzoomedRulerSpacing / 2.0) / _fineGridLinesPerUnit) / _unzoomedRulerSpacing;
		num3 = (System.Math.Floor (num));
		num2 = (System.Math.Floor ((num - num3) * _fineGridLinesPerUnit));
		double num6 = gcd (_fineGridLinesPerUnit, num2);
		num2 /= num6;
		num = _fineGridLinesPerUnit / num6;
	}
	if (flag3)
	{
		if (num4 != 0.0)
			num4 = (-num4);
		else if (!flag2)
		{
			if (num3 != 0.0)
				num3 = (-num3);
			else
				num2 = (-num2);
		}
	}
	// A nonzero numerator selects a fraction layout. Otherwise whole numbers are shown, or in
	// decimal mode the decimal text, each possibly after the larger count. An all-zero non-decimal
	// value prints 0 with the ruler abbreviation.
	if (num2 != 0.0)
	{
	    result = (num3 != 0.0
	        ? (num4 == 0.0
	            ? NSString.stringWithFormat ("{0:f0} {1:f0}/{2:f0}{3}", num3, num2, num, nSString)
	            : NSString.stringWithFormat ("{0:f0}{1} {2:f0} {3:f0}/{4:f0}{5}", num4, nSString2, num3, num2, num, nSString))
	        : (num4 == 0.0
	            ? NSString.stringWithFormat ("{0:f0}/{1:f0}{2}", num2, num, nSString)
	            : NSString.stringWithFormat ("{0:f0}{1} {2:f0}/{3:f0}{4}", num4, nSString2, num2, num, nSString)));
	}
	else if (!flag2)
	{
	    result = (num4 == 0.0
	        ? NSString.stringWithFormat ("{0:f0}{1}", num3, nSString)
	        : (num3 != 0.0
	            ? NSString.stringWithFormat ("{0:f0}{1} {2:f0}{3}", num4, nSString2, num3, nSString)
	            : NSString.stringWithFormat ("{0:f0}{1}", num4, nSString2)));
	}
	else
	    result = (num4 == 0.0
	        ? NSString.stringWithFormat ("{0}", nSString)
	        : NSString.stringWithFormat ("{0:f0}{1} {2}", num4, nSString2, nSString));
	return result;
}
}
}
