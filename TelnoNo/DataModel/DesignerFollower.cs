/*
 * A follower graphic stands in for another graphic, held in the inherited _graphic, and forwards
 * many of its naming and appearance properties to it. Appearance goes through relevantGraphic, so
 * a followed repeater is represented by its first repeat. The follower's own three size
 * expressions are rebuilt from the followed graphic's expressions by setupExpressions, and
 * updateFollowerOrientationNow rebuilds and rotates them when the computed orientation changes.
 * Two flags defer work: a false argument marks an orientation update that a later true call
 * performs, and setNeedsShrinkToFitUpward queues one upward shrink for
 * scanAndShrinkGroupsOfFollowersToFitUpward.
 */
namespace TelnoNo.DataModel
{
	using NextStep;
	using System.Windows.Forms;
	
	
public class DesignerFollower : Designer3DGraphic
{
	/// <summary>
	/// When true, qualifier and qualifierGraphic use this follower itself instead of the followed
	/// graphic, and orientation is computed from this follower.
	/// </summary>
	private bool _isSelfQualified;
	/// <summary>
	/// Set by setNeedsShrinkToFitUpward and reset to false when
	/// scanAndShrinkGroupsOfFollowersToFitUpward acts on it.
	/// </summary>
	private bool _shrinkToFitUpwardFromHere;
	/// <summary>
	/// Set by updateFollowerOrientationNow(false); a later call with true recomputes orientation
	/// only while this is set.
	/// </summary>
	private bool _followerOrientationNeedsUpdating;
	private uint _pad;
	
	public override DesignerNode initWithinDocument(DesignerDocument document)
	{
		ThreeDSize size;
		base.initWithinDocument(document);
		size = bounds3D().size();
		_isSelfQualified = false;
		_shrinkToFitUpwardFromHere = false;
		_followerOrientationNeedsUpdating = false;
		size.setDefaultExpressionForm('n');
		// setupExpressions sets a one-time lock override on each attribute before writing it,
		// which pairs with the lock raised here.
		size.incrementExpressionLockLevel (true);
		return this;
	}

	/// <summary>
	/// newFollower must be a DesignerFollower or the cast throws; beyond the base bits only the
	/// self-qualified flag is copied, not the two pending-work flags.
	/// </summary>
	public override void copyCommonBitsTo(NSObject newFollower)
	{
		DesignerFollower follower = (DesignerFollower)newFollower;
		base.copyCommonBitsTo(follower);
		follower.setIsSelfQualified (_isSelfQualified);
	}

	public override NSObject follower()
	{
		return this;
	}
	
	/// <summary>
	/// Returns null when nothing is followed, and a repeater's first repeat instead of the
	/// repeater, so the appearance getters and setters below act on that repeat.
	/// </summary>
	public virtual DesignerGraphic relevantGraphic()
	{
		return (_graphic != null) ? (_graphic.isRepeater () ? ((DesignerRepeater)_graphic).firstRepeat () : _graphic) : null;
	}
	
	public override NSString fullyQualifiedName()
	{
		return NSString.stringWithFormat ("Cut {0}", base.fullyQualifiedName ());
	}
	
	/// <summary>
	/// Requires _graphic to be set, since it is dereferenced without a check.
	/// </summary>
	public override NSString key()
	{
		return NSString.stringWithFormat ("Cut {0}", _graphic.key ());
	}
	
	/// <summary>
	/// Returns the followed graphic's object value, the same as objectValue; these name-related
	/// members use _graphic directly, not the repeat.
	/// </summary>
	public override NSString name()
	{
		return (_graphic != null) ? _graphic.objectValue () : null;
	}
	
	public override NSString objectValue()
	{
		return (_graphic != null) ? _graphic.objectValue () : null;
	}
	
	public override bool showsName()
	{
		return (_graphic != null) ? _graphic.showsName () : false;
	}
	
	public override bool isDeleteable()
	{
		return (_graphic != null) ? _graphic.isDeleteable () : false;
	}
	
	public override bool showAsOneObjectInBOM()
	{
		return (_graphic != null) ? _graphic.showAsOneObjectInBOM () : false;
	}
	
	public virtual bool isSelfQualified()
	{
		return _isSelfQualified;
	}
	
	public override bool isFollower()
	{
		return true;
	}

	/// <summary>
	/// With no followed graphic the getters return false, null or 0.0.
	/// </summary>
	public override bool isVisible()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.isVisible () : false;
	}
	
