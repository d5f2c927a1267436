/*
 * Fills its own 3D bounds with copies of one template graphic, the first repeat, laid out along a
 * row axis, a column axis or both. It works out how many copies fit from the available size, the
 * spacing in use and the skip counts, unless the count is locked. Setup runs through the
 * three-argument setFirstRepeat: it picks axes from the view orientation and rewrites the
 * template's bound expressions in terms of Index, Spacing and per-axis constants. Each update then
 * syncs spacing with the template size, recomputes counts, adds or removes copies at the end of
 * the graphics list and renumbers them. Count, gap, constants and the three spacing vectors are
 * owned attributes that are parented, propagated and persisted beside the group's own state.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// A group whose graphics list holds the repeats. When the list is grown from empty, slot 0 is
	/// the template object itself and every later slot is a new instance built from it.
	/// </summary>
	public class DesignerRepeater:DesignerGroup
	{
		/// <summary>
		/// Pending-work flags. reordering is raised whenever the count changes or repeats are added
		/// or removed, and only updateRepeatOrder clears it.
		/// </summary>
		protected __repeaterNeeds _repeaterNeeds;
		/// <summary>
		/// Axes, skip counts, repetition limits and behaviour switches. An axis value of -1 means
		/// the axis is not assigned.
		/// </summary>
		protected __rptFlags _rptFlags;
		/// <summary>
		/// Per-axis repeat counts, indexed by DI_U, DI_V and DI_W. In tiling mode their product
		/// becomes the total count.
		/// </summary>
		protected int[] _counts=new int[3];
		/// <summary>
		/// Per-axis slot totals, which include skipped slots. offsetForAxis and rangedPoint read
		/// them.
		/// </summary>
		protected int[] _maxCounts=new int[3];
		/// <summary>
		/// Property list of the template, captured before its expressions were rewritten. It is
		/// saved under the original-graphic key.
		/// </summary>
		protected NSMutableDictionary _flattenedOriginalGraphic;
		/// <summary>
		/// One pseudo-constant per axis. Each holds the template's size on that axis, and the
		/// template's size expressions refer to its key.
		/// </summary>
		protected DesignerConstants _constants;
		/// <summary>
		/// _count's value drives how many repeats exist. _gap is authored only while spacing is not
		/// center-to-center.
		/// </summary>
		protected DesignerAttribute _gap,_count;
		/// <summary>
		/// _inUseSpacing is the step that repeat origins use through the Spacing name. The minimum
		/// and maximum vectors bound that step for stair spacing.
		/// </summary>
		protected ThreeDSize _minimumSpacing,_maximumSpacing,_inUseSpacing;
		/// <summary>
		/// Where the count sits between lowRepetitions (0) and highRepetitions (1). It starts at
		/// 0.5 and is used to recompute stair counts.
		/// </summary>
		protected double _rangePreference;
		/// <summary>
		/// Type and spacing-mode codes. They are compared with the Designer*Repeater and
		/// Designer*Spacing constants, and written as text by the stringFor methods.
		/// </summary>
		protected char _repeaterType,_spacingType;

	#region Constructors
		/// <summary>
		/// Real setup happens in initWithinDocument, not here.
		/// </summary>
		public DesignerRepeater():base(){}
	#endregion
	#region Lifetime Methods

		/// <summary>
		/// Releases the repeater's owned objects. It runs from dealloc, and also at the start of
		/// init so that re-initialising drops earlier allocations.
		/// </summary>
		public virtual void clearRepeater(){
			conditionalRelease(_flattenedOriginalGraphic);
			conditionalRelease(_minimumSpacing);
			conditionalRelease(_maximumSpacing);
			conditionalRelease(_inUseSpacing);
			conditionalRelease(_firstRepeat);
			conditionalRelease(_constants);
			conditionalRelease(_gap);
		}

		/// <summary>
		/// Repeater-owned objects are released before the base class tears down the rest.
		/// </summary>
		public override void dealloc(){
			clearRepeater();
			base.dealloc();
		}

		/// <summary>
		/// Runs only when base init succeeds, but returns this in either case. It sets up an
		/// invisible node shown as one BOM object, with at most 32 repetitions, unassigned axes,
		/// center-to-center spacing, zero-filled spacing and constant vectors, and count and gap
		/// attributes keyed by the Count and Gap keys.
		/// </summary>
		public override DesignerNode initWithinDocument(DesignerDocument document) {
			if(base.initWithinDocument(document)!=null) {
				clearRepeater();
				setIsVisible(false);
				setIsDeleteable(true);
				setIsSelectable(true);
				setShowsDimensions(true);
				setShowsContainedNames(false);
				setShowAsOneObjectInBOM(true);
				setShowsContainedDimensions(true);
				_firstRepeat=null;
				_flattenedOriginalGraphic=null;
				_rptFlags.isTiling=false;
				_rptFlags.hasPartials=false;
				_rptFlags.countIsLocked=false;
				_rptFlags.orientOnCenterline=false;
				_rptFlags.okayToPropagateChange=true;
				_rptFlags.spacingIsCenterToCenter=true;
				_rptFlags.okayToRecomputeStairCount=true;
				_repeaterNeeds.initializingFromFile=true;
				// The -1 values are replaced by setupFlagsForRepeaterType. On load, a repeaterAxis
				// still at -1 triggers remainingAxis.
				_rptFlags.repeaterAxis=_rptFlags.columnAxis=_rptFlags.rowAxis=-1;
				_rptFlags.skipsLastFew=_rptFlags.skipsFirstFew=0;
				_rptFlags.maximumRepetitions=32;
				_rangePreference=0.5;
				_spacingType='n';
				// Each vector is retained because the field keeps it. clearRepeater balances that
				// with conditionalRelease.
				_minimumSpacing=(ThreeDSize)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDSize),0,'v').retain();
				_maximumSpacing=(ThreeDSize)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDSize),0,'v').retain();
				_inUseSpacing=(ThreeDSize)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDSize),0,'v').retain();
				_constants=(DesignerConstants)DesignerAttributeVector.newWithIdentifier(typeof(DesignerConstants),0,'v').retain();
				_count=(DesignerAttribute)new DesignerAttribute().initWithExpressionForm('v',Constants_DI.DesignerCountKey).retain();
				_gap=(DesignerAttribute)new DesignerAttribute().initWithExpressionForm('v',Constants_DI.DesignerGapKey).retain();
				_minimumSpacing.setKey((NSString)"Minimum");
				_maximumSpacing.setKey((NSString)"Maximum");
				_inUseSpacing.setKey((NSString)"Spacing");
				_count.setExpressionForm('v');
				_gap.setExpressionForm('v');
				_count.setAttributeSearchesObjectFirst(true);
				_count.setShowsUnits(false);
				// Needs _inUseSpacing to exist already, so it must stay after the vectors are
				// created.
				setupSpacingNames();
			}
			return this;
		}
	#endregion
	#region Utility Methods
		
		/// <summary>
		/// Leaving this empty means a copied repeater receives no repeats here. copyCommonBitsTo
		/// rebuilds them from the copied template through reallocateRepeatsAccordingToCurrentSize.
		/// </summary>
		public override void copyGraphics(Vector graphics,DesignerDocument document){
			/*The following prevents recursive copying while assuring that the BOMQualifiers
			are not unintentionally copied.*/
		}

		/// <summary>
		/// Copies type, spacing mode, flags, axes, count and the four vectors into another
		/// repeater. The target must be a DesignerRepeater with a DesignerGroup parent, because of
		/// the cast and the unique-name step at the end.
		/// </summary>
		public virtual void copySomeCommonBitsTo(NSObject newObject){
			DesignerRepeater otherRepeater=(DesignerRepeater)newObject;
			// Must come before setAndUpdateForSpacingType and the flag setters, because
			// setRepeaterType overwrites _spacingType, hasPartials, isTiling and exactlyFits. The
			// later calls then put the source's own values back.
			otherRepeater.setRepeaterType(_repeaterType);
			otherRepeater.setAndUpdateForSpacingType(_spacingType);
			otherRepeater.setMaximumRepetitions(_rptFlags.maximumRepetitions);
			otherRepeater.setOrientOnCenterline(_rptFlags.orientOnCenterline);
			otherRepeater.setCountIsLocked(_rptFlags.countIsLocked);
			otherRepeater.setSkipsFirstFew(_rptFlags.skipsFirstFew);
			otherRepeater.setSkipsLastFew(_rptFlags.skipsLastFew);
			otherRepeater.setRepeaterAxis(_rptFlags.repeaterAxis);
			otherRepeater.setHasPartials(_rptFlags.hasPartials);
			otherRepeater.setColumnAxis(_rptFlags.columnAxis);
			otherRepeater.setIsTiling(_rptFlags.isTiling);
			otherRepeater.setRowAxis(_rptFlags.rowAxis);
			// The count is truncated to an int on the way across, so 3.7 becomes 3.
			otherRepeater.setCount((int)_count.doubleValue());
			otherRepeater.constants().setExpressionsAndValuesFrom(_constants);
			otherRepeater.inUseSpacing().setExpressionsAndValuesFrom(_inUseSpacing);
			otherRepeater.minimumSpacing().setExpressionsAndValuesFrom(_minimumSpacing);
			otherRepeater.maximumSpacing().setExpressionsAndValuesFrom(_maximumSpacing);
			((DesignerGroup)otherRepeater.parent()).enforceUniqueNameFor(otherRepeater);
		}

		/// <summary>
		/// Order matters. Base state comes first, then repeater settings, then a copy of the
		/// template. rewireAuthoredAttributes then points the copy's authored Gap, Count and
		/// constant entries at the copy's own objects before repeats are rebuilt for its size.
		/// _firstRepeat must not be null.
		/// </summary>
		public override void copyCommonBitsTo(NSObject newObject){
			DesignerRepeater otherRepeater=(DesignerRepeater)newObject;
			base.copyCommonBitsTo(otherRepeater);
			copySomeCommonBitsTo(newObject);
			otherRepeater.setFirstRepeat((DesignerGraphic)_firstRepeat.copy());
			otherRepeater.rewireAuthoredAttributes();
			otherRepeater.reallocateRepeatsAccordingToCurrentSize();
		}

		/// <summary>
		/// Counts down 2, 1, 0 and gives each in-use spacing attribute the Spacing name.
		/// attributeForName resolves that same name to these per-axis attributes.
		/// </summary>
		public virtual void setupSpacingNames(){
			int i=3;
			DesignerAttribute spacingAxis=null;
			while((i--)>0) {
				spacingAxis=(DesignerAttribute)_inUseSpacing.objectAtIndex(i);
				spacingAxis.setName(Constants_DI.DesignerSpacingKey);
			}
		}

		/// <summary>
		/// Logs only the constants vector.
		/// </summary>
		public override void xlogWithReason(NSString reason){
			_constants.logWithReason(reason);
		}

		/// <summary>
		/// Scans from the last graphic to the first and returns the first hit. A hit is a graphic
		/// that is itself a repeater, one whose parent is a repeater, or a group whose
		/// preferredRepeater is not null. For example, with [group, block inside repeater R], R is
		/// found first because the scan starts at the end. A null or empty list returns null.
		/// </summary>
		public static DesignerRepeater repeaterWithin(Vector graphics){
			DesignerNode graphic;
			int i=graphics!=null?graphics.count():0;
			while((i--)>0) {
				graphic=(DesignerNode)graphics.objectAtIndex(i);
				if(graphic.isRepeater())
					return (DesignerRepeater)graphic;
				if(graphic.parent()!=null && graphic.parent().isRepeater())
					return (DesignerRepeater)graphic.parent();
				if(graphic.isGroup()){
					DesignerRepeater g=((DesignerGroup)graphic).preferredRepeater();
					if(g!=null) return g;
				}
			}
			return null;
		}

		/// <summary>
		/// Maps a view orientation to a model axis. With isVertical true it gives W for front,
		/// back, left and right views and V when unrotated. With it false it gives U for front,
		/// back and unrotated and V for left and right. Any other orientation is treated as
		/// unrotated.
		/// </summary>
		public virtual int orthogonalAxisForOrientation(char orientation,bool isVertical){
			switch(orientation){
				case Constants_DI.DesignerFront:		return isVertical?Constants_DI.DI_W:Constants_DI.DI_U;
				case Constants_DI.DesignerRight:		return isVertical?Constants_DI.DI_W:Constants_DI.DI_V;
				case Constants_DI.DesignerLeft:			return isVertical?Constants_DI.DI_W:Constants_DI.DI_V;
				case Constants_DI.DesignerBack:			return isVertical?Constants_DI.DI_W:Constants_DI.DI_U;
				case Constants_DI.DesignerUnrotated:
					return isVertical?Constants_DI.DI_V:Constants_DI.DI_U;
			}
			return isVertical?Constants_DI.DI_V:Constants_DI.DI_U;
		}

		/// <summary>
		/// Returns the axis that is neither the row axis nor the column axis. For example, row U
		/// and column V give W. When the row is unassigned the default branch applies, so column W
		/// gives U and column U gives V.
		/// </summary>
		public virtual int remainingAxis(){
			switch(_rptFlags.rowAxis){
				case Constants_DI.DI_U:
					return _rptFlags.columnAxis==Constants_DI.DI_V?Constants_DI.DI_W:Constants_DI.DI_V;
				case Constants_DI.DI_V:
					return _rptFlags.columnAxis==Constants_DI.DI_U?Constants_DI.DI_W:Constants_DI.DI_U;
				default:
					return _rptFlags.columnAxis==Constants_DI.DI_U?Constants_DI.DI_V:Constants_DI.DI_U;
			}
		}

		/// <summary>
		/// Returns the axis that orthogonalAxisForOrientation gives for neither value of
		/// isVertical. For example, the front view has W and U there, so this returns V.
		/// </summary>
		public virtual int inlineAxisForOrientation(char orientation){
			switch(orientation){
				case Constants_DI.DesignerLeft:
				case Constants_DI.DesignerRight:	return Constants_DI.DI_U;
				case Constants_DI.DesignerBack:
				case Constants_DI.DesignerFront:	return Constants_DI.DI_V;
				case Constants_DI.DesignerUnrotated:break;
			}
			return Constants_DI.DI_W;
		}

		/// <summary>
		/// Any unrecognised string falls back to the Row type. stringForRepeaterType is the
		/// inverse, and returns EmptyString for an unknown code.
		/// </summary>
		public virtual char repeaterTypeForString(NSString string_){
			if(string_.isEqualToString(NSObject.ns("Column"))) return Constants_DI.DesignerColumnRepeater;
			else if(string_.isEqualToString(NSObject.ns("Stairs"))) return Constants_DI.DesignerStairsRepeater;
			else if(string_.isEqualToString(NSObject.ns("Tiles"))) return Constants_DI.DesignerTilesRepeater;
			else return Constants_DI.DesignerRowRepeater;
		}

		public virtual NSString stringForRepeaterType(char repeaterType){
			switch(repeaterType){
				case Constants_DI.DesignerStairsRepeater:	return NSObject.ns("Stairs");
				case Constants_DI.DesignerTilesRepeater:	return NSObject.ns("Tiles");
				case Constants_DI.DesignerColumnRepeater:	return NSObject.ns("Column");
				case Constants_DI.DesignerRowRepeater:		return NSObject.ns("Row");
			}
			return Constants_DI.EmptyString;
		}

		/// <summary>
		/// Besides the type, resets dependent state. Stairs get 'r' spacing and exactlyFits. Tiles
		/// turn on both hasPartials and isTiling. Every other type gets 'n' spacing and clears
		/// those three flags.
		/// </summary>
		public virtual void setRepeaterType(char repeaterType){
			_repeaterType=repeaterType;
			_spacingType=repeaterType==Constants_DI.DesignerStairsRepeater?'r':'n';
			_rptFlags.exactlyFits=(repeaterType==Constants_DI.DesignerStairsRepeater);
			_rptFlags.hasPartials=_rptFlags.isTiling=(repeaterType==Constants_DI.DesignerTilesRepeater);
		}

		/// <summary>
		/// Tiles and stairs set both axes, a column repeater only the column axis and a row
		/// repeater only the row axis. An axis that is not set keeps its previous value. Example in
		/// an unrotated view: a Row repeater gets rowAxis U and, with column at -1, repeaterAxis V.
		/// A Tiles repeater gets U, V and repeaterAxis W.
		/// </summary>
		public virtual void setupFlagsForRepeaterType(char repeaterType,char orientation){
			setRepeaterType(repeaterType);
			switch(repeaterType) {
				case Constants_DI.DesignerTilesRepeater:
				case Constants_DI.DesignerStairsRepeater:	
					_rptFlags.rowAxis=orthogonalAxisForOrientation(orientation,false);
					_rptFlags.columnAxis=orthogonalAxisForOrientation(orientation,true);
					break;
				case Constants_DI.DesignerColumnRepeater:	
					_rptFlags.columnAxis=orthogonalAxisForOrientation(orientation,true);
					break;
				case Constants_DI.DesignerRowRepeater:		
					_rptFlags.rowAxis=orthogonalAxisForOrientation(orientation,false);
					break;
			}
			_rptFlags.repeaterAxis=remainingAxis();
		}

		/// <summary>
		/// Installs the template. In one-BOM mode the template's follower is removed. Count is
		/// authored only if not already present, and a group template disables partials. Spacing is
		/// computed against the new template, then copied into minimum and maximum, so any saved
		/// range has to be reapplied afterwards. firstRepeat must not be null.
		/// </summary>
		public virtual void setFirstRepeat(DesignerGraphic firstRepeat){
			if(showAsOneObjectInBOM() )
				firstRepeat.removeFollowerWithinDocument(document(),true);
			if(!containsAuthoredAttributeNamed(Constants_DI.DesignerCountKey))
				addAuthoredAttribute(_count);
			if(firstRepeat.isGroup())
				_rptFlags.hasPartials=false;
			firstRepeat.setupIndices();
			_firstRepeat=firstRepeat;
			computeDefaultSpacings();
			_minimumSpacing.setValuesFrom(_inUseSpacing);
			_maximumSpacing.setValuesFrom(_inUseSpacing);
			firstRepeat.setContainsSmartAttributes(true);
			firstRepeat.prepareToParse(70);
		}

		/// <summary>
		/// Does nothing for axis -1. On the given axis it rewrites the template so each copy sits
		/// at its own origin plus Index times Spacing, with its size bound to the axis constant and
		/// its extent frozen from the current value. Constant, in-use, minimum and maximum spacing
		/// all take the template's current size. Example: a template 600 long on U gives spacing
		/// 600, so the copy with Index 2 starts 1200 past the template origin.
		/// </summary>
		public virtual void morphFirstRepeat(DesignerGraphic firstRepeat,int axis){
			if(axis!=-1) {
				DesignerAttribute inUseSpacing,minSpacing,maxSpacing;
				ThreeDBlock bounds=firstRepeat.bounds3D();
				DesignerAttribute constant=(DesignerAttribute)_constants.objectAtIndex(axis);
				inUseSpacing=(DesignerAttribute)_inUseSpacing.objectAtIndex(axis);
				minSpacing=(DesignerAttribute)_minimumSpacing.objectAtIndex(axis);
				maxSpacing=(DesignerAttribute)_maximumSpacing.objectAtIndex(axis);
				DesignerAttribute origin=(DesignerAttribute)bounds.origin().objectAtIndex(axis);
				DesignerAttribute size=(DesignerAttribute)bounds.size().objectAtIndex(axis);
				DesignerAttribute extent=(DesignerAttribute)bounds.extent().objectAtIndex(axis);
				double firstRepeatSize=size.doubleValue();
				origin.setExpression(NSString.stringWithFormat("{0} + Index * Spacing",origin.key()));
				origin.setExpressionForm('c');
				size.setExpression(constant.key());
				size.setExpressionForm('c');
				extent.setAttributeSearchesObjectFirst(true);
				extent.setExpressionFromCurrentValue();
				extent.setExpressionForm('d');
				constant.setDoubleValue(firstRepeatSize);
				constant.setExpressionFromCurrentValue();
				constant.setExpressionForm('v');
				addAuthoredAttribute(constant);
				inUseSpacing.setDoubleValue(firstRepeatSize);
				inUseSpacing.setExpressionFromCurrentValue();
				inUseSpacing.setExpressionForm('v');
				minSpacing.setDoubleValue(firstRepeatSize);
				minSpacing.setExpressionFromCurrentValue();
				minSpacing.setExpressionForm('v');
				maxSpacing.setDoubleValue(firstRepeatSize);
				maxSpacing.setExpressionFromCurrentValue();
				maxSpacing.setExpressionForm('v');
				parse();
			}
		}

		/// <summary>
		/// Each bound attribute loses its parse tree, and its expression is set to its own key with
		/// form 'n'. The debug flag is raised only around the setParseTree(null) call.
		/// </summary>
		public virtual void prepareFirstRepeat(DesignerGraphic firstRepeat,IDesignerRenderingProtocol view){
			ThreeDBlock bounds=firstRepeat.bounds3D();
			int i=Constants_DI.DEFAULT_NUMBER_OF_ATTRIBUTES_FOR_3D_GRAPHIC;
			DesignerAttribute a=null;
			while((i--)>0) {
				a=(DesignerAttribute)bounds.childAtIndex(i,view);
				a._debugSettingParseTreeToNull=true;
				a.setParseTree(null);
				a._debugSettingParseTreeToNull=false;
				a.setExpressionOnlyWithForce((NSString)a.key().copy());
				a.setExpressionForm('n');
			}
			firstRepeat.setContainsSmartAttributes(true);
			firstRepeat.setupIndices();
			firstRepeat.setParent(this,false);
		}

		/// <summary>
		/// The dictionary is stored as given. clearRepeater releases whatever is held here.
		/// </summary>
		public virtual void setFlattenedOriginalGraphic(NSMutableDictionary flattenedGraphic){
			_flattenedOriginalGraphic=flattenedGraphic;
		}

		/// <summary>
		/// Creation path, in this order: flags from type and view orientation; a snapshot of the
		/// template before anything rewrites it; repeater bounds copied from the template; template
		/// expressions reset and the template installed; row, then column, axis morphed (an
		/// unassigned -1 axis is skipped). The count is then set to 1 and the follower created.
		/// </summary>
		public virtual void setFirstRepeat(DesignerGraphic firstRepeat,int repeaterType,IDesignerRenderingProtocol view){
			DesignerDocumentData data=documentData();
			setupFlagsForRepeaterType((char)repeaterType,view.orientation());
			// Must run before prepareFirstRepeat and morphFirstRepeat, which overwrite the
			// template's expressions.
			setFlattenedOriginalGraphic(firstRepeat.propertyListRepresentation());
			_bounds3D.setExpressionsAndValuesFrom(firstRepeat.bounds3D());
			prepareFirstRepeat(firstRepeat,view);
			setFirstRepeat(firstRepeat);
			morphFirstRepeat(firstRepeat,_rptFlags.rowAxis);
			morphFirstRepeat(firstRepeat,_rptFlags.columnAxis);
			_count.setParent(this,false);
			// Along with a count of 1, sets each axis's max count to 1 plus the skipped slots.
			setAllCounts(1);
			createFollowerWithinDocument(view.document(),false);
		}

		/// <summary>
		/// In one-BOM mode with a follower present, the follower's qualifier stands for the
		/// repeater. Otherwise the repeater's own is used.
		/// </summary>
		public override DesignerBOMQualifier qualifier(){
			return showAsOneObjectInBOM() && _follower!=null?_follower.qualifier():_qualifier;
		}

		/// <summary>
		/// In one-BOM mode this delegates without checking, so _follower must already exist.
		/// </summary>
		public override DesignerBOMQualifier updateQualifier(){
			return showAsOneObjectInBOM()?_follower.updateQualifier():base.updateQualifier();
		}

		/// <summary>
		/// After base creation, in one-BOM mode, the follower is marked as qualifying itself.
		/// </summary>
		public override void createFollowerWithinDocument(DesignerDocument document,bool recursively){
			base.createFollowerWithinDocument(document,recursively);
			if((bool)follower() && showAsOneObjectInBOM())
				((DesignerFollower)follower()).setIsSelfQualified(true);
		}

		/* Returns the expression forms for scale factor axes only.  This might be redundant.*/
		public override NSString expressionFromExpression(NSString expression,int index){
			int operatorPosition;
			NSRange trimTrailingRange;
			// On the repeater axis, " * Count" is appended, with parentheses when the expression
			// holds " + " or " - ". For example, "W" becomes "W * Count" and "A + 5" becomes "(A +
			// 5) * Count". On other axes a trailing " * Count" is stripped: "(A + 5) * Count"
			// gives "A + 5" by taking operatorPosition-1 characters from index 1, and "W * Count"
			// gives "W". A location of Int32.MaxValue means not found.
			if(index==_rptFlags.repeaterAxis) {
				if(expression.rangeOfString(" + ").location==Int32.MaxValue && expression.rangeOfString(" - ").location==Int32.MaxValue)
					expression=NSString.stringWithFormat("{0} * {1}",expression,Constants_DI.DesignerCountKey);
				else expression=NSString.stringWithFormat("({0}) * {1}",expression,Constants_DI.DesignerCountKey);
			} else if((operatorPosition=expression.rangeOfString(" * Count").location)!=Int32.MaxValue) {
				if(expression.hasPrefix("(") && expression.hasSuffix(")")) {
					trimTrailingRange=new NSRange(1,operatorPosition-1);
					expression=expression.substringWithRange(trimTrailingRange);
				} else expression=expression.substringToIndex(operatorPosition);
			}
			return expression;
		}

		/// <summary>
		/// Leading skipped slots, capped at the last slot index. With maxCounts 5 and one skip this
		/// gives 1; with maxCounts 1 it gives 0.
		/// </summary>
		public virtual int offsetForAxis(int axis){
			return Math.Min(_maxCounts[axis]-1,_rptFlags.skipsFirstFew);
		}
		
		/// <summary>
		/// Without tiling, one index shifted by skipsFirstFew is written to all three axes, so with
		/// one skip slot 0 is numbered 1. With tiling, the linear index is split with axis 0
		/// fastest, then axis 1, then axis 2, and each is offset per axis. Example: counts [3,2,1]
		/// and index 4 give offset 4, j=1, i=1 and k=0, before offsets are added.
		/// </summary>
		public virtual void setOrderForRepeat(DesignerGraphic repeat,int index){
			if (!_rptFlags.isTiling) {
				int order=index+_rptFlags.skipsFirstFew;
				repeat.setIndexForXAxis(order,order,order);
			} else {
				int repsInRow=_counts[0],repsInLayer=repsInRow*_counts[1];
				int offset=index%repsInLayer,j=offset%repsInRow+offsetForAxis(0);
				int i=offset/repsInRow+offsetForAxis(1),k=index/repsInLayer+offsetForAxis(2);
				repeat.setIndexForXAxis(j,i,k);
			}
		}	

		/// <summary>
		/// Acts only when a reorder is pending, and clears the flag first. Slots from count-1 down
		/// to 0 are renumbered, so the graphics list must already hold at least count entries, as
		/// allocateRepeats ensures.
		/// </summary>
		public virtual void updateRepeatOrder(){
			if(_repeaterNeeds.reordering) {
				int i=(int)_count.doubleValue();
				DesignerGraphic graphic;
				_repeaterNeeds.reordering=false;
				while((i--)>0){
					graphic=(DesignerGraphic)_graphics.objectAtIndex(i);
					setOrderForRepeat(graphic,i);
				}
				this.evaluate();
			}
		}

		/* A repeat is added which is a copy of the first repeat.*/	

		public virtual DesignerGraphic addRepeatAtIndex(int index){
			// Index 0 inserts the template itself. Any other index builds a new instance of the
			// template's class through initWithRepeater. A group template that is not a repeater
			// also gets its contained graphics copied and reparsed, and loses its follower in
			// one-BOM mode. After such a copy the repeater reverse-parses.
			DesignerGraphic firstRepeat=_firstRepeat;
			DesignerGraphic repeat=firstRepeat;
			bool firstGraphic=(index==0),onlyCopyFirstRepeat=(!firstGraphic && repeat.isGroup());
			if(!firstGraphic) {
				repeat=(DesignerGraphic)Activator.CreateInstance(repeat.class_);
				repeat.initWithRepeater(this,firstRepeat);
				if(onlyCopyFirstRepeat && !firstRepeat.isRepeater()) {
					DesignerDocument document=this.document();
					((DesignerGroup)repeat).copyGraphics(((DesignerGroup)repeat).graphics(),document);
					repeat.reparse();
					if(showAsOneObjectInBOM()) repeat.removeFollowerWithinDocument(document,true);
				}
			}
			insertGraphic(repeat,index);
			repeat.reparse();
			if(onlyCopyFirstRepeat) this.reverseParse();
			return repeat;
		}

		/* This adds or removes repeats in agreement with the count.The first repeat is just added at
		the end.Repeats are removed also from the end and evaluated to cleanly propagate the parsing
		needed to clean up the attributeInterest for any referenced attributes.*/

		public virtual void allocateRepeats(){
			// The count is floored, so 3.9 gives 3. Repeats are appended one at a time at the end
			// until the list length matches, which makes slot 0 the template when growing from
			// empty. Surplus repeats are removed from the end, each cutting its interest in
			// referenced attributes, before renumbering.
			int count=(int)Math.Floor(_count.doubleValue()),limit=0;
			while((limit=_graphics.count())<count) {
				addRepeatAtIndex(limit);
				_repeaterNeeds.reordering=true;
			}
			while((limit=_graphics.count())>count) {
				DesignerGraphic graphic=removeGraphicAtIndex(limit-1);
				if(graphic!=null)
					graphic.severInterestFromReferencedAttributes();
				_repeaterNeeds.reordering=true;
			}
			updateRepeatOrder();
		}

		/// <summary>
		/// Only the row and column axes count, never the repeater axis. An unassigned -1 matches no
		/// index from 0 to 2.
		/// </summary>
		public virtual bool isImportantAxis(int axis){
			return axis==_rptFlags.rowAxis || axis==_rptFlags.columnAxis;
		}

		/// <summary>
		/// Needs a positive divisor, so a single repeat with no skips leaves spacing alone. On each
		/// important axis, spacing is the space left after one template, split over count-1 plus
		/// skipped gaps. Example: 2400 available, a 600 template, count 4: 1800/3 = 600. Stair
		/// spacing with an unlocked count is clamped to [minimum, maximum]. Negative results become
		/// 0, and the stored value changes only when it differs by more than 0.1%.
		/// </summary>
		public virtual void computeDefaultSpacings(){
			double nSkipped=_rptFlags.skipsFirstFew+_rptFlags.skipsLastFew;
			double divisor=_count.doubleValue()-1+nSkipped;
			if(divisor>0) {
				double avail,size,spacing,current,minimum,maximum;
				ThreeDSize bounds=_bounds3D.size(),repeatBounds=_firstRepeat.bounds3D().size();
				int i=3;
				while((i--)>0) {
					if(isImportantAxis(i)) {
						avail=bounds.valueAtIndex(i);
						size=repeatBounds.valueAtIndex(i);
						spacing=(avail-size)/divisor;
						minimum=_minimumSpacing.valueAtIndex(i);
						maximum=_maximumSpacing.valueAtIndex(i);
						if(_spacingType==Constants_DI.DesignerStairSpacing && !_rptFlags.countIsLocked) {
							if(spacing<minimum)spacing=minimum;
							if(spacing>maximum)spacing=maximum;
						}
						if(spacing < 0)spacing=0;
						current=_inUseSpacing.valueAtIndex(i);
						if((Math.Abs(spacing-current)/spacing)>0.001)
							_inUseSpacing.setValue(spacing,i);
					}
				}
			}
		}

		/// <summary>
		/// Only records the mode and reports whether it changed. No attributes are touched.
		/// </summary>
		public virtual bool setSpacingType(char spacingType){
			bool changed=(_spacingType!=spacingType);
			_spacingType=spacingType;
			return changed;
		}

		/// <summary>
		/// Center and stair modes are center-to-center. Work is done only when that flag flips, so
		/// going from center to stair changes just the code. Switching to center-to-center drops
		/// Gap and freezes each important axis's spacing at its current value. Switching away
		/// authors Gap once, removing it first to avoid a duplicate, and makes spacing constant
		/// plus Gap. For example, a constant of 600 and a gap of 50 give 650.
		/// </summary>
		public virtual bool setAndUpdateForSpacingType(char spacingType){
			bool changed=setSpacingType(spacingType);
			if(changed){
				bool centerSpacing=(spacingType==Constants_DI.DesignerCenterSpacing
					|| spacingType==Constants_DI.DesignerStairSpacing);
				bool wasCenterSpacing=_rptFlags.spacingIsCenterToCenter;
				_rptFlags.spacingIsCenterToCenter=centerSpacing;
				if(wasCenterSpacing!=centerSpacing) {
					int i=3;
					DesignerAttribute spacing;
					if(centerSpacing)
						removeAuthoredAttribute(_gap);
					else {
						removeAuthoredAttribute(_gap);
						addAuthoredAttribute(_gap);
						_gap.setParent(this,false);
					}
					while((i--)>0) {
						if(isImportantAxis(i)) {
							spacing=(DesignerAttribute)_inUseSpacing.objectAtIndex(i);
							if(centerSpacing) {
								spacing.setExpressionFromCurrentValue();
								spacing.setExpressionForm('v');
							} else {
								DesignerAttribute constant; 
								constant=(DesignerAttribute)_constants.objectAtIndex(i);
								spacing.setExpression(NSString.stringWithFormat("{0} + {1}",constant.key(),Constants_DI.DesignerGapKey));
								spacing.setExpressionForm('c');
							}
						}
					}
				}
			}
			return changed;
		}

		/// <summary>
		/// Unrecognised text falls back to NoSpacing. stringForSpacingType is the inverse, and
		/// returns EmptyString for an unknown code.
		/// </summary>
		public virtual char spacingTypeForString(NSString string_){
			if(string_.isEqualToString(NSObject.ns("HasRange"))) return Constants_DI.DesignerStairSpacing;
			else if(string_.isEqualToString(NSObject.ns("CenterToCenter"))) return Constants_DI.DesignerCenterSpacing;
			else if(string_.isEqualToString(NSObject.ns("FixedGap"))) return Constants_DI.DesignerGapSpacing;
			else return Constants_DI.DesignerNoSpacing;
		}

		public virtual NSString stringForSpacingType(char spacingType){
			switch(spacingType){	
				case Constants_DI.DesignerNoSpacing:	return NSObject.ns("NoGap");
				case Constants_DI.DesignerGapSpacing:	return NSObject.ns("FixedGap");
				case Constants_DI.DesignerCenterSpacing:return NSObject.ns("CenterToCenter");
				case Constants_DI.DesignerStairSpacing:	return NSObject.ns("HasRange");
			}
			return Constants_DI.EmptyString;
		}

		/// <summary>
		/// The two methods are an inverse pair between spacing codes and rows 0 to 3. Unknown input
		/// falls back to row 0 or NoSpacing.
		/// </summary>
		public virtual int rowForSpacingType(char spacingType){
			switch(spacingType){
				case Constants_DI.DesignerNoSpacing:	return 0;
				case Constants_DI.DesignerGapSpacing:	return 1;
				case Constants_DI.DesignerCenterSpacing:return 2;
				case Constants_DI.DesignerStairSpacing:	return 3;
			}
			return 0;
		}

		public virtual char spacingTypeForRow(int row){
			switch(row){
				case 0:	return Constants_DI.DesignerNoSpacing;
				case 1:	return Constants_DI.DesignerGapSpacing;
				case 2:	return Constants_DI.DesignerCenterSpacing;
				case 3:	return Constants_DI.DesignerStairSpacing;
			}
			return Constants_DI.DesignerNoSpacing;
		}

		public virtual void setMaxCounts(int max) {
			_maxCounts[Constants_DI.DI_U]=max;
			_maxCounts[Constants_DI.DI_V]=max;
			_maxCounts[Constants_DI.DI_W]=max;
		}

		/// <summary>
		/// Compares exactly against the stored double. Only a real change raises the reorder flag.
		/// </summary>
		public virtual bool setCount(int count){
			bool changed=(_count.doubleValue()!=count);
			if(changed) {
				_count.setDoubleValue(count);
				_repeaterNeeds.reordering=true;
			}
			return changed;
		}

		/// <summary>
		/// Sets the total count and every per-axis count to the same value, and the same max on
		/// each axis.
		/// </summary>
		public virtual bool setAllCounts(int count,int max) {
			bool changed=setCount(count);
			setMaxCounts(max);
			_counts[Constants_DI.DI_U]=count;
			_counts[Constants_DI.DI_V]=count;
			_counts[Constants_DI.DI_W]=count;
			return changed;
		}

		/// <summary>
		/// Counts below 1 become 1, and each axis's max adds the skipped slots. Example: count 0
		/// with one leading and one trailing skip gives count 1 and max 3.
		/// </summary>
		public virtual bool setAllCounts(int count) {
			int nSkipped=_rptFlags.skipsFirstFew+_rptFlags.skipsLastFew;
			count=(count>0?count:1);
			return setAllCounts(count,count+nSkipped);
		}

		/// <summary>
		/// On each important axis, the slot total is floor(available / spacing). One more slot is
		/// added when partials are on or the leftover exceeds a template plus any fixed gap. Count
		/// is that total minus skips, clamped to [1, maximumRepetitions]. Other axes stay at 1.
		/// Example: 2500 available, spacing and template 600: a total of 4 and leftover 100, which
		/// gives 5 slots with partials and 4 without. The total count is the product over the three
		/// axes.
		/// </summary>
		public virtual void computeTilingCounts(){
			ThreeDSize firstRptSize=_firstRepeat.bounds3D().size();
			ThreeDSize size=_bounds3D.size();
			int i=3,nSkipped=_rptFlags.skipsFirstFew+_rptFlags.skipsLastFew;
			double avail,inc,spacing,partial,count,max;
			while((i--)>0) {
				count=max=1;
				if(isImportantAxis(i)) {
					inc=firstRptSize.valueAtIndex(i)+(_spacingType==Constants_DI.DesignerGapSpacing?_gap.doubleValue():0);
					avail=size.valueAtIndex(i);
					spacing=_inUseSpacing.valueAtIndex(i);
					max=Math.Floor(avail/spacing);
					partial=avail-(max*spacing);
					if(_rptFlags.hasPartials || partial>inc) max++;
					count=max-nSkipped;
					if(count<1)count=1;
					else if(count>_rptFlags.maximumRepetitions)
						count=_rptFlags.maximumRepetitions;
				}
				if(_counts[i]!=count || _maxCounts[i]!=max) {
					_counts[i]=(int)count;
					_maxCounts[i]=(int)max;
					_repeaterNeeds.reordering=true;
				}
			}
			setCount(_counts[0]*_counts[1]*_counts[2]);
		}

		/// <summary>
		/// On each important axis, count = (available - template)/spacing + 1, or + 1.5 for stair
		/// spacing. A partial slot adds one, and skips are subtracted. The largest positive result
		/// across axes is kept when finding the maximum, otherwise the smallest; it is floored and
		/// capped at maximumRepetitions. Example: 2400 available, 600 template, 600 spacing:
		/// 1800/600+1 = 4. With no positive result the answer is 0.
		/// </summary>
		public virtual int computeCountFrom(ThreeDSize spacing,bool findingMaximum){
			ThreeDSize bounds=_bounds3D.size(),repeatBounds=_firstRepeat.bounds3D().size();
			double nSkipped=_rptFlags.skipsFirstFew+_rptFlags.skipsLastFew;
			double countAdjust=(_spacingType==Constants_DI.DesignerStairSpacing?1.5:1.0);
			double target=findingMaximum?0:1e18;
			int i=3;
			spacing.evaluate();
			while((i--)>0) {
				if(!isImportantAxis(i)) continue;
				double spacingValue=spacing.valueAtIndex(i),size=repeatBounds.valueAtIndex(i);
				double avail=bounds.valueAtIndex(i)-size;
				double count=avail/spacingValue+countAdjust;
				double partial=avail-(Math.Floor(count)*spacingValue);
				if(_rptFlags.hasPartials && ((partial+size)>0)) count+=1;
				count-=nSkipped;
				if(count>0 && ((findingMaximum && target<count) || (!findingMaximum && target>count))){
					if(count<=_rptFlags.maximumRepetitions) target=Math.Floor(count);
					else target=_rptFlags.maximumRepetitions;
				}
			}
			if(!findingMaximum && target==1e18) target=0;
			return (int)target;
		}

		/// <summary>
		/// Stores where the current count lies between low and high. Example: low 4, high 8, count
		/// 6 gives 0.5. It is left unchanged when the range or the count is 0, and falls outside 0
		/// to 1 when the count is outside the range.
		/// </summary>
		public virtual void updateRangePreference(){
			double range=_rptFlags.highRepetitions-_rptFlags.lowRepetitions;
			double current=_count.doubleValue();
			if(range!=0 && current!=0){
				double fromLow=current-_rptFlags.lowRepetitions;
				_rangePreference=fromLow/range;
			}
		}

		/// <summary>
		/// Without stair spacing, the count is the most that fit at the in-use spacing. With
		/// stairs, and only while recomputing is allowed, high comes from minimum spacing and low
		/// from maximum spacing. The count is then low plus preference times range, truncated; for
		/// example 4 + 0.5*4 = 6. Spacing is then recomputed to fit that count.
		/// </summary>
		public virtual void computeNormalCount(){
			if(_spacingType!=Constants_DI.DesignerStairSpacing)
				setAllCounts(computeCountFrom(_inUseSpacing,true));
			else if(_rptFlags.okayToRecomputeStairCount ) {
				_rptFlags.highRepetitions=computeCountFrom(_minimumSpacing,false);
				_rptFlags.lowRepetitions=computeCountFrom(_maximumSpacing,true);
				int range=_rptFlags.highRepetitions-_rptFlags.lowRepetitions;
				int count=(int)(_rptFlags.lowRepetitions+_rangePreference*range);
				setAllCounts(count);
				computeDefaultSpacings();
			}
		}

		public override void setOkayToRecomputeStairCount(){
			_rptFlags.okayToRecomputeStairCount=true;
		}

		/// <summary>
		/// Tiling takes precedence over a locked count. A locked count keeps the count and
		/// stretches spacing instead. The count is derived from size otherwise. Repeats are then
		/// added or removed to match.
		/// </summary>
		public virtual void reallocateRepeatsAccordingToCurrentSize(){
			if(_rptFlags.isTiling)
				computeTilingCounts();
			else if(_rptFlags.countIsLocked)
				computeDefaultSpacings();
			else computeNormalCount();
			allocateRepeats();
		}

		/// <summary>
		/// The preference is recomputed after the new count is stored, so it reflects that count
		/// when the full update runs.
		/// </summary>
		public virtual void setAndUpdateForCount(int count){
			setCount(count);
			updateRangePreference();
			updateForChanges();
		}

		/// <summary>
		/// Recounts and evaluates first, so the document data syncs against this repeater's updated
		/// state and the document's root group.
		/// </summary>
		public override void updateForChanges(){
			DesignerDocumentData data=documentData();
			DesignerGroup group=data.documentObject();
			reallocateRepeatsAccordingToCurrentSize();
			evaluate();
			data.synchronizeAllWith(this,group,false);
			base.updateForChanges();
		}

		/// <summary>
		/// Does nothing for axis -1. Otherwise the in-use spacing value is compared with the
		/// template's current size on that axis, and when they differ it takes that size and is
		/// reverse-parsed. Returns whether it changed.
		/// </summary>
		public virtual bool updateSpacingsForAxis(int axis){
			bool changed=false;
			if(axis!=-1) {
				DesignerAttribute spacing=(DesignerAttribute)_inUseSpacing.objectAtIndex(axis);
				DesignerAttribute size=(DesignerAttribute)_firstRepeat.bounds3D().size().objectAtIndex(axis);
				double sizev=spacing.doubleValue(),current=size.doubleValue();
				changed=(sizev!=current); 
				if(changed) {
					spacing.setDoubleValue(current);
					spacing.reverseParse();
				}
			} 
			return changed;
		}

		/// <summary>
		/// Only no-gap and fixed-gap modes track the template size here. When either axis's spacing
		/// changed, each repeat from the last down to slot 1 takes the template's size. A template
		/// that is itself a repeater also copies its settings to each repeat.
		/// </summary>
		public virtual void updateSpacingsAndRepeatSizes(){
			bool changed=false;
			switch(_spacingType) {
				case Constants_DI.DesignerGapSpacing:
				case Constants_DI.DesignerNoSpacing: 
					changed=updateSpacingsForAxis(_rptFlags.rowAxis);
					changed|=updateSpacingsForAxis(_rptFlags.columnAxis);
					if(changed) {
						DesignerGraphic firstRepeat=_firstRepeat;
						ThreeDSize size=firstRepeat.bounds3D().size();
						bool isRepeater=firstRepeat.isRepeater();
						int i=_graphics.count();
						DesignerGraphic repeat;
						ThreeDSize repeatSize;
						while((i--)>1) {
							repeat=(DesignerGraphic)_graphics.objectAtIndex(i);
							repeatSize=repeat.bounds3D().size();
							repeatSize.setValuesFrom(size);
							if(isRepeater)
								((DesignerRepeater)firstRepeat).copySomeCommonBitsTo(repeat);
						}
					}
					break;
			}
		}

		/// <summary>
		/// Pushes constant changes out before marking 2D bounds. Downward recursion is forced on
		/// whatever the caller passes.
		/// </summary>
		public override bool set2DBoundsNeedUpdating(bool bounds2DNeedUpdating,bool recursivelyDown,bool recursivelyUp){
			if(_constants!=null)
				_constants.propagate();
			return base.set2DBoundsNeedUpdating(bounds2DNeedUpdating,true,recursivelyUp);
		}

		/// <summary>
		/// Spacing is synced before counts, because counts depend on it. The base evaluator is
		/// called directly, since this class's own evaluateContainedGraphics would call back into
		/// updateRepeater. The block after the DEBUG marker prints slot 0's x origin when it is a
		/// DesignerBlock, and tags that attribute and its parse tree with debug ids.
		/// </summary>
		public override void updateRepeater(){
			updateSpacingsAndRepeatSizes();
			reallocateRepeatsAccordingToCurrentSize();
			base.evaluateContainedGraphics();
			set2DBoundsNeedUpdating(true,true,false);

            // DEBUG
            if (this.graphics().count() > 0 && this.graphics().objectAtIndex(0) is DesignerBlock)
            {
                DesignerBlock b = (DesignerBlock)this.graphics().objectAtIndex(0);
                System.Console.WriteLine("2nd block left is (1): " + b.bounds3D().origin().x().ToString());
                DesignerAttribute testAttr = (DesignerAttribute)b.bounds3D().origin().objectAtIndex(0);
                testAttr.debug_id = "1stObjectX";
                testAttr.parseTree().debug_id = "1stObjectXParseTree";
            }
		}

		/// <summary>
		/// Any evaluation of the contents goes through the full repeater update.
		/// </summary>
		public override void evaluateContainedGraphics(){
			updateRepeater();
		}

		/// <summary>
		/// Runs the selector on each repeat in list order and enforces a unique name after each.
		/// okayToPropagateChange is held false during the loop and restored to its earlier value.
		/// The local named changed holds that saved value, and the method always returns true.
		/// </summary>
		public virtual bool applySelectorToRepeats(SEL sel,NSObject obj){
			bool changed = _rptFlags.okayToPropagateChange;
			int i;
			int count=_graphics.count();
			_rptFlags.okayToPropagateChange = false;
			for (i=0;i<count;i++) {
				DesignerGraphic graphic=(DesignerGraphic)_graphics.objectAtIndex(i);
				graphic.performSelector(sel,obj);
				enforceUniqueNameFor(graphic);
			}
			_rptFlags.okayToPropagateChange=changed;
			return true;
		}

		/// <summary>
		/// True only when the graphic's index is 0 on all three axes. In non-tiling mode with one
		/// leading skip, slot 0 is numbered 1, so it does not qualify.
		/// </summary>
		public virtual bool isFirstRepeat(DesignerGraphic graphic){
			/*This is too simple because repeation indices are discarded in flattening...
			but beware! This is called sometimes during unflattening...generating, etc.*/
			int i=3;
			bool firstRepeat=true;
			while((i--)>0) firstRepeat&=(graphic.indexForAxis(i)==0);
			return firstRepeat;
		}

		/// <summary>
		/// Acts only in fixed-gap mode, and only for the repeat numbered first whose size vector
		/// differs from the in-use spacing vector. In that case it runs the full repeater update,
		/// then the base resize.
		/// </summary>
		public virtual void resizeRepeatsToMatchFirstRepeat(DesignerGraphic graphic){
			/*This is used in complicated scenarios, for example, while resizing a repeater
			from a contained repeater.*/

			if(_spacingType==Constants_DI.DesignerGapSpacing) {
				ThreeDSize bounds=graphic.bounds3D().size();
				if(isFirstRepeat(graphic) && !bounds.isEqualTo(_inUseSpacing)) {
					updateRepeater();
					base.resizeRepeatsToMatchFirstRepeat();
				}
			}
		}

		/// <summary>
		/// Shifts the template's 2D rect so its given knob lands on the same knob of the repeater.
		/// Example: template knob at (10,10) and repeater knob at (50,20) shift it by (40,10).
		/// </summary>
		public virtual DPRect relocated2DBoundsOfFirstRepeatInView(IDesignerRenderingProtocol view,int knob){
			DPRect dpRect=_firstRepeat.bounds2DInView(view),result=dpRect;
			DPPoint firstPoint=DesignerGraphic.locationOfKnob(knob,dpRect),point=DesignerGraphic.locationOfKnob(knob,bounds2DInView(view));
			result=Methods_di.DPOffsetRect(dpRect,(point.x-firstPoint.x),(point.y-firstPoint.y));
			return result;
		}

		/// <summary>
		/// Places one template at the knob opposite the dragged one. If the dragged rect is
		/// narrower or shorter than that template on a direction that maps to an important axis,
		/// the point's coordinate there snaps to the template's edge, so the repeater cannot shrink
		/// below one copy. Returns true when either coordinate snapped.
		/// </summary>
		public virtual bool restrictPoint(DPPoint point,DPRect bounds2D,IDesignerRenderingProtocol view){
			DPRect relocatedBounds2D=relocated2DBoundsOfFirstRepeatInView(view,DesignerGraphic.opposingKnob(_graphicFlags.knob));
			DPPoint constrainedPoint=DesignerGraphic.locationOfKnob(_graphicFlags.knob,relocatedBounds2D);
			int orientation=view.orientation();
			bool changed=false;
			if(Methods_di.DPWidth(bounds2D) < Methods_di.DPWidth(relocatedBounds2D) && 
				isImportantAxis(orthogonalAxisForOrientation((char)orientation,false))) {
				point.x=constrainedPoint.x;
				changed=true;
			}
			if(Methods_di.DPHeight(bounds2D) < Methods_di.DPHeight(relocatedBounds2D) && 
				isImportantAxis(orthogonalAxisForOrientation((char)orientation,true))) {
				point.y=constrainedPoint.y;
				changed=true;
			}
			return changed;
		}

		/// <summary>
		/// rangedPoint reads the result as whether the knob moves the origin side on this axis.
		/// Knob 7 does on every axis, 8 and 9 only on a vertical axis, 1 and 4 only on a horizontal
		/// one, and any other knob never does.
		/// </summary>
		public virtual bool knobBeingMoved(int knob,int axis,char orientation){
			bool vertical=isVerticalAxis(axis,orientation);
			switch(knob) {
				case 7:			
					return true;
				case 8:
				case 9:			
					return vertical;
				case 1:
				case 4:		
					return !vertical;
			}
			return false;
		}		

		/// <summary>
		/// On each important axis, the length is spacing times (max slots - 1) plus one template,
		/// divided by zoom. Example: spacing 600, 4 slots and a 600 template give 2400, which is
		/// 1200 at zoom 2. An origin-moving knob shifts the origin so the far edge stays put;
		/// otherwise only the size changes. Returns the knob's location on the adjusted rect.
		/// </summary>
		public virtual DPPoint rangedPoint(DPPoint point,DPRect bounds2D,int knob,IDesignerRenderingProtocol view){
			DesignerGeometry geometry=view.geometry();
			double zoom=geometry.zoomFactor();
			int orientation=view.orientation();
			int i=3;
			while((i--)>0) {
				if(isImportantAxis(i)) {
					int maxRepeats=(_maxCounts[i]-1);
					double firstSize=_firstRepeat.bounds3D().size().valueAtIndex(i);
					double availableSpace=_inUseSpacing.valueAtIndex(i)*maxRepeats + firstSize;
					double scaledAvailableSpace=availableSpace/zoom;
					bool isVariableOrigin=knobBeingMoved(knob,i,(char)orientation);	
					if(isVerticalAxis(i,(char)orientation)) {
						if(isVariableOrigin) bounds2D.origin.y=Methods_di.DPMaxY(bounds2D)-scaledAvailableSpace;
						else bounds2D.size.height=scaledAvailableSpace;
					} else if(isHorizontalAxis(i,(char)orientation)) {
						if(isVariableOrigin) bounds2D.origin.x=Methods_di.DPMaxX(bounds2D)-scaledAvailableSpace;
						else bounds2D.size.width=scaledAvailableSpace;
					}
				}
			}
			return DesignerGraphic.locationOfKnob(knob,bounds2D);
		}

		/// <summary>
		/// Tries the dragged 2D rect against 3D bounds saved in the scratchpad, then restores them.
		/// Counts, spacing and the count attribute keep the results, but the bounds do not. Stair
		/// recounting is forced on just for this call and left off afterwards.
		/// </summary>
		public virtual void computeScratchpadNormalCountFrom2DBounds(DPRect bounds2D,IDesignerRenderingProtocol view){
			_scratchpad3DBounds.setValuesFrom(_bounds3D);
			update3DBoundsFrom2DBounds(bounds2D,view);
			_rptFlags.okayToRecomputeStairCount=true;
			computeNormalCount();
			_rptFlags.okayToRecomputeStairCount=false;
			_bounds3D.setValuesFrom(_scratchpad3DBounds);
		}

		/// <summary>
		/// The knob is re-read after resize2DBoundsInView. Only exactly-fitting types with an
		/// unlocked count and no snap from restrictPoint get a trial recount, and their point moved
		/// to a length that holds whole steps.
		/// </summary>
		public override DPPoint resizeByMovingKnob(int knob,DPPoint point,IDesignerRenderingProtocol view){
			DPRect zoomedBounds2D=resize2DBoundsInView(view,knob,point),placedAtOriginBounds2D=zoomedBounds2D;
			bool changed=restrictPoint(point,placedAtOriginBounds2D,view);
			knob=recentlyMovedKnob();
			if(!_rptFlags.countIsLocked) {
				if(_rptFlags.exactlyFits && !changed) {
					computeScratchpadNormalCountFrom2DBounds(placedAtOriginBounds2D,view);
					point=rangedPoint(point,placedAtOriginBounds2D,knob,view);
				}
			}
			return base.resizeByMovingKnob(knob,point,view);
		}

		/// <summary>
		/// Exactly-fitting types only. Knob 3 is ranged from the current slot counts and spacing
		/// and passed to the base resize.
		/// </summary>
		public virtual void adjustSizeForView(IDesignerRenderingProtocol view){
			if(_rptFlags.exactlyFits) {
				DPRect object2D=bounds2DInView(view);
				int knob=3;
				DPPoint point=rangedPoint(new DPPoint(),object2D,knob,view);
				base.resizeByMovingKnob(knob,point,view);
			}
		}

		/// <summary>
		/// Ignores the graphics passed in and returns a copy of the repeater's own bounds, so the
		/// repeats never change its size. The shared scratchpad is returned, and its next use
		/// overwrites it.
		/// </summary>
		public override ThreeDBlock bounds3DForGraphics(Vector graphics){
			_scratchpad3DBounds.setValuesFrom(_bounds3D);
			return _scratchpad3DBounds;
		}

		/// <summary>
		/// The two constants trade slots and keys. Each attribute stays in the attributes
		/// dictionary only if it was there before, now under its new key. Example: if only aKey
		/// mapped to aAttribute, afterwards bKey maps to aAttribute and aKey is gone. The keys are
		/// copied before setKey so the old names survive for the lookups.
		/// </summary>
		public virtual void swapConstantsForAxis(int aAxis,int bAxis){
			NSMutableDictionary dict=attributesDictionary();
			DesignerAttribute aAttribute=(DesignerAttribute)_constants.objectAtIndex(aAxis);
			DesignerAttribute bAttribute=(DesignerAttribute)_constants.objectAtIndex(bAxis);
			NSString aKey=(NSString)aAttribute.key().copy();
			NSString bKey=(NSString)bAttribute.key().copy();
			bool aHadInverse=(dict.objectForKey(bKey)!=null);
			bool bHadInverse=(dict.objectForKey(aKey)!=null);
			_constants.setObject(aAttribute,bAxis);
			_constants.setObject(bAttribute,aAxis);
			aAttribute.setKey(bKey);
			bAttribute.setKey(aKey);
			/*always update with the new axis based keys*/
			dict.removeObjectForKey(aKey);
			dict.removeObjectForKey(bKey);
			if(bHadInverse)	dict.setObject(aAttribute,bKey);
			if(aHadInverse) dict.setObject(bAttribute,aKey);
		}

		/// <summary>
		/// Front and back views swap U with W, left and right views swap V with W, and any other
		/// orientation swaps U with V.
		/// </summary>
		public virtual void swapConstantsForOrientation(char orientation){
			switch(orientation){
				case Constants_DI.DesignerBack:
				case Constants_DI.DesignerFront: 
					swapConstantsForAxis(Constants_DI.DI_U,Constants_DI.DI_W);
					break;				
				case Constants_DI.DesignerLeft:
				case Constants_DI.DesignerRight: 
					swapConstantsForAxis(Constants_DI.DI_V,Constants_DI.DI_W);
					break;
				default: 
					swapConstantsForAxis(Constants_DI.DI_U,Constants_DI.DI_V);
					break;
			}
		}

		public virtual void swapAxesForOrientation(char orientation){
			// The repeater, column and row axes all go through DesignerFace.rotateAxis with the
			// same orientation.
			_rptFlags.repeaterAxis=DesignerFace.rotateAxis(_rptFlags.repeaterAxis,orientation);
			_rptFlags.columnAxis=DesignerFace.rotateAxis(_rptFlags.columnAxis,orientation);
			_rptFlags.rowAxis=DesignerFace.rotateAxis(_rptFlags.rowAxis,orientation);
		}

		/// <summary>
		/// Spacing parse trees rotate first, then axes and constants. Then the follower's
		/// expressions are updated. In gap mode the in-use spacing is reparsed, because its
		/// constant-plus-Gap expressions name constant keys that were just swapped. The base
		/// rotation runs last.
		/// </summary>
		public override void rotateAroundPoint(DPPoint point,bool rotateDimensions,IDesignerRenderingProtocol view,char orientation,bool clockwise){
			_minimumSpacing.rotateParseTreesInView(view,orientation,clockwise,true);
			_maximumSpacing.rotateParseTreesInView(view,orientation,clockwise,true);
			_inUseSpacing.rotateParseTreesInView(view,orientation,clockwise,true);
			swapAxesForOrientation(orientation);
			swapConstantsForOrientation(orientation);
			if(_follower!=null)	((DesignerFollower)_follower).updateExpressionsAsFollower();
			if(!_rptFlags.spacingIsCenterToCenter) _inUseSpacing.reparse();
			base.rotateAroundPoint(point,rotateDimensions,view,orientation,clockwise);
		}

		/// <summary>
		/// Row and column axes map to each other. Any other axis gives -1.
		/// </summary>
		public virtual int otherTilingAxis(int axis){
			int otherAxis=-1;
			if(isImportantAxis(axis)) {
				if(axis==_rptFlags.rowAxis) otherAxis=_rptFlags.columnAxis;
				else if(axis==_rptFlags.columnAxis) otherAxis=_rptFlags.rowAxis;
			}
			return otherAxis;
		}

		/// <summary>
		/// Only repeats other than the first, and only with partials on, are affected. For the last
		/// repeat on the axis, the value is clamped so it does not pass the repeater's extent.
		/// Example: repeater extent 2500, last tile origin 2400, value 600: 3000 is not under 2500,
		/// so diff is 100 and the value becomes 100. In tiling, a repeat numbered 0 on the axis is
		/// never treated as last.
		/// </summary>
		public virtual double applyContextualOperand(DesignerOperand contextualOperand,double value){
			DesignerGraphic firstRepeat=_firstRepeat,container=contextualOperand.parentGraphic();
			if(_rptFlags.hasPartials && !isFirstRepeat(container)) {
				int axis=contextualOperand.identifier(),repNumber=container.indexForAxis(axis);
				int count=repNumber-_rptFlags.skipsFirstFew;
				bool isLast=(count==(_counts[axis]-1));
				double repMax,myMax,diff;
				if(otherTilingAxis(axis)!=-1 && repNumber==0) isLast=false;
				if(isLast) {
					repMax=container.bounds3D().origin().valueAtIndex(axis);
					myMax=bounds3D().extent().valueAtIndex(axis);
					if((repMax + value) < myMax) {
						repMax=bounds3D().origin().valueAtIndex(axis);
						myMax=container.bounds3D().extent().valueAtIndex(axis);
					}
					diff=myMax-repMax;
					if(diff<0) diff=0;
					if(value>diff) value=diff;
				}
			}
			return value;
		}

		/// <summary>
		/// Linear search over the three constants. Returns null when no key matches.
		/// </summary>
		public virtual DesignerPseudoConstant constantForKey(NSString key){
			int i=3;
			DesignerAttribute attribute;
			while((i--)>0) {
				attribute=(DesignerAttribute)_constants.objectAtIndex(i);
				if(attribute.key().isEqualToString(key)) return (DesignerPseudoConstant)_constants.objectAtIndex(i);
			}
			return null;
		}

		/// <summary>
		/// The value, the expression and the common bits move to the replacement before the base
		/// swaps it into the authored list.
		/// </summary>
		public override void replaceAuthoredAttribute(DesignerAttribute attribute,DesignerAttribute other){
			other.setDoubleValue(attribute.doubleValue());
			other.setExpressionOnly(attribute.expression());
			attribute.copyCommonBitsTo(other);
			base.replaceAuthoredAttribute(attribute,other);
		}

		/* The repeater's unique authored attributes are all contained in two locations...
		for the repeater, itself and its firstRepeater.For the repeater its count and gap
		and for the firstRepeater, the constants.Despite not being connected to the document
		graph when unflattening is taking place, these need to maintain their connectedness
		with the _authoredAttributes.*/

		public virtual void rewireAuthoredAttributes() {
			// Walks the authored attributes from the end. Any entry keyed Gap, Count or a
			// constant's key is swapped for this repeater's own object. That is why the method
			// runs after copying and after loading.
			int i=_authoredAttributes.count();
			NSString key;
			DesignerAttribute attribute,constant;
			while((i--)>0) {
				attribute=(DesignerAttribute)_authoredAttributes.objectAtIndex(i);
				key=attribute.key();
				if(key.isEqualToString(Constants_DI.DesignerGapKey))
					replaceAuthoredAttribute(attribute,_gap);
				else if(key.isEqualToString(Constants_DI.DesignerCountKey))
					replaceAuthoredAttribute(attribute,_count);
				else if((constant=constantForKey(key))!=null)
					replaceAuthoredAttribute(attribute,constant);
			}
		}
	#endregion
	#region Override Methods
		/// <summary>
		/// The owned attributes and the template are parented to this repeater, not to the new
		/// parent, which only the base call receives. In-use spacing takes an extra true argument.
		/// </summary>
		public override void setParent(DesignerNode parent,bool flag){
			if(_firstRepeat!=null) _firstRepeat.setParent(this,flag);
			_minimumSpacing.setParent(this,flag);
			_maximumSpacing.setParent(this,flag);
			_inUseSpacing.setParent(this,flag,true);
			_constants.setParent(this,flag);
			_count.setParent(this,flag);
			_gap.setParent(this,flag);
			base.setParent(parent,flag);
		}

		/// <summary>
		/// Adds the three spacing vectors to the base child count.
		/// </summary>
		public override int numberOfChildrenInView(IDesignerRenderingProtocol view){
			int i=base.numberOfChildrenInView(view);
			return i + 3;
		}

		/// <summary>
		/// Child order is the base's non-graphics children, then in-use, minimum and maximum
		/// spacing, then the repeats. Example with 4 base children: index 4 maps to -3, which is
		/// in-use spacing, and index 7 maps to 0, which is the first repeat.
		/// </summary>
		public override NSObject childAtIndex(int index,IDesignerRenderingProtocol view){
			int numBaseClassChildren = base.numberOfChildrenInView (view) - _graphics.count();

			if(index<numBaseClassChildren) return base.childAtIndex(index,view);
			else {
				index -= (numBaseClassChildren+3);
				switch(index){
					case -3: return _inUseSpacing;
					case -2: return _minimumSpacing;
					case -1: return _maximumSpacing;
				}
				return _graphics.objectAtIndex(index);
			}
		}

		/// <summary>
		/// Every owned set is visited, because |= does not short-circuit. The result is true if any
		/// of them reports a change.
		/// </summary>
		public override bool attributesPerformSelector(SEL sel,NSObject obj,PropagatingFlags propagateTo){
			bool changed=base.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_minimumSpacing.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_maximumSpacing.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_inUseSpacing.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_constants.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_count.attributesPerformSelector(sel,obj,propagateTo);
			changed|=_gap.attributesPerformSelector(sel,obj,propagateTo);
			return changed;
		}

		/// <summary>
		/// Same set of targets as the bool overload, with no result.
		/// </summary>
		public override void attributesPerformSelector(SEL sel,int value,PropagatingFlags propagateTo){
			base.attributesPerformSelector(sel,value,propagateTo);
			_minimumSpacing.attributesPerformSelector(sel,value,propagateTo);
			_maximumSpacing.attributesPerformSelector(sel,value,propagateTo);
			_inUseSpacing.attributesPerformSelector(sel,value,propagateTo);
			_constants.attributesPerformSelector(sel,value,propagateTo);
			_count.attributesPerformSelector(sel,value,propagateTo);
			_gap.attributesPerformSelector(sel,value,propagateTo);
		}

		/// <summary>
		/// True for any member of the spacing or constant vectors, where indexOfObject returns
		/// Int32.MaxValue when not found, or for an attribute equal to gap.
		/// </summary>
		public override bool isRestrictorAttribute(DesignerAttribute attribute){
			bool restrictor=_minimumSpacing.indexOfObject(attribute)!=Int32.MaxValue || 
				_maximumSpacing.indexOfObject(attribute)!=Int32.MaxValue ||
				_inUseSpacing.indexOfObject(attribute)!=Int32.MaxValue ||
				_constants.indexOfObject(attribute)!=Int32.MaxValue ||
			   _gap.isEqualTo(attribute);
			return restrictor;
		}

		/// <summary>
		/// Only the per-axis constants count as pseudo-constants.
		/// </summary>
		public override bool isPseudoConstantAttribute(DesignerAttribute attribute){
			bool isPseudoConstant=_constants.indexOfObject(attribute)!=Int32.MaxValue;
			return isPseudoConstant;
		}

		/// <summary>
		/// The Spacing name resolves per axis to the in-use spacing attribute, so axis must be 0, 1
		/// or 2.
		/// </summary>
		public override DesignerAttribute attributeForName(NSString name,int axis){
			if(name.isEqualToString(Constants_DI.DesignerSpacingKey))
				return (DesignerAttribute)_inUseSpacing.objectAtIndex(axis);
			return base.attributeForName(name,axis);
		}

		/// <summary>
		/// A case-insensitive prefix match that checks Spacing before Index, then falls back to the
		/// base.
		/// </summary>
		public override NSString typeAheadMatch(NSString string_){
			if(Constants_DI.DesignerSpacingKey.lowercaseString().hasPrefix(string_.lowercaseString()))
				return Constants_DI.DesignerSpacingKey;
			else if(Constants_DI.DesignerIndexKey.lowercaseString().hasPrefix(string_.lowercaseString()))
				return Constants_DI.DesignerIndexKey;
			else return base.typeAheadMatch(string_);
		}

		public override bool isRepeater(){
			return true;
		}

		/// <summary>
		/// A repeater can never be ungrouped.
		/// </summary>
		public override bool okayToUngroup(){
			return false;
		}
	#endregion
	#region Accessors
		public virtual ThreeDSize constants(){return _constants;}
		public virtual ThreeDSize inUseSpacing(){return _inUseSpacing;}
		public virtual ThreeDSize minimumSpacing(){return _minimumSpacing;}
		public virtual ThreeDSize maximumSpacing(){return _maximumSpacing;}
		public virtual NSMutableDictionary flattenedOriginalGraphic(){return _flattenedOriginalGraphic;}
		public virtual DesignerGraphic firstRepeat(){return _firstRepeat;}

		/// <summary>
		/// A range exists only in stair spacing mode.
		/// </summary>
		public virtual bool hasRange(){return _spacingType==Constants_DI.DesignerStairSpacing;}
		
		public virtual bool hasPartials(){return _rptFlags.hasPartials;}
		public virtual bool countIsLocked(){return _rptFlags.countIsLocked;}
		public virtual bool orientOnCenterline(){return _rptFlags.orientOnCenterline;}
		public virtual bool okayToPropagateChange(){return _rptFlags.okayToPropagateChange;}
		public virtual bool spacingIsCenterToCenter(){return _rptFlags.spacingIsCenterToCenter;}

		public virtual DesignerAttribute count(){return _count;}
		public virtual DesignerAttribute gap(){return _gap;}
		public virtual int maximumRepetitions(){return _rptFlags.maximumRepetitions;}
		public virtual int highRepetitions(){return _rptFlags.highRepetitions;}
		public virtual int lowRepetitions(){return _rptFlags.lowRepetitions;}
		public virtual int skipsFirstFew(){return _rptFlags.skipsFirstFew;}
		public virtual int skipsLastFew(){return _rptFlags.skipsLastFew;}
		public virtual int repeaterAxis(){return _rptFlags.repeaterAxis;}
		/// <summary>
		/// Returns the repeater type code widened to int.
		/// </summary>
		public virtual int initiallyWas(){return _repeaterType;}
		public virtual char spacingType(){return _spacingType;}
		public virtual int columnAxis(){return _rptFlags.columnAxis;}
		public virtual int rowAxis(){return _rptFlags.rowAxis;}

		/// <summary>
		/// Truncates the count's double value.
		/// </summary>
		public virtual int countValue(){return (int)_count.doubleValue();}
		public virtual void setRowAxis(int rowAxis){_rptFlags.rowAxis=rowAxis;} 
		public virtual void setIsTiling(bool isTiling){_rptFlags.isTiling=isTiling;}
		public virtual void setColumnAxis(int columnAxis){_rptFlags.columnAxis=columnAxis;}
		public virtual void setHasPartials(bool hasPartials){_rptFlags.hasPartials=hasPartials;}
		public virtual void setRepeaterAxis(int repeaterAxis){_rptFlags.repeaterAxis=repeaterAxis;}
		public virtual void setCountIsLocked(bool countIsLocked){_rptFlags.countIsLocked=countIsLocked;}
		public virtual void setOrientOnCenterline(bool orientOnCenterline){_rptFlags.orientOnCenterline=orientOnCenterline;}
		public virtual void setMaximumRepetitions(int maximumRepetitions){_rptFlags.maximumRepetitions=maximumRepetitions;}
		public virtual void setSkipsFirstFew(int skipsFirstFew){_rptFlags.skipsFirstFew=skipsFirstFew;}
		public virtual void setSkipsLastFew(int skipsLastFew){_rptFlags.skipsLastFew=skipsLastFew;}
	#endregion
	#region Persistence and Restoration Methods
		/// <summary>
		/// The base graphics list is dropped, because repeats are rebuilt from the saved template
		/// on load. Skip counts are saved only as YES or NO, so any nonzero value reloads as 1.
		/// Axes and the repetition limit are saved as decimal text. _firstRepeat must not be null.
		/// </summary>
		public override NSMutableDictionary propertyListRepresentation(){
			NSMutableDictionary dict=base.propertyListRepresentation();
			dict.removeObjectForKey(Constants_DI.DesignerGraphicsListKey);
			dict.setObject(_gap.propertyListRepresentation(),Constants_DI.DesignerGapKey);
			dict.setObject(_firstRepeat.propertyListRepresentation(),Constants_DI.DesignerFirstRepeatKey);
			dict.setObject(stringForSpacingType(_spacingType),Constants_DI.DesignerSpacingTypeKey);
			dict.setObject(stringForRepeaterType(_repeaterType),Constants_DI.DesignerRepeaterTypeKey);
			dict.setObject((NSString)(_rptFlags.orientOnCenterline?"YES":"NO"),Constants_DI.DesignerOrientOnCenterlineKey);
			dict.setObject((NSString)(_rptFlags.countIsLocked?"YES":"NO"),Constants_DI.DesignerLockedCountKey);
			dict.setObject((NSString)(_rptFlags.skipsFirstFew!=0?"YES":"NO"),Constants_DI.DesignerSkipsFirstFewKey);
			dict.setObject((NSString)(_rptFlags.skipsLastFew!=0?"YES":"NO"),Constants_DI.DesignerSkipsLastFewKey);
			dict.setObject((NSString)(_rptFlags.hasPartials?"YES":"NO"),Constants_DI.DesignerHasPartialsKey);
			dict.setObject(NSString.stringWithFormat("{0}",_rptFlags.rowAxis),Constants_DI.DesignerRowAxisKey);
			dict.setObject(NSString.stringWithFormat("{0}",_rptFlags.columnAxis),Constants_DI.DesignerColumnAxisKey);
			dict.setObject(NSString.stringWithFormat("{0}",_rptFlags.repeaterAxis),Constants_DI.DesignerRepeaterAxisKey);
			dict.setObject(NSString.stringWithFormat("{0}",_rptFlags.maximumRepetitions),Constants_DI.DesignerMaximumRepetitionsKey);
			dict.setObject(_minimumSpacing.propertyListRepresentation(),Constants_DI.DesignerMinimumKey);
			dict.setObject(_maximumSpacing.propertyListRepresentation(),Constants_DI.DesignerMaximumKey);
			dict.setObject(_inUseSpacing.propertyListRepresentation(),Constants_DI.DesignerInUseKey);
			dict.setObject(_constants.propertyListRepresentation(),Constants_DI.DesignerConstantsKey);
			if(_flattenedOriginalGraphic!=null) dict.setObject(_flattenedOriginalGraphic,Constants_DI.DesignerOriginalGraphicKey);
			return dict;
		}

		/// <summary>
		/// The type is read first, falling back to the numeric initially-was key, because
		/// setRepeaterType resets spacing mode and partial flags that later keys then override.
		/// Vectors load before the template.
		/// </summary>
		public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict,DesignerDocument document){
			if(base.initFromPropertyListRepresentation(dict,document)!=null) {
				NSObject value;
				int componentCount;
				if((value=dict.objectForKey(Constants_DI.DesignerRepeaterTypeKey))!=null) setRepeaterType(repeaterTypeForString((NSString)value));
				else if((value=dict.objectForKey(Constants_DI.DesignerInitiallyWasKey))!=null) setRepeaterType(Convert.ToChar(((NSString)value).intValue()));
				if((value=dict.objectForKey(Constants_DI.DesignerMaximumRepetitionsKey))!=null) _rptFlags.maximumRepetitions=((NSString)value).intValue();
				if((value=dict.objectForKey(Constants_DI.DesignerRowAxisKey))!=null) _rptFlags.rowAxis=((NSString)value).intValue();
				if((value=dict.objectForKey(Constants_DI.DesignerColumnAxisKey))!=null) _rptFlags.columnAxis=((NSString)value).intValue();
				if((value=dict.objectForKey(Constants_DI.DesignerRepeaterAxisKey))!=null) _rptFlags.repeaterAxis=((NSString)value).intValue();
				if((value=dict.objectForKey(Constants_DI.DesignerOrientOnCenterlineKey))!=null) _rptFlags.orientOnCenterline=((NSString)value).isEqualToString("YES");
				if((value=dict.objectForKey(Constants_DI.DesignerLockedCountKey))!=null) _rptFlags.countIsLocked=((NSString)value).isEqualToString("YES");
				if((value=dict.objectForKey(Constants_DI.DesignerSkipsFirstFewKey))!=null) _rptFlags.skipsFirstFew=((NSString)value).isEqualToString("YES")?1:0;
				if((value=dict.objectForKey(Constants_DI.DesignerSkipsLastFewKey))!=null) _rptFlags.skipsLastFew=((NSString)value).isEqualToString("YES")?1:0;
				if((value=dict.objectForKey(Constants_DI.DesignerHasPartialsKey))!=null) _rptFlags.hasPartials=((NSString)value).isEqualToString("YES");
				if((value=dict.objectForKey(Constants_DI.DesignerConstantsKey))!=null) _constants.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerMinimumKey))!=null) _minimumSpacing.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerMaximumKey))!=null) _maximumSpacing.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerInUseKey))!=null) _inUseSpacing.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerGapKey))!=null) _gap.initFromPropertyListRepresentation((NSString)value,Constants_DI.DesignerGapKey);
				// setFirstRepeat recomputes in-use spacing and copies it into minimum and maximum.
				if((value=dict.objectForKey(Constants_DI.DesignerFirstRepeatKey))!=null) setFirstRepeat(DesignerGraphic.unflattenGraphic((NSMutableDictionary)value,document));
				// The saved minimum and maximum are restored again over those copies.
				if((value=dict.objectForKey(Constants_DI.DesignerMinimumKey))!=null) _minimumSpacing.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerMaximumKey))!=null) _maximumSpacing.initFromPropertyListRepresentation((NSDictionary)value);
				if((value=dict.objectForKey(Constants_DI.DesignerOriginalGraphicKey))!=null)setFlattenedOriginalGraphic((NSMutableDictionary)value);
				// init left center-to-center on, so loading fixed-gap or no-gap mode flips it,
				// authors Gap and gives each important axis a constant-plus-Gap expression.
				if((value=dict.objectForKey(Constants_DI.DesignerSpacingTypeKey))!=null) setAndUpdateForSpacingType(spacingTypeForString((NSString)value));
				if((value=dict.objectForKey(Constants_DI.DesignerCountKey))!=null) {
					// Fewer than two parts means the stored text holds no " = ". Only then are
					// both the value and the expression taken from it.
					componentCount=((NSString)value).componentsSeparatedByString(" = ").count();
					if(componentCount<2) {
						setCount(((NSString)value).intValue());
						_count.setExpressionOnly((NSString)((NSString)value).copy());
					}
				}
				setupSpacingNames();
				rewireAuthoredAttributes();
				// Files saved without a repeater axis get one derived here. In one-BOM mode the
				// follower's expressions are then rebuilt.
				if(showAsOneObjectInBOM() && _rptFlags.repeaterAxis==-1) {
					_rptFlags.repeaterAxis=remainingAxis();
					((DesignerFollower)_follower).setupExpressionsAsFollower();
				}
			}
			return this;
		}

	#endregion
	}
}
