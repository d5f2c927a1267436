/*
 * Models a dimension annotation attached to a graphic: it measures one axis of its parent's box
 * and places a label and witness lines around one face, in 2D views and in 3D descriptions.
 * Placement is stored as two position codes ('B' before, 'A' after, 'M' middle) with two
 * distances. A code of 'B' or 'A' pairs with an absolute offset outside the parent's bounds; 'M'
 * pairs with a fraction of the span. Dragging converts a point into these values with
 * calculatePosition, and the bounds methods rebuild witness, arrow and label rectangles from them,
 * flipping codes for faces whose orientation is reversed. Property-list methods save and restore
 * the same values and recompute the flags that depend on face and axis.
 */
using System;
using NextStep;
using NextStep.Definitions;
namespace TelnoNo.DataModel
{
	public class DesignerDimension : DesignerFace
	{
		/// <summary>
		/// Second graphic the dimension may refer to; it is released in clearDimension, which both
		/// initializers and dealloc call.
		/// </summary>
		protected DesignerGraphic _otherParent;
		/// <summary>
		/// Offset across the dimension line: an absolute distance past the parent's edge for
		/// witness position 'B' or 'A', or a 0..1 fraction of the parent's extent for 'M'.
		/// </summary>
		protected double _distanceFromObject;
		/// <summary>
		/// Label offset along the dimension line: an absolute distance beyond the start or end for
		/// 'B' or 'A', or a 0..1 fraction of the line's length for 'M'.
		/// </summary>
		protected double _distanceAlongDimensionLine;
		/// <summary>
		/// Position codes 'B', 'A' or 'M', stored in the face's unflipped frame; use the
		/// orientation-sensitive accessors to read or write them as a view shows them.
		/// </summary>
		protected char _dimensionPosition;
		protected char _witnessPosition;
		/// <summary>
		/// Packed flags for hidden state, line direction, detachability, axis, label caching and
		/// whether the dimension is registered with its attribute.
		/// </summary>
		protected __dFlags _dFlags;
		/// <summary>
		/// Face passed to the parent's bounds2DInView when the 2D layout is computed.
		/// </summary>
		private char _dimensionFace;
		/// <summary>
		/// Created once in initWithinDocument and refilled on every describeDimensionInDirection
		/// call, then released in dealloc.
		/// </summary>
		private Designer3DDimensionDescription _description;
		/// <summary>
		/// Maps a position code to its property-list word; 'M' and any unknown code both give
		/// "Middle".
		/// </summary>
		public static NSString positionStringFrom(int position)
		{
			switch (position)
			{
				case 'B':
					return (NSString) "Before";
				case 'A':
					return (NSString) "After";
				default:
					return (NSString) "Middle";
			}
		}
		/// <summary>
		/// Inverse of positionStringFrom; any string other than "Before" or "After" reads as 'M',
		/// so a missing or misspelt value falls back to the middle.
		/// </summary>
		public static int convertToPosition(NSString string_)
		{
			if (string_.isEqualToString((NSString) "Before"))
				return 'B';
			if (string_.isEqualToString((NSString) "After"))
				return 'A';
			return 'M';
		}
		/// <summary>
		/// Swaps 'B' and 'A'; 'M' and any other code come back unchanged, so a middle fraction
		/// keeps its meaning under the flip.
		/// </summary>
		public char invertPosition(char position)
		{
			switch (position)
			{
				case 'B':
					return 'A';
				case 'A':
					return 'B';
				default:
					return position;
			}
		}
		/// <summary>
		/// Depends only on the dimension face and the line direction: face T with a horizontal
		/// line, or B or L with a vertical one, counts as reversed. Any other face is never
		/// reversed.
		/// </summary>
		public bool isWitnessOrientedBackwardsInView(IDesignerRenderingProtocol view)
		{
			char face = dimensionFace();
			bool horizontal = _dFlags.dimensionLineIsHorizontal;
			return (face == 'T' && horizontal) || (face == 'B' && !horizontal) || (face == 'L' && !horizontal);
		}
		/// <summary>
		/// Translates the stored witness code into what the view shows, so that 'B' stays on the
		/// visually near side of a reversed face.
		/// </summary>
		public char orientationSensitiveWitnessPositionInView(IDesignerRenderingProtocol view)
		{
			if (isWitnessOrientedBackwardsInView(view))
				return invertPosition(_witnessPosition);
			return _witnessPosition;
		}
		/// <summary>
		/// Inverse of orientationSensitiveWitnessPositionInView: the code the user sees is flipped
		/// back before it is stored, so a read after this write returns the same code.
		/// </summary>
		public void setOrientationSensitiveWitnessPosition(int witnessPosition, IDesignerRenderingProtocol view)
		{
			if (isWitnessOrientedBackwardsInView(view))
				_witnessPosition = invertPosition((char) witnessPosition);
			else
				_witnessPosition = (char) witnessPosition;
		}
		/// <summary>
		/// Opposite condition to the witness test for faces T, B and L: on those faces exactly one
		/// of the two codes is reversed for a given line direction. Face R is never reversed.
		/// </summary>
		public bool isDimensionOrientedBackwardsInView(IDesignerRenderingProtocol view)
		{
			char face = dimensionFace();
			bool horizontal = _dFlags.dimensionLineIsHorizontal;
			return (face == 'T' && !horizontal) || (face == 'B' && horizontal) || (face == 'L' && horizontal);
		}
		public char orientationSensitiveDimensionPositionInView(IDesignerRenderingProtocol view)
		{
			if (isDimensionOrientedBackwardsInView(view))
				return invertPosition(_dimensionPosition);
			return _dimensionPosition;
		}
		public void setOrientationSensitiveDimensionPosition(int dimensionPosition, IDesignerRenderingProtocol view)
		{
			if (isDimensionOrientedBackwardsInView(view))
				_dimensionPosition = invertPosition((char) dimensionPosition);
			else
				_dimensionPosition = (char) dimensionPosition;
		}
		/// <summary>
		/// Classifies offset against the span start..end. For example, with start 10 and end 50:
		/// offset 5 gives 'B' with distance 5, offset 60 gives 'A' with 10, and offset 30 gives 'M'
		/// with the fraction 0.5. An offset equal to start or end counts as outside, which also
		/// keeps the 'M' division away from a zero-length span.
		/// </summary>
		public void calculatePosition(out char position, out double distance, double offset, double start, double end)
		{
			if (offset <= start)
			{
				position = 'B';
				distance = start - offset;
			}
			else if (offset >= end)
			{
				position = 'A';
				distance = offset - end;
			}
			else
			{
				position = 'M';
				distance = (offset - start) / (end - start);
			}
		}
		/// <summary>
		/// Turns a dragged point into stored placement relative to the parent's face bounds. For a
		/// horizontal line the point's y sets the witness side and distance and its x sets the
		/// label position along the line; a vertical line swaps the roles.
		/// </summary>
		public override void moveTo2D(DPPoint point, IDesignerRenderingProtocol view)
		{
			Designer3DGraphic parent = realParentInView(view);
			char dimensionPos;
			char witnessPos;
			DPRect bounds = parent.bounds2DInView(view, dimensionFace());
			bool horizontal = _dFlags.dimensionLineIsHorizontal;
			double offset = horizontal ? point.y : point.x;
			double start = horizontal ? Methods_di.DPMinY(bounds) : Methods_di.DPMinX(bounds);
			double end = horizontal ? Methods_di.DPMaxY(bounds) : Methods_di.DPMaxX(bounds);
			// The distance is written straight into the field, while the codes go through the
			// orientation-sensitive setters below, so they are stored in the unflipped frame.
			calculatePosition(out witnessPos, out _distanceFromObject, offset, start, end);
			offset = horizontal ? point.x : point.y;
			start = horizontal ? Methods_di.DPMinX(bounds) : Methods_di.DPMinY(bounds);
			end = horizontal ? Methods_di.DPMaxX(bounds) : Methods_di.DPMaxY(bounds);
			calculatePosition(out dimensionPos, out _distanceAlongDimensionLine, offset, start, end);
			setOrientationSensitiveWitnessPosition(witnessPos, view);
			setOrientationSensitiveDimensionPosition(dimensionPos, view);
			// Cached bounds depend on the placement just changed, so they are marked stale up the
			// parent chain before the redraw.
			set2DBoundsNeedUpdating(true, true, true);
			invalidate();
		}
		/// <summary>
		/// Moves relative to the centre of the selectable (label) rectangle, so a drag moves the
		/// label by the offset rather than the parent's box.
		/// </summary>
		public override void moveBy2D(DPPoint offset, IDesignerRenderingProtocol view)
		{
			DPPoint center = centerOf2DBoundsInView(view);
			moveTo2D(Methods_di.DPMakePoint(center.x + offset.x, center.y + offset.y), view);
		}
		public bool cachedLabelNeedsUpdating()
		{
			return _dFlags.cachedLabelNeedsUpdating;
		}
		/// <summary>
		/// Stale label text means stale bounds too, so the 2D-bounds flag is set to the same value
		/// and passed up to the parents.
		/// </summary>
		public void setCachedLabelNeedsUpdating(bool needsUpdating)
		{
			_dFlags.cachedLabelNeedsUpdating = needsUpdating;
			set2DBoundsNeedUpdating(needsUpdating, true, true);
		}
		/// <summary>
		/// The inspector's expression mode picks between the attribute's raw expression and its
		/// value formatted in the document's units.
		/// </summary>
		public NSString labelTextForAttribute(DesignerAttribute attribute)
		{
			DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
			return inspector.showsExpressions() ? attribute.objectValue() : attribute.objectValueUsing(unitsManager());
		}
		/// <summary>
		/// Measures the label with the view's shared text cell and caches the size; with no
		/// attribute the size left from the last measurement is returned.
		/// </summary>
		public NSSize labelSizeInView(IDesignerRenderingProtocol view)
		{
			DesignerAttribute attribute = correspondingAttribute();
			if (attribute != null)
			{
				// Registration is deferred until the first measurement after an owner is set,
				// because setOwningGraphic and setOtherOwningGraphic mark the dimension
				// unregistered.
				if (_dFlags.unregistered)
				{
					_dFlags.unregistered = false;
					attribute.registerDependentDimension(this);
					_dFlags.cachedLabelNeedsUpdating = true;
				}
				NSString text = labelTextForAttribute(attribute);
				NSCell cell = view.viewManager().textCell();
				_dFlags.cachedLabelNeedsUpdating = false;
				// The text is stored first and then read back, so the cell measures the stored
				// form of the value.
				replaceObjectValue(text);
				text = objectValue();
				cell.setStringValue(text);
				_cachedLabelSize = cell.cellSize();
			}
			return _cachedLabelSize;
		}
		/// <summary>
		/// In cutting diagrams the parent's follower, when present, supplies the geometry;
		/// otherwise the owning graphic does.
		/// </summary>
		public Designer3DGraphic realParentInView(IDesignerRenderingProtocol view)
		{
			Designer3DGraphic parent = (Designer3DGraphic) _parent;
			if (view.isCuttingDiagram())
			{
				Designer3DGraphic follower = (Designer3DGraphic) parent.follower();
				if (follower == null)
					return parent;
				return follower;
			}
			return parent;
		}
		/// <summary>
		/// Builds the strip between the parent's face and the dimension line, with thickness
		/// measured across the line. Example, horizontal line, parent y 0..100, distance 20, label
		/// height 10: 'B' gives y -25 with height 25, 'A' gives y 100 with height 25, and 'M' with
		/// fraction 0.3 gives y 25 with height 10 (0 + 100*0.3 - 5).
		/// </summary>
		public virtual DPRect authoritativeWitness2DBoundsInView(IDesignerRenderingProtocol view)
		{
			char witnessPos = orientationSensitiveWitnessPositionInView(view);
			DPRect bounds = Constants_DI.DPZeroRect;
			// Views where the dimension is not selectable get the zero rectangle, and the bounds
			// built from this one then collapse to it too.
			if (isSelectableInView(view))
			{
				Designer3DGraphic parent = realParentInView(view);
				bounds = parent.bounds2DInView(view, dimensionFace());
				double x = Methods_di.DPMinX(bounds);
				double y = Methods_di.DPMinY(bounds);
				double width = Methods_di.DPWidth(bounds);
				double height = Methods_di.DPHeight(bounds);
				double labelExtent;
				double halfLabel;
				double outside;
				if (_dFlags.dimensionLineIsHorizontal)
				{
					labelExtent = _cachedLabelSize.height;
					halfLabel = labelExtent / 2d;
					outside = _distanceFromObject + halfLabel;
					switch (witnessPos)
					{
						case 'B':
							height = outside;
							y -= outside;
							break;
						case 'A':
							height = outside;
							y = Methods_di.DPMaxY(bounds);
							break;
						default:
							height = labelExtent;
							y += Methods_di.DPHeight(bounds) * _distanceFromObject - halfLabel;
							break;
					}
				}
				else
				{
					labelExtent = _cachedLabelSize.width;
					halfLabel = labelExtent / 2d;
					outside = _distanceFromObject + halfLabel;
					switch (witnessPos)
					{
						case 'B':
							width = outside;
							x -= outside;
							break;
						case 'A':
							width = outside;
							x = Methods_di.DPMaxX(bounds);
							break;
						default:
							width = labelExtent;
							x += Methods_di.DPWidth(bounds) * _distanceFromObject - halfLabel;
							break;
					}
				}
				bounds = Methods_di.DPMakeRect(x, y, width, height);
			}
			return bounds;
		}
		/// <summary>
		/// The base flag is changed for this node only; the down request is not passed on. The
		/// change goes upward only when it actually changed something, which stops repeated calls
		/// from walking the parent chain each time.
		/// </summary>
		public override bool set2DBoundsNeedUpdating(bool bounds2DNeedUpdating, bool recursivelyDown, bool recursivelyUp)
		{
			bool changed = base.set2DBoundsNeedUpdating(bounds2DNeedUpdating, false, false);
			if (recursivelyUp && changed)
				parentGraphic().set2DBoundsNeedUpdating(bounds2DNeedUpdating, false, recursivelyUp);
			return changed;
		}
		/// <summary>
		/// Caches are made on demand and stored in _viewDataCaches at the index given by the view's
		/// identifier, so each view keeps its own dimension cache.
		/// </summary>
		public override DesignerDataCache cacheForView(IDesignerRenderingProtocol view)
		{
			int identifier = view.identifier();
			DesignerDimensionDataCache cache = (DesignerDimensionDataCache) _viewDataCaches.objectAtIndex(identifier);
			if (cache == null)
			{
				cache = (DesignerDimensionDataCache) new DesignerDimensionDataCache().initWithId(identifier);
				_viewDataCaches.setObject(cache, identifier);
			}
			return cache;
		}
		public DPRect witness2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return authoritativeWitness2DBoundsInView(view);
		}
		/// <summary>
		/// Adds room for arrows drawn outside a short span. When the label is not in the middle and
		/// the extent along the line is at most 30, the result is a 20-wide strip just past one
		/// end. Example, x 100 with width 25: 'B' gives 125..145 and 'A' gives 80..100.
		/// </summary>
		public DPRect forOutieModify2DBounds(DPRect bounds2D, IDesignerRenderingProtocol view)
		{
			char dimensionPos = orientationSensitiveDimensionPositionInView(view);
			if (dimensionPos != 'M')
			{
				if (_dFlags.dimensionLineIsHorizontal)
				{
					if (Methods_di.DPWidth(bounds2D) <= 30d)
					{
						switch (dimensionPos)
						{
							case 'B':
								bounds2D.origin.x = Methods_di.DPMaxX(bounds2D);
								break;
							case 'A':
								bounds2D.origin.x -= 20d;
								break;
						}
						bounds2D.size.width = 20d;
					}
				}
				else if (Methods_di.DPHeight(bounds2D) <= 30d)
				{
					switch (dimensionPos)
					{
						case 'B':
							bounds2D.origin.y = Methods_di.DPMaxY(bounds2D);
							break;
						case 'A':
							bounds2D.origin.y -= 20d;
							break;
					}
					bounds2D.size.height = 20d;
				}
			}
			return bounds2D;
		}
		/// <summary>
		/// Places the label rectangle, sized to the measured text and centred on the 'along'
		/// coordinate. Across the line it sits against the min edge, or the max edge when the
		/// witness is 'A'. Example, horizontal, bounds x 0..200, 'M' with 0.25, label width 40:
		/// along is 50 and x is 30.
		/// </summary>
		public virtual DPRect forDimensionModify2DBounds(DPRect bounds2D, IDesignerRenderingProtocol view)
		{
			char dimensionPos = orientationSensitiveDimensionPositionInView(view);
			char witnessPos = orientationSensitiveWitnessPositionInView(view);
			// Calling labelSizeInView here also refreshes the cached label size that the witness
			// bounds use on the next layout.
			NSSize labelSize = labelSizeInView(view);
			double width = labelSize.width;
			double height = labelSize.height;
			double along;
			double x;
			double y;
			if (_dFlags.dimensionLineIsHorizontal)
			{
				switch (dimensionPos)
				{
					case 'B':
						along = Methods_di.DPMinX(bounds2D) - _distanceAlongDimensionLine;
						break;
					case 'A':
						along = Methods_di.DPMaxX(bounds2D) + _distanceAlongDimensionLine;
						break;
					default:
						along = Methods_di.DPMinX(bounds2D) + Methods_di.DPWidth(bounds2D) * _distanceAlongDimensionLine;
						break;
				}
				if (witnessPos == 'A')
					y = Methods_di.DPMaxY(bounds2D) - height;
				else
					y = Methods_di.DPMinY(bounds2D);
				x = along - width / 2d;
			}
			else
			{
				switch (dimensionPos)
				{
					case 'B':
						along = Methods_di.DPMinY(bounds2D) - _distanceAlongDimensionLine;
						break;
					case 'A':
						along = Methods_di.DPMaxY(bounds2D) + _distanceAlongDimensionLine;
						break;
					default:
						along = Methods_di.DPMinY(bounds2D) + Methods_di.DPHeight(bounds2D) * _distanceAlongDimensionLine;
						break;
				}
				if (witnessPos == 'A')
					x = Methods_di.DPMaxX(bounds2D) - width;
				else
					x = Methods_di.DPMinX(bounds2D);
				y = along - height / 2d;
			}
			return Methods_di.DPMakeRect(x, y, width, height);
		}
		/// <summary>
		/// The full 2D bounds are the union of the witness strip, the outside-arrow strip and the
		/// label grown by 5 on every side, all taken from the same witness rectangle.
		/// </summary>
		public override DPRect authoritative2DBoundsInView(IDesignerRenderingProtocol view)
		{
			DPRect result = Constants_DI.DPZeroRect;
			if (isSelectableInView(view))
			{
				DPRect witness = witness2DBoundsInView(view);
				DPRect outie = forOutieModify2DBounds(witness, view);
				DPRect label = forDimensionModify2DBounds(witness, view);
				result = Methods_di.DPUnionRect(Methods_di.DPUnionRect(witness, outie), Methods_di.DPInsetRect(label, -5d, -5d));
			}
			return result;
		}
		public override DPPoint centerOf2DBoundsInView(IDesignerRenderingProtocol view)
		{
			DPPoint center = Constants_DI.DPZeroPoint;
			if (isSelectableInView(view))
			{
				DPRect bounds = selectable2DBoundsInView(view);
				center = Methods_di.DPMakePoint(Methods_di.DPMidX(bounds), Methods_di.DPMidY(bounds));
			}
			return center;
		}
		public override NSString textEditUndoString()
		{
			return (NSString) "Enter New Dimension";
		}
		/// <summary>
		/// Registers the undo with the old text before anything changes, then stores the new text.
		/// Next it invalidates the attribute's graphic and pushes the value into the document data,
		/// as a 'c'-form expression or as a parsed string. It ends by redrawing the bill of
		/// materials for the current cutting-diagram setting.
		/// </summary>
		public virtual bool setTextValue(NSString value, bool appliesToExpression)
		{
			DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
			IDesignerRenderingProtocol view = inspector.relevantView();
			DesignerAttribute attribute = correspondingAttribute();
			DesignerDocument document = this.document();
			DesignerDocumentData documentData = document.documentData();
			DesignerGraphic graphic = attribute.parentGraphic();
			NSString oldValue = NSString.stringWithString(objectValue());
			NSUndoManager undoManager = document.undoManager();
			undoManager.prepareWithInvocationTarget(this, new object[] { oldValue, appliesToExpression });
			replaceObjectValue(value);
			value = (NSString) objectValue().retain();
			didChange();
			documentData.invalidateGraphic(graphic);
			if (appliesToExpression)
				documentData.updateAttribute_withExpression_expressionForm_inView(attribute, value, 'c', view);
			else
				documentData.updateAttribute_withValueFromString_inView(attribute, value, view);
			document.documentData().redrawBOMShowingCuttingDiagram(inspector.viewingData().showsCuttingDiagram());
			return true;
		}
		/// <summary>
		/// Empty input is rejected without touching undo or the document; otherwise the inspector's
		/// expression mode decides how the text is applied.
		/// </summary>
		public override bool setTextValue(NSString value)
		{
			if (value.length() <= 0)
				return false;
			bool showsExpressions = DesignerInspectorController.sharedInspectorController().showsExpressions();
			return setTextValue(value, showsExpressions);
		}
		public virtual DPRect authoritativeLabel2DBoundsInView(IDesignerRenderingProtocol view)
		{
			DPRect bounds = Constants_DI.DPZeroRect;
			if (isSelectableInView(view))
			{
				bounds = witness2DBoundsInView(view);
				bounds = forDimensionModify2DBounds(bounds, view);
			}
			return bounds;
		}
		public override DPRect label2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return authoritativeLabel2DBoundsInView(view);
		}
		/// <summary>
		/// Selection and hit testing use only the label rectangle, not the witness or arrow areas.
		/// </summary>
		public override DPRect selectable2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return label2DBoundsInView(view);
		}
		/// <summary>
		/// A point hits only when dimensions are shown, the dimension is not hidden (unless hidden
		/// ones are shown) and the view orientation allows selection.
		/// </summary>
		public override bool underPoint(DPPoint point, IDesignerRenderingProtocol view)
		{
			DesignerViewingData viewingData = view.viewingData();
			if (viewingData.showsDimensions() && (!isHidden() || viewingData.showsHiddenDimensions()) && isSelectableInView(view))
			{
				NSRect bounds = Methods_di.DPConvertDPToNSRect(selectable2DBoundsInView(view));
				return ((NSView) view).mouse(Methods_di.DPConvertDPToNSPoint(point), bounds);
			}
			return false;
		}
		/// <summary>
		/// Every 3D view allows selection. In 2D the view orientation must match the measured axis:
		/// 'T' or 'U' need axis 2, 'B' or 'F' need axis 1, and any other orientation needs axis 0.
		/// </summary>
		public override bool isSelectableInView(IDesignerRenderingProtocol view)
		{
			bool selectable = view.is3DView();
			if (!selectable)
			{
				char orientation = view.geometry().orientation();
				int axis = _dFlags.axis;
				switch (orientation)
				{
					case 'T':
					case 'U':
						selectable = axis == 2;
						break;
					case 'B':
					case 'F':
						selectable = axis == 1;
						break;
					default:
						selectable = axis == 0;
						break;
				}
			}
			return selectable;
		}
		public virtual bool isDrawableForView(IDesignerRenderingProtocol view)
		{
			return true;
		}
		/// <summary>
		/// All four conditions must hold. The owner's own parent must exist and allow dimensions,
		/// so a dimension whose owner has no parent is never visible. Cutting diagrams show hidden
		/// dimensions even when the view does not show hidden ones.
		/// </summary>
		public override bool isVisibleForView(IDesignerRenderingProtocol view)
		{
			DesignerViewingData viewingData = view.viewingData();
			DesignerGraphic parent = parentGraphic();
			bool showsHidden = viewingData.showsHiddenDimensions();
			bool allowed = false;
			if (parent.parent() != null)
				allowed = parent.parent().dimensionsAreAllowed();
			return parent.showsDimensions()
				&& (showsHidden || !isHidden() || view.isCuttingDiagram())
				&& allowed
				&& (showsHidden || isDrawableForView(view));
		}
		/// <summary>
		/// The hidden colour marks dimensions that are hidden outside cutting diagrams, or that are
		/// shown only because the view reveals hidden ones.
		/// </summary>
		public NSColor strokeColorInView(IDesignerRenderingProtocol view)
		{
			DesignerViewingData viewingData = view.viewingData();
			bool useHiddenColor = (!view.isCuttingDiagram() && isHidden()) || (viewingData.showsHiddenDimensions() && !isDrawableForView(view));
			return useHiddenColor ? viewingData.hiddenDimensionsColor() : viewingData.dimensionsColor();
		}
		/// <summary>
		/// Unlike invertPosition, with the condition set this maps any code other than 'B' or 'A'
		/// to 'M'.
		/// </summary>
		public virtual char swapBA(char beforeAfter, bool condition)
		{
			if (!condition)
				return beforeAfter;
			switch (beforeAfter)
			{
				case 'B':
					return 'A';
				case 'A':
					return 'B';
			}
			return 'M';
		}
		/// <summary>
		/// Mirrors a middle fraction when the condition holds, for example 0.3 becomes 0.7.
		/// </summary>
		public virtual double invertMiddlePosition(double position, bool condition)
		{
			return condition ? 1d - position : position;
		}
		/// <summary>
		/// Axis 0 is the box width, 1 the depth and 2 the height; any other axis gives 0.
		/// </summary>
		public virtual double sizeForAxis_forView(int axis, IDesigner3DRenderingProtocol view)
		{
			Designer3DGraphic parent = realParentInView(view);
			ThreeDSize size = parent.bounds3D().size();
			switch (axis)
			{
				case 0:
					return size.width();
				case 1:
					return size.depth();
				case 2:
					return size.height();
				default:
					return 0d;
			}
		}
		/// <summary>
		/// Describes the dimension to a 3D view, inside the unit box of the graphic being described.
		/// The line measures xyAxis on the face whose normal is zAxis (faceSign -1 is the low side of
		/// that axis, +1 the high side). Across the face it stands off by the distance from the object,
		/// below the low side for witness position 'B' and beyond the high side for 'A'; 'M' puts it
		/// on the face at that fraction, without witness lines. The label goes where the 2D layout
		/// puts it: before the start, after the end, or at the fraction along the line.
		/// </summary>
		public virtual void describeDimensionInDirection(float faceSign, char face, int zAxis, int xyAxis, IDesigner3DRenderingProtocol view)
		{
			if (!isVisibleForView(view))
				return;
			// The three axis indices sum to 3, so this picks the axis that is neither the face
			// normal nor the measured one.
			int acrossAxis = 3 - zAxis - xyAxis;
			float[] a = new float[3], b = new float[3], extension = new float[3], position = new float[2];
			float length = (float)sizeForAxis_forView(xyAxis, view);
			// Both endpoints lie on the chosen face of the unit box; b runs to 1 along the
			// measured axis, so the line spans the whole box.
			a[zAxis] = b[zAxis] = faceSign > 0 ? 1f : 0f;
			b[xyAxis] = 1f;
			// The stored codes are read directly here, with no orientation flip, unlike the 2D
			// layout.
			switch (_witnessPosition)
			{
				case 'B':
					extension[acrossAxis] = -1f;
					position[1] = (float)_distanceFromObject;
					break;
				case 'A':
					a[acrossAxis] = b[acrossAxis] = extension[acrossAxis] = 1f;
					position[1] = (float)_distanceFromObject;
					break;
				default:
					a[acrossAxis] = b[acrossAxis] = (float)_distanceFromObject;
					extension[acrossAxis] = 1f;
					break;
			}
			// The label position is in the measured axis's real length: the offset is subtracted
			// for 'B', added past the length for 'A', and scaled by the length for 'M'.
			switch (_dimensionPosition)
			{
				case 'B':
					position[0] = (float)-_distanceAlongDimensionLine;
					break;
				case 'A':
					position[0] = length + (float)_distanceAlongDimensionLine;
					break;
				default:
					position[0] = length * (float)_distanceAlongDimensionLine;
					break;
			}
			_description.setVertexA(a, b, extension, position, labelTextForAttribute(correspondingAttribute()), view.selectedItems().isSelected(this));
			_description.setNameTag(this);
			// The current transform is applied before the eye transform.
			_description.transformed(view.currentTransform());
			_description.transformed(view.eyeTransform());
			// Render settings and the pushed object are saved and restored around describe, so the
			// feature colour and object stack are restored when the description is done.
			view.saveRenderSettings();
			view.setFeatureColor(strokeColorInView(view));
			view.pushObject(this);
			((IDesignerDescriptionProtocol)view).describe(_description, true);
			view.popObject();
			view.restoreRenderSettings();
		}
		public void attachToGraphic(DesignerGraphic graphic)
		{
		}
		public void detatchFromGraphic(DesignerGraphic graphic)
		{
		}
		public override bool isDimension()
		{
			return true;
		}
		public bool isHidden()
		{
			return _dFlags.isHidden;
		}
		public void setIsHidden(bool isHidden)
		{
			_dFlags.isHidden = isHidden;
		}
		/// <summary>
		/// Returns the new state, so true means the dimension is now hidden.
		/// </summary>
		public bool toggleHidden()
		{
			_dFlags.isHidden = !_dFlags.isHidden;
			return _dFlags.isHidden;
		}
		public bool dimensionLineIsHorizontal()
		{
			return _dFlags.dimensionLineIsHorizontal;
		}
		public void setDimensionLineIsHorizontal(bool dimensionLineIsHorizontal)
		{
			_dFlags.dimensionLineIsHorizontal = dimensionLineIsHorizontal;
		}
		public bool isDetatchable()
		{
			return _dFlags.isDetatchable;
		}
		public void setIsDetatchable(bool isDetatchable)
		{
			_dFlags.isDetatchable = isDetatchable;
		}
		public int axis()
		{
			return _dFlags.axis;
		}
		public void setAxis(int axis)
		{
			_dFlags.axis = axis;
		}
		public char witnessPosition()
		{
			return _witnessPosition;
		}
		public char dimensionPosition()
		{
			return _dimensionPosition;
		}
		public double distanceFromObject()
		{
			return _distanceFromObject;
		}
		public double distanceAlongDimensionLine()
		{
			return _distanceAlongDimensionLine;
		}
		/// <summary>
		/// Both the name and the key come from the corresponding attribute, which must therefore
		/// exist.
		/// </summary>
		public override NSString name()
		{
			return key();
		}
		public override NSString key()
		{
			return correspondingAttribute().key();
		}
		public void clearDimension()
		{
			this.conditionalRelease(_otherParent);
		}
		public override void dealloc()
		{
			clearDimension();
			_description.release();
			base.dealloc();
		}
		/// <summary>
		/// Sets defaults for a dimension with no face: axis -1, middle label position and half the
		/// preferred distance to the line. The label is marked stale so the first measurement
		/// refreshes it.
		/// </summary>
		public override DesignerNode initWithinDocument(DesignerDocument document)
		{
			if (base.initWithinDocument(document) != null)
			{
				clearDimension();
				_dFlags.axis = -1;
				_distanceFromObject = DesignerPreferences.sharedPreferences().defaultDistanceToDimensionLine() / 2d;
				_dimensionPosition = 'M';
				_dFlags.cachedLabelNeedsUpdating = true;
				_otherParent = null;
				_viewDataCaches = (Vector) Vector.vector().retain();
				_description = (Designer3DDimensionDescription) new Designer3DDimensionDescription().init();
				setDrawsFill(false);
			}
			return this;
		}
		/// <summary>
		/// Faces B and F have a horizontal line only for axis 0, L and R always have one, and any
		/// other face never does.
		/// </summary>
		public static bool dimensionLineIsHorizontalForFace(char face, int axis)
		{
			switch (face)
			{
				case 'B':
				case 'F':
					return axis == 0;
				case 'L':
				case 'R':
					return true;
			}
			return false;
		}
		/// <summary>
		/// Faces B and F give 1, L and R give 0, and every other face gives 2.
		/// </summary>
		public static int indexForFace(char face)
		{
			switch (face)
			{
				case 'B':
				case 'F':
					return 1;
				case 'L':
				case 'R':
					return 0;
			}
			return 2;
		}
		/// <summary>
		/// Combines the axis with the line direction, for example face 'B' with axis 0 gives 1 and
		/// face 'U' with axis 2 gives 4.
		/// </summary>
		public static int indexForFace(char face, int axis)
		{
			return axis * 2 + (dimensionLineIsHorizontalForFace(face, axis) ? 1 : 0);
		}
		/// <summary>
		/// Offsets the single-argument face index by 3, so L/R map to 3, B/F to 4 and other faces
		/// to 5.
		/// </summary>
		public static int indexOfAttributeForDimensionalFace(char face)
		{
			return indexForFace(face) + 3;
		}
		/// <summary>
		/// The middle witness code starts at fraction 0.3 and the middle label code at 0.5;
		/// non-middle codes start at half the preferred distance. _dimensionPosition is read here
		/// as the face-and-index initializer left it.
		/// </summary>
		public NSObject initWithinDocument(DesignerDocument document, char face, char position, int axis)
		{
			if (initWithinDocument(document, face, indexOfAttributeForDimensionalFace(face)) != null)
			{
				double defaultDistance = DesignerPreferences.sharedPreferences().defaultDistanceToDimensionLine() / 2d;
				_dFlags.dimensionLineIsHorizontal = dimensionLineIsHorizontalForFace(face, axis);
				_dFlags.axis = axis;
				_witnessPosition = position;
				_distanceFromObject = _witnessPosition == 'M' ? 0.3 : defaultDistance;
				_distanceAlongDimensionLine = _dimensionPosition == 'M' ? 0.5 : defaultDistance;
			}
			return this;
		}
		public static DesignerDimension dimensionWithinDocument(DesignerDocument document, char face, char position, int axis)
		{
			return (DesignerDimension) new DesignerDimension().initWithinDocument(document, face, position, axis);
		}
		/// <summary>
		/// Changing owner clears registration, so the next labelSizeInView registers the dimension
		/// with the attribute again.
		/// </summary>
		public void setOwningGraphic(DesignerGraphic owningGraphic)
		{
			_parent = owningGraphic;
			_dFlags.unregistered = true;
		}
		public void setOtherOwningGraphic(DesignerGraphic otherOwningGraphic)
		{
			_otherParent = otherOwningGraphic;
			_dFlags.unregistered = true;
		}
		public char dimensionFace()
		{
			return _dimensionFace;
		}
		public void setDimensionFace(char face)
		{
			_dimensionFace = face;
		}
		/// <summary>
		/// Creates the runtime subclass, initialises it for the target document from face, witness
		/// code and axis, then copies the shared state.
		/// </summary>
		public override DesignerGraphic copyIntoDocument(DesignerDocument document)
		{
			DesignerDimension instance = (DesignerDimension) Activator.CreateInstance(GetType());
			DesignerDimension copy = (DesignerDimension) instance.initWithinDocument(document, _face, _witnessPosition, _dFlags.axis);
			copyCommonBitsTo(copy);
			return copy;
		}
		public void copyRotationSpecificBitsFrom(DesignerDimension source)
		{
			_dFlags.isHidden = source.isHidden();
			_dFlags.cachedLabelNeedsUpdating = source.cachedLabelNeedsUpdating();
			_witnessPosition = source.witnessPosition();
			_dimensionPosition = source.dimensionPosition();
			_distanceFromObject = source.distanceFromObject();
			_distanceAlongDimensionLine = source.distanceAlongDimensionLine();
		}
		public override void copyCommonBitsTo(NextStep.NSObject newObject)
		{
			DesignerDimension target = (DesignerDimension) newObject;
			base.copyCommonBitsTo(target);
			target.copyRotationSpecificBitsFrom(this);
			target.setDimensionLineIsHorizontal(_dFlags.dimensionLineIsHorizontal);
			target.setIsDetatchable(_dFlags.isDetatchable);
			target.setAxis(_dFlags.axis);
			target.setFace(_face);
		}
		/// <summary>
		/// Applies a quarter turn: a horizontal line turned clockwise, or a vertical one turned
		/// counterclockwise, flips the witness side; otherwise the label side flips. A middle
		/// fraction is mirrored, for example 0.3 becomes 0.7; an absolute distance is kept.
		/// </summary>
		public void copyAndTweakRotationSpecificBitsFrom(DesignerDimension sourceDimension, bool clockwise)
		{
			copyRotationSpecificBitsFrom(sourceDimension);
			if ((_dFlags.dimensionLineIsHorizontal && clockwise) || (!_dFlags.dimensionLineIsHorizontal && !clockwise))
			{
				_witnessPosition = invertPosition(_witnessPosition);
				if (_witnessPosition == 'M')
					_distanceFromObject = 1d - _distanceFromObject;
			}
			else
			{
				_dimensionPosition = invertPosition(_dimensionPosition);
				if (_dimensionPosition == 'M')
					_distanceAlongDimensionLine = 1d - _distanceAlongDimensionLine;
			}
		}
		/// <summary>
		/// Distances are written with three decimals, so 0.12345 is saved as "0.123". The visible
		/// key holds "NO" when the dimension is hidden.
		/// </summary>
		public override NextStep.NSMutableDictionary propertyListRepresentation()
		{
			NSMutableDictionary dict = base.propertyListRepresentation();
			dict.setObject(NSString.stringWithFormat("{0}", new object[] { _dFlags.axis }), Constants_DI.DesignerAxisKey);
			dict.setObject(NSString.stringWithFormat("{0:f3}", new object[] { _distanceFromObject }), Constants_DI.DesignerDistanceFromObjectKey);
			dict.setObject(NSString.stringWithFormat("{0:f3}", new object[] { _distanceAlongDimensionLine }), Constants_DI.DesignerDistanceAlongDimensionLineKey);
			dict.setObject(positionStringFrom(_witnessPosition), Constants_DI.DesignerWitnessPositionKey);
			dict.setObject(positionStringFrom(_dimensionPosition), Constants_DI.DesignerDimensionPositionKey);
			dict.setObject((NSString) (_dFlags.isHidden ? "NO" : "YES"), Constants_DI.DesignerVisibileKey);
			return dict;
		}
		/// <summary>
		/// Every key is optional and a missing one keeps the current value. The attribute index and
		/// line direction are then recomputed from face and axis rather than read.
		/// </summary>
		public override NextStep.NSObject initFromPropertyListRepresentation(NextStep.NSMutableDictionary dict, DesignerDocument document)
		{
			if (base.initFromPropertyListRepresentation(dict, document) != null)
			{
				NSDictionary source = dict;
				NSString value;
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerAxisKey)) != null)
					_dFlags.axis = value.intValue();
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerVisibileKey)) != null)
					_dFlags.isHidden = value.isEqualToString((NSString) "NO");
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerWitnessPositionKey)) != null)
					_witnessPosition = (char) convertToPosition(value);
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerDimensionPositionKey)) != null)
					_dimensionPosition = (char) convertToPosition(value);
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerDistanceFromObjectKey)) != null)
					_distanceFromObject = value.doubleValue();
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerDistanceAlongDimensionLineKey)) != null)
					_distanceAlongDimensionLine = value.doubleValue();
				_indexOfAttribute = indexOfAttributeForDimensionalFace(_face);
				_dFlags.dimensionLineIsHorizontal = dimensionLineIsHorizontalForFace(_face, _dFlags.axis);
				// A middle fraction outside 0..1 is treated as an absolute offset before the line,
				// for example 'M' with 1.4 becomes 'B' with 1.4.
				if ((_distanceAlongDimensionLine < 0d || _distanceAlongDimensionLine > 1d) && _dimensionPosition == 'M')
					_dimensionPosition = 'B';
			}
			return this;
		}
		/// <summary>
		/// Reads the current keys first, then the two Pre13 keys, and sets axis and face from the
		/// index. Indices 0-3 give axis 2, 4-7 axis 0 and 8-11 axis 1; any other index leaves the
		/// values read from the dictionary.
		/// </summary>
		public NSObject initFrom_Pre_1_3_PropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document, int index)
		{
			if (initFromPropertyListRepresentation(dict, document) != null)
			{
				NSDictionary source = dict;
				NSString value;
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerPre13DistanceFromObjectKey)) != null)
					_distanceFromObject = value.doubleValue();
				if ((value = (NSString) source.objectForKey(Constants_DI.DesignerPre13DimensionPositionKey)) != null)
					_dimensionPosition = (char) convertToPosition(value);
				switch (index)
				{
					case 0:
						_dFlags.axis = 2;
						_face = 'F';
						break;
					case 1:
						_dFlags.axis = 2;
						_face = 'L';
						break;
					case 2:
						_dFlags.axis = 2;
						_face = 'F';
						break;
					case 3:
						_dFlags.axis = 2;
						_face = 'L';
						break;
					case 4:
						_dFlags.axis = 0;
						_face = 'U';
						break;
					case 5:
						_dFlags.axis = 0;
						_face = 'F';
						break;
					case 6:
						_dFlags.axis = 0;
						_face = 'U';
						break;
					case 7:
						_dFlags.axis = 0;
						_face = 'F';
						break;
					case 8:
						_dFlags.axis = 1;
						_face = 'U';
						break;
					case 9:
						_dFlags.axis = 1;
						_face = 'L';
						break;
					case 10:
						_dFlags.axis = 1;
						_face = 'U';
						break;
					case 11:
						_dFlags.axis = 1;
						_face = 'L';
						break;
				}
				// Recomputed after the switch, because face and axis may have changed.
				_indexOfAttribute = indexOfAttributeForDimensionalFace(_face);
				_dFlags.dimensionLineIsHorizontal = dimensionLineIsHorizontalForFace(_face, _dFlags.axis);
			}
			return this;
		}
		protected double[] _freeEndpoint = new double[3];
		public DesignerDimension()
		{
		}
	}
}