	public override bool drawsFill()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.drawsFill () : false;
	}
	
	public override bool drawsStroke()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.drawsStroke () : false;
	}
	
	public override NSColor fillColor()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.fillColor () : null;
	}
	
	public override NSColor strokeColor()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.strokeColor () : null;
	}
	
	public override double strokeLineWidth()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.strokeLineWidth () : 0.0;
	}
	
	public override double opacity()
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.opacity () : 0.0;
	}
	
	/// <summary>
	/// Setters do nothing when no graphic is followed.
	/// </summary>
	public override void setObjectValue(NSString objectValue)
	{
		if (_graphic != null) _graphic.setObjectValue (objectValue);
	}

	public override void setShowsName(bool showsName)
	{
		if (_graphic != null) _graphic.setShowsName (showsName);
	}

	public override void setIsDeleteable(bool isDeleteable)
	{
		if (_graphic != null) _graphic.setIsDeleteable (isDeleteable);
	}

	public override void setShowAsOneObjectInBOM(bool showAsOneObjectInBOM)
	{
		if (_graphic != null) _graphic.setShowAsOneObjectInBOM (showAsOneObjectInBOM);
	}

	public virtual void setIsSelfQualified(bool isSelfQualified)
	{
		_isSelfQualified = isSelfQualified;
	}

	public override void setDrawsStroke(bool drawsStroke)
	{
		DesignerGraphic graphic = relevantGraphic ();
		if (graphic != null) graphic.setDrawsStroke (drawsStroke);
	}
	
	public override void setDrawsFill(bool drawsFill)
	{
		DesignerGraphic graphic = relevantGraphic ();
		if (graphic != null) graphic.setDrawsFill (drawsFill);
	}
	
	public override void setIsVisible(bool visible)
	{
		DesignerGraphic graphic = relevantGraphic ();
		if (graphic != null) graphic.setIsVisible (visible);
	}

	public override void setOpacity(double opacity)
	{
		DesignerGraphic graphic = relevantGraphic ();
		if (graphic != null) graphic.setOpacity (opacity);
	}

	public override void setStrokeLineWidth(double lineWidth)
	{
		DesignerGraphic graphic = relevantGraphic ();
		if (graphic != null) graphic.setStrokeLineWidth (lineWidth);
	}
	
	/// <summary>
	/// Returns the followed graphic's result, or false when there is none.
	/// </summary>
	public override bool setStrokeColor(NSColor strokeColor, bool affectsUndo)
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.setStrokeColor (strokeColor, affectsUndo) : false;
	}
	
	public override bool setFillColor(NSColor fillColor, bool affectsUndo)
	{
		DesignerGraphic graphic = relevantGraphic ();
		return (graphic != null) ? graphic.setFillColor (fillColor, affectsUndo) : false;
	}
	
	public virtual DesignerGraphic qualifierGraphic()
	{
		return _isSelfQualified ? this : relevantGraphic ();
	}
	
	public override DesignerBOMQualifier qualifier()
	{
		// A self-qualified follower returns its own _qualifier; otherwise the followed graphic's
		// qualifier, or null when nothing is followed.
		return _isSelfQualified ? _qualifier :
				relevantGraphic () ? relevantGraphic ().qualifier () : null;
	}
	
	/// <summary>
	/// Re-initializes the existing qualifier from qualifierGraphic, so a self-qualified follower's
	/// qualifier is built from the follower itself; returns null when there is no qualifier.
	/// </summary>
	public override DesignerBOMQualifier updateQualifier()
	{
		return (qualifier () != null) ? (DesignerBOMQualifier)qualifier ().initWithGraphic (qualifierGraphic ()) : null;
	}
	
	/// <summary>
	/// For each size attribute, takes the default dimension name when initializing or the current
	/// expression otherwise, lets the followed graphic translate it for that index, and writes it
	/// back; with no followed graphic the expression becomes null. Clearing the parse tree leaves
	/// it to be rebuilt by a later parse.
	/// </summary>
	public virtual void setupExpressions(bool initializing)
	{
		ThreeDSize size = bounds3D().size();
		Vector names = ThreeDSize.names();
		int index = 3;
		
		// Starting at 3, the post-decrement test visits indexes 2, 1 and 0.
		while (index-- > 0)
		{
			DesignerAttribute attr = (DesignerAttribute)size.objectAtIndex(index);
			NSString text = initializing ? (NSString)names.objectAtIndex (index) : attr.expression ();

			text = _graphic ? _graphic.expressionFromExpression(text, index) : null;
		
			attr.setAttributeSearchesObjectFirst (true);
			attr.setOneTimeOverrideOfExpressionLock (true);
			attr.setExpressionOnly (text);
			attr.setExpressionForm ('n');
			attr.prepareToParse (73);
			attr._debugSettingParseTreeToNull = true;
			attr.setParseTree (null);
			attr._debugSettingParseTreeToNull = false;
		}
	}
	
	public virtual void setupExpressionsAsFollower()
	{
		setupExpressions (true);
	}

	public virtual void updateExpressionsAsFollower()
	{
		setupExpressions (false);
	}

	public override void updateFollowerOrientationNow(bool now)
	{
		char newOrientation;

		// A false argument only marks the update as pending.
		if (!now)
			_followerOrientationNeedsUpdating = true;

		else if (_followerOrientationNeedsUpdating)
		{
			// Cutting-diagram-only and self-qualified followers compute orientation from
			// themselves rather than from the followed graphic.
			DesignerGraphic graphic = (appearsOnlyInCuttingDiagrams () || _isSelfQualified) ? this : relevantGraphic ();		  
			newOrientation = graphic ? graphic.computeFollowerOrientation () : '\0';
			char oldOrientation = followerOrientation ();
			// Cleared before comparing, so further true calls do nothing until the update is
			// marked again.
			_followerOrientationNeedsUpdating = false;
		
			if (oldOrientation != newOrientation)
			{
				ThreeDSize size = bounds3D().size();
				bool reparse = true;
			
				setFollowerOrientation (newOrientation);
				// Expressions are reset from the default names before rotating, so rotations start
				// from fresh expressions instead of building on earlier ones.
				setupExpressionsAsFollower ();
				parse (); // necessary as long as graphic may return variable orientation
				
				newOrientation = graphic ? graphic.computeFollowerOrientation () : '\0';   
				
				// 'F' leaves the expressions unrotated, 'T' rotates around 'R', and any other
				// value, including '\0' when there is no graphic, rotates around 'T'.
				switch (newOrientation)
				{
					case 'F':
						break;
					case 'T':
						size.rotateExpressionsAroundAxis ('R');
						break;
					default:
						size.rotateExpressionsAroundAxis ('T');
						break;
				}
				
				// This rotation around 'F' is applied after the orientation-based one.
				if (needsRotating ())
					size.rotateExpressionsAroundAxis ('F');
			
				if (reparse)
					size.reparse();
			}
		}
	}
	
	/// <summary>
	/// Acts once per request: clears the flag, evaluates this follower, then asks the parent, if
	/// any, to shrink to fit.
	/// </summary>
	public override void scanAndShrinkGroupsOfFollowersToFitUpward()
	{
		if (_shrinkToFitUpwardFromHere)
		{
			_shrinkToFitUpwardFromHere = false;
			evaluate ();
			if (_parent) _parent.shrinkToFitUpward ();
		}
	}
	
	/// <summary>
	/// Leaves _shrinkToFitUpwardFromHere unchanged; only setNeedsShrinkToFitUpward sets it.
	/// </summary>
	public override void setFollowerNeedsShrinkToFitUpward(bool needsShrinkToFitUpwardFromHere)
	{
	}

	public virtual void setNeedsShrinkToFitUpward(bool needsShrinkToFitUpwardFromHere)
	{
		_shrinkToFitUpwardFromHere = needsShrinkToFitUpwardFromHere;
	}
	
	/// <summary>
	/// Requires a followed graphic. Drawing is allowed when it is visible, when the view shows
	/// invisible objects, or in a cutting diagram when it is a group shown as one BOM object.
	/// </summary>
	public override bool okayToDrawInView(IDesignerRenderingProtocol view)
	{
		DesignerGraphic graphic = relevantGraphic ();
		return graphic.isVisible () ||
				view.viewingData ().showsInvisibleObjects () ||
				(view.isCuttingDiagram () && graphic.isGroup () && ((DesignerGroup)graphic).showAsOneObjectInBOM ());
	}

	public override NSBezierPath bezierPathInView(IDesignerRenderingProtocol view, Definitions.RenderingFlags renderWith)
	{
		DesignerGraphic graphic = relevantGraphic ();
		Definitions.DPRect bounds = bounds2DInView (view);
		NSBezierPath path = graphic.bezierPathFor2DBounds(bounds, graphic.showsSpecialFaceInView (view));
		double lineWidth = strokeLineWidth ();

		// When drawing is not allowed the width is quartered, for example 2.0 becomes 0.5.
		path.setLineWidth (okayToDrawInView (view) ?
				(float)lineWidth :
				(float)lineWidth / 4.0f); // faked lineWidth
		
		return path;
	}
	
	public override NSMutableDictionary propertyListRepresentation()
	{
		return propertyListRepresentationForFollower ();
	}
	
	public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
	{
		// Base fields are restored first, then the follower-specific entries from the same
		// dictionary.
		base.initFromPropertyListRepresentation (dict,document);
		updateFollowerFromPropertyListRepresentation (dict, document);
		return this;
	}
	
	public override void processPathsFromDictionary(NSDictionary dict, DesignerDocument document)
	{
		NSObject path;

		// Each key is optional; when both are present, the path is processed before the graphic
		// path.
		if ((path = dict.objectForKey(Constants_DI.DesignerPathKey)))
			processPath((NSString)path, document);
		if ((path = dict.objectForKey(Constants_DI.DesignerGraphicPathKey)))
			processGraphicPath((NSString)path, document);
	}
}
}
