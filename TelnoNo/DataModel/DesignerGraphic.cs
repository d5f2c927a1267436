/*
 * Holds the shared model behaviour of a drawable designer object: fill and stroke colours, display
 * flags, a name, and authored attributes kept both as an ordered array and as a key-indexed
 * dictionary. Most setters compare against the current value, register the old value with the undo
 * manager of each interested document in _documents, then call didChange, which invalidates the
 * graphic and posts a change notification. 2D geometry is read through per-view caches that are
 * refilled from authoritative2DBoundsInView when flagged stale, and resizing works through nine
 * numbered knobs laid out like a keypad. Objects are saved with propertyListRepresentation, read
 * back with unflattenGraphic and initFromPropertyListRepresentation, and copied with
 * copyIntoDocument. initWithinDocument must run before any other call, because it creates the
 * collections, parser and snap object that the rest of the class dereferences.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	using Definitions = NextStep.Definitions;
	using DPRect = NextStep.Definitions.DPRect;
	using DPPoint = NextStep.Definitions.DPPoint;
	using DPSize = NextStep.Definitions.DPSize;
	using NSSize = NextStep.Definitions.NSSize;


	using Autoreleaser = System.Object;
	using BezierInfoElement = System.Object;
	using String = System.String;
    using System;

    /// <summary>
    /// Many members here are hooks whose base versions return null, zero rectangles, false or
    /// nothing, such as bounds3D, dimensions, components, updateQualifier and the drawing methods.
    /// Callers such as moveBy3D, computeFollowerOrientation, graphicForName and
    /// persistentArrayForDimensions therefore work only on subclasses that override the hooks they
    /// use.
    /// </summary>
    public class DesignerGraphic : DesignerNode
	{
		/// <summary>
		/// Built around this graphic in initWithinDocument. applyParserTo simply forwards to it.
		/// </summary>
		protected DesignerParser _parser;
		/// <summary>
		/// The repeat this one was copied from. Only initWithRepeater sets it.
		/// </summary>
		protected DesignerGraphic _firstRepeat;
		/// <summary>
		/// Built in initWithinDocument with initForGraphic(this) and returned by snapObject.
		/// </summary>
		protected DesignerSnapObject _snapObject;
		/// <summary>
		/// Linked graphic for a follower. processGraphicPath sets it only while it is still null,
		/// and propertyListRepresentationForFollower saves its qualified name.
		/// </summary>
		protected DesignerGraphic _graphic;
		/// <summary>
		/// Authored attributes in insertion order. addAuthoredAttribute sets each attribute's
		/// identifier to its position at insertion.
		/// </summary>
		protected NSMutableArray _authoredAttributes;
		/// <summary>
		/// Key-to-attribute map used by attributeForName and typeAheadMatch. Attributes with a null
		/// key appear only in the array.
		/// </summary>
		protected NSMutableDictionary _attributesDictionary;
		protected Vector _resizeHandles;
		/// <summary>
		/// Per-view caches indexed by the view identifier. cacheForView fills the slots lazily.
		/// </summary>
		protected Vector _viewDataCaches;
		/// <summary>
		/// Non-null only for repeats. setupIndices fills it with three index attributes, and
		/// isRepeat tests it.
		/// </summary>
		public ThreeDSize _indices;
		protected NSColor _fillColor;
		protected NSColor _strokeColor;
		protected NSSize _cachedLabelSize;
		protected double _lineWidth;
		protected double _opacity;
		/// <summary>
		/// Holds the rotating flag read and written by needsRotating and setNeedsRotating.
		/// </summary>
		protected Definitions.__graphicNeeds _graphicNeeds;
		/// <summary>
		/// Holds the visibility, fill, stroke, selectability, deleteability, name display,
		/// smart-attribute and orientation settings, plus the knob last used by
		/// resize2DBoundsInView.
		/// </summary>
		protected Definitions.__graphicFlags _graphicFlags;

		public virtual void logWithReason(NSString reason)
		{
			// Appends the key and the name after the caller's reason, so a reason "moved" is
			// logged as "moved", then the key, then the name.
			reason = NSString.stringWithFormat("{0} {1} {2}", reason, this.key(), this.name());
			base.logWithReason(reason);
		}

		public virtual void logWithReason(NSString reason, IDesignerRenderingProtocol view)
		{
			// Goes through the cached bounds, so logging can trigger a recompute when the cache
			// for that view is stale.
			DPRect bounds2D = this.bounds2DInView(view);
			this.logWithReason((string)reason, bounds2D);
		}

		public virtual void log2DBoundsWithReason(NSString reason)
		{
			// Logs against whichever view the shared inspector controller currently reports as
			// relevant.
			IDesignerRenderingProtocol view = DesignerInspectorController.sharedInspectorController().relevantView();
			this.logWithReason(reason, view);
		}

		private static System.Object initialize()
		{
			// Runs through the static field initializer at the bottom of the class. The flag keeps
			// the shared cursor from being built twice if another graphic class has already done
			// it.
			if (!Constants_DI.GraphicsClassInitialized)
			{
				Constants_DI.GraphicsClassInitialized = true;
				NSImage oldCross = NSImage.imageNamed((NSString)"Cross");
				NSSize oldCrossSize = oldCross.size();
                Constants_DI.CrosshairCursor = new NSCursor();
                // Places the hotspot at 44% of each image dimension, so a 20 × 20 image gets its
                // hotspot at (8.8, 8.8).
                Constants_DI.CrosshairCursor.initWithImage(oldCross, Methods_NS.NSMakePoint(oldCrossSize.width * 0.44, oldCrossSize.height * 0.44));
            }
			// Returns null only so the call can serve as a static field initializer.
			return null;
		}

		public static NSCursor creationCursorConstrained(bool constrained)
		{
			// Hands back the shared crosshair built in initialize for both values of constrained.
			return Constants_DI.CrosshairCursor;
		}

		public virtual void setupResizeHandles()
		{
			// Builds ten handles numbered 0 to 9 and stores each at its own number, so a handle's
			// number equals its index in _resizeHandles. Each handle gets this graphic as parent
			// without recursion.
			for (int index = 0; index < 10; index++)
			{
				DesignerResizeHandle resizeHandle = (DesignerResizeHandle)DesignerResizeHandle.newForHandleNumber(index);
				resizeHandle.setParent(this, false);
				this._resizeHandles.setObject(resizeHandle, index);
			}
		}

		public virtual bool setStrokeColor(NSColor strokeColor, bool affectsUndo)
		{
			// When the parent is a repeater that allows propagation, the change goes to every
			// repeat through the repeater instead of being stored here.
			DesignerNode parent = this._parent;
			DesignerRepeater repeater = default;
			if (parent != null && parent.isRepeater())
			{
				repeater = (DesignerRepeater)parent;
			}
			// The old colour is captured before anything changes so the undo invocation can
			// restore it.
			NSColor oldStrokeColor = this._strokeColor != null ? (NSColor)(this._strokeColor.retain()) : null;
			bool couldSet = false;
			if (repeater != null && repeater.okayToPropagateChange())
			{
				// The result then depends only on whether the repeater could apply the selector,
				// and this graphic's own field is not touched on this path.
				couldSet = repeater.applySelectorToRepeats(new SEL("setStrokeColor:"), strokeColor);
			}
			else
			{
				// A null colour is still stored, but couldSet becomes false, so no undo is
				// registered and no change notification is posted.
				this._strokeColor = strokeColor;
				couldSet = this._strokeColor != null;
			}
			if (couldSet)
			{
				// Callers that copy or load state, such as copyCommonBitsTo and
				// initFromPropertyListRepresentation, pass false so those changes stay out of the
				// undo history.
				if (affectsUndo)
				{
					this.document().undoManager().prepareWithInvocationTarget_Manual(this, new SEL("setStrokeColor:"), oldStrokeColor);
				}
				// Runs only after a successful set. It invalidates the graphic and posts
				// DesignerGraphicDidChange.
				this.didChange();
			}
			return couldSet;
		}

		public virtual bool setStrokeColor(NSColor strokeColor)
		{
			// The single-argument form always records undo.
			return this.setStrokeColor(strokeColor, true);
		}

		public virtual bool setFillColor(NSColor fillColor, bool affectsUndo)
		{
			// Same repeater, undo and notification flow as setStrokeColor, applied to the fill
			// colour and the setFillColor: selector.
			DesignerNode parent = this._parent;
			DesignerRepeater repeater = default;
			if (parent != null && parent.isRepeater())
			{
				repeater = (DesignerRepeater)parent;
			}
			// Captured before the change so undo can restore the previous fill.
			NSColor oldFillColor = this._fillColor != null ? (NSColor)(this._fillColor.retain()) : null;
			bool couldSet = false;
			if (repeater != null && repeater.okayToPropagateChange())
			{
				couldSet = repeater.applySelectorToRepeats(new SEL("setFillColor:"), fillColor);
			}
			else
			{
				this._fillColor = fillColor;
				// Passing null clears the fill and returns false, without undo or notification.
				couldSet = this._fillColor != null;
			}
			if (couldSet)
			{
				if (affectsUndo)
				{
					this.document().undoManager().prepareWithInvocationTarget_Manual(this, new SEL("setFillColor:"), oldFillColor);
				}
				this.didChange();
			}
			return couldSet;
		}

		public virtual bool setFillColor(NSColor fillColor)
		{
			// The single-argument form always records undo.
			return this.setFillColor(fillColor, true);
		}

		/// <summary>
		/// Releases the collections, colours, snap object, interested documents, indices and parser
		/// this object holds before the base class tears down.
		/// </summary>
		public override void dealloc()
		{
			if (this._attributesDictionary != null)
			{
				this._attributesDictionary.release();
			}
			if (this._authoredAttributes != null)
			{
				this._authoredAttributes.release();
			}
			if (this._viewDataCaches != null)
			{
				this._viewDataCaches.release();
			}
			if (this._strokeColor != null)
			{
				this._strokeColor.release();
			}
			if (this._snapObject != null)
			{
				this._snapObject.release();
			}
			if (this._documents != null)
			{
				this._documents.release();
			}
			if (this._fillColor != null)
			{
				this._fillColor.release();
			}
			if (this._indices != null)
			{
				this._indices.release();
			}
			if (this._parser != null)
			{
				this._parser.release();
			}
			// The base dealloc runs last, after this class has released its own fields.
			base.dealloc();
		}

		/// <summary>
		/// Field initializer for the interested-documents list. initWithinDocument replaces it with
		/// a fresh array.
		/// </summary>
		protected NSMutableArray _documents = new NSMutableArray();

		public DesignerGraphic()
        {
        }

		public override DesignerNode initWithinDocument(DesignerDocument document)
		{
			// The graphic is configured only when the base initialization succeeds. Otherwise this
			// is returned without the collections being set up.
			if (base.initWithinDocument(document) != null)
			{
				this._attributesDictionary = NSMutableDictionary.dictionary();
				this._authoredAttributes = NSMutableArray.array();
				this._viewDataCaches = Vector.vector();
				// Capacity 10 matches the ten handles created by setupResizeHandles at the end of
				// this block.
				this._resizeHandles = Vector.vectorWithCapacity(10);
				// Default appearance is a black stroke and a white fill, a 0.5 line width, full
				// opacity and follower orientation 'F'.
				this._strokeColor = NSColor.blackColor();
				this._snapObject = (DesignerSnapObject)(new DesignerSnapObject().initForGraphic(this));
				this._documents = NSMutableArray.array();
				this._fillColor = NSColor.whiteColor();
				this._indices = null;
				this._parser = (DesignerParser)new DesignerParser().initWithGraphic(this);
				// _documents is still empty here, so these flag setters register no undo. Each one
				// that actually changes a flag still calls didChange.
				this.setDrawsFill(true);
				this.setIsVisible(true);
				this.setShowsName(true);
				this.setDrawsStroke(true);
				this.setIsSelectable(true);
				this.setIsDeleteable(true);
				this.setShowsDimensions(true);
				this.setAppearsOnlyInCuttingDiagrams(false);
				// With a positive width, setStrokeLineWidth keeps stroking on. A width of 0 would
				// switch drawsStroke off.
				this.setStrokeLineWidth(0.5);
				this.setOpacity(1.0);
				this.setFollowerOrientation('F');
				this.setNeedsRotating(false);
				// Must come after _resizeHandles is created above, because each handle is stored
				// into that vector.
				this.setupResizeHandles();
				this.setName(Constants_NS.EmptyString.mutableCopy());
				// These two flags are written directly, so they produce no undo entry and no
				// change notification.
				this._graphicFlags.manipulating2DBounds = false;
				this._graphicFlags.containsSmartAttributes = false;
			}
			return this;
		}

		/// <summary>
		/// Replaces this graphic's authored attributes with copies of the given ones, in the same
		/// order.
		/// </summary>
		public virtual void copyAuthoredAttributes(NSMutableArray authoredAttributes)
		{
			bool resolvedAll = true;
			int count = authoredAttributes.count();
			bool anyUnresolved = false;
			// The list is cleared first so the result mirrors the source exactly, rather than
			// appending to existing entries.
			this._authoredAttributes.removeAllObjects();
			for (int index = 0;index < count;index++)
			{
				DesignerAttribute attribute = (DesignerAttribute)authoredAttributes.objectAtIndex(index);
				DesignerAttribute copiedAttribute = (DesignerAttribute)attribute.copy();
				this._authoredAttributes.insertObject(copiedAttribute, index);
				// Editability and identifier are set explicitly on each copy after copy() is
				// called.
				copiedAttribute.setKeyEditable(attribute.isKeyEditable());
				copiedAttribute.setIdentifier(attribute.identifier());
			}
			count = 10;
			while (anyUnresolved && count-- > 0)
			{
				int j = this._authoredAttributes.count();
				anyUnresolved = false;
				while (j-- > 0)
				{
					DesignerAttribute attribute = (DesignerAttribute)this._authoredAttributes.objectAtIndex(j);
					if (attribute.isUnresolved())
					{
						attribute.reparse();
						if (attribute.isUnresolved())
						{
							anyUnresolved |= resolvedAll;
						}
					}
				}
			}
		}

		public virtual void copyAttributesToAttributesDictionary()
		{
			// Refreshes the dictionary from the array without removing stale entries. Iteration
			// runs from the end, so with duplicate keys the earliest attribute is written last and
			// wins: if attributes at 0 and 2 share key W, the dictionary keeps attribute 0.
			int index = this._authoredAttributes.count();
			while (index-- > 0)
			{
				DesignerAttribute attribute = (DesignerAttribute)this._authoredAttributes.objectAtIndex(index);
				this._attributesDictionary.setObject(attribute, attribute.key());
			}
		}

		public override void copyCommonBitsTo(NSObject newObject)
		{
			// The target must be a DesignerGraphic. Colours are copied with affectsUndo false so
			// copying adds no undo entries.
			DesignerGraphic graphic = (DesignerGraphic)newObject;
			graphic.setOpacity(this.opacity());
			graphic.setShowsName(this.showsName());
			graphic.setDrawsFill(this.drawsFill());
			graphic.setFillColor(this.fillColor(), false);
			graphic.setNeedsRotating(this.needsRotating());
			graphic.setIsVisible(this.isVisible());
			graphic.setIdentifier(this.identifier());
			graphic.setObjectValue(this.objectValue());
			graphic.setStrokeColor(this.strokeColor(), false);
			graphic.setIsSelectable(this.isSelectable());
			graphic.setIsDeleteable(this.isDeleteable());
			graphic.setStrokeLineWidth(this.strokeLineWidth());
			graphic.setDrawsStroke(this.drawsStroke());
			graphic.setContainsSmartAttributes(this.containsSmartAttributes());
			// Attributes are copied before the dictionary is rebuilt, because the dictionary is
			// filled from the new copies, not from this graphic's originals.
			graphic.copyAuthoredAttributes(this.authoredAttributes());
			graphic.copyAttributesToAttributesDictionary();
		}

		public virtual DesignerGraphic copyIntoDocument(DesignerDocument document)
		{
			// Creating the runtime type means a subclass copies as itself. This needs a public
			// parameterless constructor on that type.
			DesignerGraphic copy = (DesignerGraphic)Activator.CreateInstance(this.GetType());
            copy.init();
			// The order init, then initWithinDocument, then copyCommonBitsTo gives the copy its
			// default collections before the source's settings are laid over them.
			DesignerGraphic copiedCopy = (DesignerGraphic)copy.initWithinDocument(document);
			this.copyCommonBitsTo(copiedCopy);
			return copiedCopy;
		}

		public virtual NSObject copyWithZone(NSZone zone)
		{ // NSCopying
			// The zone argument plays no part. The copy goes into the same document as this
			// graphic.
			return this.copyIntoDocument(this.document());
		}

		public static NSMutableDictionary flattenGraphic(DesignerGraphic graphic)
		{
			// A null graphic flattens to null.
			return graphic != null ? graphic.propertyListRepresentation() : null;
		}

		public static DesignerGraphic unflattenGraphic(NSMutableDictionary dict, DesignerDocument document)
		{
			NSString classname = dict != null ? (NSString)(dict.objectForKey(Constants_DI.DesignerClassKey)) : NSObject.ns("");
			DesignerGraphic graphic = null;
			// Saved class name File is loaded as a SmartObject.
			if (classname.isEqual(NSObject.ns("File")))
			{
				classname = (NSString)("SmartObject");
			}
            // The class is found by reflection in this namespace with the preamble prepended, so
            // saved class name Box looks up TelnoNo.DataModel plus the preamble plus Box. A name
            // with no matching class yields a null result.
            Type dynamicClass = Type.GetType("TelnoNo.DataModel." + Constants_DI.DesignerPreambleKey.stringByAppendingString(classname));

			if ((dynamicClass != null) && dynamicClass.IsClass)
			{
				graphic = (DesignerGraphic)Activator.CreateInstance(dynamicClass);
				// Defaults are set up before the property list is applied, so any key missing from
				// the dictionary keeps its default value.
				graphic.initWithinDocument(document);
				graphic.initFromPropertyListRepresentation(dict, document);
			}
			return graphic;
		}

		public static NSMutableDictionary persistentDictionaryForAttributes(NSArray authoredAttributes)
		{
			// Builds a key-to-plist map of the attributes. Null entries in the array are skipped.
			NSMutableDictionary persistentDictionary = NSMutableDictionary.dictionary();
			int index = 0;
			int count = authoredAttributes.count();
			while (index < count)
			{
				DesignerAttribute attribute = (DesignerAttribute)authoredAttributes.objectAtIndex(index);
				if (attribute != null)
				{
                    // A null key raises IgnoreSpecialException instead of storing a nullable key.
                    if (attribute.key() == null)
                    {
                        throw new Definitions.IgnoreSpecialException("DesignerGraphic.persistentDictionaryForAttributes is trying to add a null key to a dictionary.  Same thing happens on the Mac and the error bubbles up the stack and is ignored.");
                    }
					// When two attributes share a key, the later one in the array overwrites the
					// earlier.
					persistentDictionary.setObject(attribute.propertyListRepresentation(), attribute.key());
				}
				++index;
			}
			return persistentDictionary;
		}

		public virtual void initAuthoredAttributesFromDictionary(NSDictionary dict)
		{

			// Each key/value pair becomes a new attribute with an editable key.
			// addAuthoredAttribute then appends it and gives it an identifier equal to its
			// position.
			NSEnumerator it = dict.keyEnumerator();
			NSString key;
            DesignerAttribute attribute = null;

            while ((key = (NSString)it.nextObject()) != null)
			{
                attribute = (DesignerAttribute)new DesignerAttribute().init();
                attribute.initFromPropertyListRepresentation((NSString)dict.objectForKey(key), (NSString)key);
				attribute.setKeyEditable(true);
				this.addAuthoredAttribute(attribute);
			}
		}

		public override NSString description()
		{
			// Describes the graphic as its saved property list.
			return this.propertyListRepresentation().description();
		}

		public override NSMutableDictionary propertyListRepresentation()
		{
			// Booleans are saved as YES or NO strings. initFromPropertyListRepresentation reads
			// them back by exact comparison with YES.
			NSMutableDictionary dict = NSMutableDictionary.dictionary();
			if (this.objectValue() != null)
			{
				dict.setObject(this.objectValue(), Constants_DI.DesignerGraphicNameKey);
			}
			dict.setObject(this.isVisible() ? "YES" : "NO", Constants_DI.DesignerVisibilityKey);
			dict.setObject(this.showsName() ? "YES" : "NO", Constants_DI.DesignerShowsNameKey);
			dict.setObject(this.drawsFill() ? "YES" : "NO", Constants_DI.DesignerFillKey);
			dict.setObject(this.drawsStroke() ? "YES" : "NO", Constants_DI.DesignerStrokeKey);
			dict.setObject(this.isSelectable() ? "YES" : "NO", Constants_DI.DesignerSelectabilityKey);
			dict.setObject(this.isDeleteable() ? "YES" : "NO", Constants_DI.DesignerDeleteabilityKey);
			dict.setObject(this.showsDimensions() ? "YES" : "NO", Constants_DI.DesignerShowsDimensionsKey);
			dict.setObject(this.containsSmartAttributes() ? "YES" : "NO", Constants_DI.DesignerContainsSmartAttributesKey);
			// Line width is saved to two decimals and opacity to four, so width 0.5 becomes "0.50"
			// and opacity 1 becomes "1.0000". Digits beyond those are lost on a save and reload.
			dict.setObject(NSString.stringWithFormat("{0:f2}", this.strokeLineWidth()), Constants_DI.DesignerStrokeLineWidthKey);
			dict.setObject(NSString.stringWithFormat("{0:f4}", this.opacity()), Constants_DI.DesignerOpacityKey);
			// The short class name is what unflattenGraphic later turns back into a type.
			dict.setObject(DesignerNode.shortClassName(this.class_), Constants_DI.DesignerClassKey);
			if (this.fillColor() != null)
			{
				dict.setObject(DesignerColor.propertyListRepresentation(this.fillColor()), Constants_DI.DesignerFillColorKey);
			}
			if (this.strokeColor() != null)
			{
				dict.setObject(DesignerColor.propertyListRepresentation(this.strokeColor()), Constants_DI.DesignerStrokeColorKey);
			}
			// The attributes key is written only when there is at least one authored attribute.
			if (this._authoredAttributes.count() != 0)
			{
				dict.setObject(persistentDictionaryForAttributes(this._authoredAttributes), Constants_DI.DesignerAttributesKey);
			}
			return dict;
		}

		public virtual NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
		{
			NSObject obj = null;
			// The stored name is a mutable copy of the saved string.
			obj = (NSString)dict.objectForKey(Constants_DI.DesignerGraphicNameKey);
			if (obj != null)
			{
				this.setObjectValue((NSString)((NSString)obj).mutableCopy());
			}
			// Attributes are read before the flags. Every key is optional, and a missing key
			// leaves the value set by initWithinDocument.
			obj = dict.objectForKey(Constants_DI.DesignerAttributesKey);
			if (obj != null)
			{
				this.initAuthoredAttributesFromDictionary((NSDictionary)obj);
			}
			obj = dict.objectForKey(Constants_DI.DesignerOpacityKey);
			if (obj != null)
			{
				this.setOpacity(((NSString)obj).doubleValue());
			}
			obj = dict.objectForKey(Constants_DI.DesignerStrokeLineWidthKey);
			if (obj != null)
			{
				this.setStrokeLineWidth(((NSString)obj).doubleValue());
			}
			obj = dict.objectForKey(Constants_DI.DesignerContainsSmartAttributesKey);
			if (obj != null)
			{
				// Any string other than exactly YES counts as false.
				this.setContainsSmartAttributes(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerShowsDimensionsKey);
			if (obj != null)
			{
				this.setShowsDimensions(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerSelectabilityKey);
			if (obj != null)
			{
				this.setIsSelectable(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerStrokeKey);
			if (obj != null)
			{
				this.setDrawsStroke(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerVisibilityKey);
			if (obj != null)
			{
				this.setIsVisible(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerShowsNameKey);
			if (obj != null)
			{
				this.setShowsName(((NSString)obj).isEqualToString("YES"));
			}
			obj = dict.objectForKey(Constants_DI.DesignerFillKey);
			if (obj != null)
			{
				this.setDrawsFill(((NSString)obj).isEqualToString("YES"));
			}
			// Deleteability is read from the current key first and then from two older keys, using
			// the first one present.
			if ((obj = dict.objectForKey(Constants_DI.DesignerDeleteabilityKey)) != null)
			{
				this.setIsDeleteable(((NSString)obj).isEqualToString("YES"));
			}
			else if ((obj = dict.objectForKey(Constants_DI.DesignerOldDeleteabilityKey)) != null)
			{
				this.setIsDeleteable(((NSString)obj).isEqualToString("YES"));
			}
			else if ((obj = dict.objectForKey(Constants_DI.DesignerOlderDeleteabilityKey)) != null)
			{
				this.setIsDeleteable(((NSString)obj).isEqualToString("YES"));
			}
			if ((obj = dict.objectForKey(Constants_DI.DesignerFillColorKey)) != null)
			{
				// Colours go through DesignerColor. A dictionary that doesn't yield a colour is
				// ignored, and a valid one is applied without undo.
				obj = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)obj);
				if (obj != null)
				{
					this.setFillColor((NSColor)obj, false);
				}
			}
			if ((obj = dict.objectForKey(Constants_DI.DesignerStrokeColorKey)) != null)
			{
				obj = DesignerColor.colorFromPropertyListRepresentation((NSDictionary)obj);
				if (obj != null)
				{
					this.setStrokeColor((NSColor)obj, false);
				}
			}
			return this;
		}

		public virtual NSMutableArray persistentArrayForDimensions()
		{
			// Expects dimensions() to return at least six entries, reads entries 0 to 5, and skips
			// null entries.
			NSMutableArray persistentDimensions = NSMutableArray.array();
			for (int index = 0; index < 6; index++)
			{
				DesignerDimension dimension = (DesignerDimension)this.dimensions().objectAtIndex(index);
				if (dimension != null)
				{
					persistentDimensions.addObject(dimension.propertyListRepresentation());
				}
			}
			return persistentDimensions;
		}

		public virtual NSMutableDictionary simplifiedPropertyListRepresentation()
		{
			// The base class has no simplified form.
			return null;
		}

		public virtual NSMutableDictionary propertyListRepresentationForFollower()
		{
			NSMutableDictionary rep = NSMutableDictionary.dictionary();
			// Records what a follower needs to be rebuilt: its class, rotation, 3D bounds,
			// orientation, container path, linked graphic path and dimensions.
			rep.setObject(DesignerNode.shortClassName(this.class_), Constants_DI.DesignerClassKey);
			rep.setObject(this.needsRotating() ? "YES" : "NO", Constants_DI.DesignerRotatedKey);
			rep.setObject(this.bounds3D().propertyListRepresentation(), Constants_DI.Designer3DBoundsKey);
			rep.setObject(DesignerGeometry.stringFromOrientation(this.followerOrientation()), Constants_DI.DesignerFollowerOrientationKey);
			// A path is written only for a non-document parent, which is cast to DesignerGraphic
			// for its qualified name.
			if (this.parent() != null && !this.parent().isDocument())
			{
				rep.setObject(((DesignerGraphic)this.parent()).fullyQualifiedName(), Constants_DI.DesignerPathKey);
			}
			if (this._graphic != null)
			{
				rep.setObject(this._graphic.fullyQualifiedName(), Constants_DI.DesignerGraphicPathKey);
			}
			// Dimensions are written only when the subclass supplies them and at least one
			// survives the null filter.
			if (this.dimensions() != null)
			{
				NSArray dimensions = this.persistentArrayForDimensions();
				if (dimensions.count() != 0)
				{
					rep.setObject(dimensions, Constants_DI.DesignerDimensionsKey);
				}
			}
			return rep;
		}

		public virtual void processPathsFromDictionary(NSDictionary dict, DesignerDocument document)
		{
		}

		public virtual void processPath(NSString path, DesignerDocument document)
		{
			// Looks the path up inside the document's cutting list and moves this graphic from the
			// cutting list into the group found there.
			DesignerGroup group = document.documentData().cuttingList();
			DesignerNode graphic = group.graphicForPath(path);
			if (graphic != null && graphic.isGroup())
			{
				// The extra retain keeps this graphic alive between its removal from the old group
				// and its addition to the new parent.
				this.retain();
				group.removeGraphic(this);
				((DesignerGroup)graphic).addGraphicAndUpdateParseTreesForNewParent(this);
				this.release();
			}
		}

		public virtual void processGraphicPath(NSString path, DesignerDocument document)
		{
			DesignerGroup group = document.documentData().documentObject();
			DesignerGraphic graphic = group.graphicForPath(path);
			// Only the first link sticks. This object is cast to DesignerFollower, so it must be
			// one.
			if (graphic != null && this.graphic() == null)
			{
				graphic.setFollower((DesignerFollower)this);
				this.setGraphic(graphic);
			}
		}

		public virtual void updateFollowerFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
		{
			NSObject obj = null;
			if ((obj = dict.objectForKey(Constants_DI.DesignerRotatedKey)) != null)
			{
				this.setNeedsRotating(((NSString)obj).isEqualToString("YES"));
			}
			// Orientation is read from the current key, or else from the older face key.
			if ((obj = dict.objectForKey(Constants_DI.DesignerFollowerOrientationKey)) != null || (obj = dict.objectForKey(Constants_DI.DesignerOldFollowerFaceKey)) != null)
			{
				this.setFollowerOrientation(DesignerGeometry.orientationFromString((NSString)obj));
			}
			// Flags are applied before the path links, because processPath can move the graphic to
			// a new parent.
			if ((obj = dict.objectForKey(Constants_DI.DesignerPathKey)) != null)
			{
				this.processPath((NSString)obj, document);
			}
			if ((obj = dict.objectForKey(Constants_DI.DesignerGraphicPathKey)) != null)
			{
				this.processGraphicPath((NSString)obj, document);
			}
		}

		public virtual NSArray documents()
		{
			return this._documents;
		}

		/// <summary>
		/// Adds every document of the group. addInterestedDocument skips any that are already
		/// present.
		/// </summary>
		public virtual void addDocumentsFromGroup(DesignerGroup group)
		{
			NSArray groupDocuments = group.documents();
			int count = groupDocuments.count();
			while (count-- > 0)
			{
				this.addInterestedDocument((DesignerDocument)groupDocuments.objectAtIndex(count));
			}
		}

		public virtual bool hasInterestOfDocument(DesignerDocument document)
		{
			// Matches by identity. The code treats Int32.MaxValue from the lookup as not found.
			return !(this._documents.indexOfObjectIdenticalTo(document) == System.Int32.MaxValue);
		}

		public virtual bool addInterestedDocument(DesignerDocument document)
		{
            // Returns true only when the document was newly added, so a second call with the same
            // document returns false.
            bool amNew = !this.hasInterestOfDocument(document);
			if (amNew)
			{
				this._documents.addObject(document);
			}
            return amNew;
		}

		public virtual void removeInterestedDocument(DesignerDocument document)
		{
			// Removes by identity. A document that isn't in the list is ignored.
			int index = this._documents.indexOfObjectIdenticalTo(document);
			if (index != System.Int32.MaxValue)
			{
				this._documents.removeObjectAtIndex(index);
			}
		}

		public virtual NSMutableArray authoredAttributes()
		{
			// Returns the live array. Changing it directly bypasses the identifier and dictionary
			// updates done by addAuthoredAttribute.
			return this._authoredAttributes;
		}

		public virtual NSMutableDictionary attributesDictionary()
		{
			return this._attributesDictionary;
		}

		/// <summary>
		/// Appends the attribute. A null attribute is ignored.
		/// </summary>
		public virtual void addAuthoredAttribute(DesignerAttribute attribute)
		{
			if (attribute != null)
			{
				NSString key = attribute.key();
				int index = this._authoredAttributes.count();

				if (key != null)
				{
					// A key already in the dictionary is replaced, while the array keeps both
					// attributes.
					this._attributesDictionary.setObject(attribute, key);
				}
				this._authoredAttributes.insertObject(attribute, index);
				// Identifier equals the position at insertion, so the third attribute gets 2.
				// Later removals don't renumber the rest.
				attribute.setIdentifier(index);
			}
		}

		public virtual DesignerAttribute authoredAttributeForName(NSString name)
		{
			// Scans from the end with a case-sensitive match, so the last attribute with a
			// matching key is returned.
			int count = this._authoredAttributes.count();
			while (count-- > 0)
			{
				DesignerAttribute attribute = (DesignerAttribute)this._authoredAttributes.objectAtIndex(count);
				NSString key = attribute.key();
				if (key != null && key.isEqualToString(name))
				{
					return attribute;
				}
			}
			return null;
		}

		public virtual bool containsAuthoredAttributeNamed(NSString name)
		{
			return this.authoredAttributeForName(name) != null;
		}

		public virtual void fromDictionaryRemoveAtributeForKey(NSString key)
		{
			// Touches only the dictionary. The authored array is left unchanged.
			this._attributesDictionary.removeObjectForKey(key);
		}

		public virtual void toDictionaryAddAtribute(DesignerAttribute attribute, NSString key)
		{
			// Touches only the dictionary. The authored array is left unchanged.
			this._attributesDictionary.setObject(attribute, key);
		}

		public virtual void replaceAuthoredAttribute(DesignerAttribute attribute, DesignerAttribute other)
		{
			// The dependents list is read before the swap so the replacement can inherit them.
			NSArray dependents = attribute.dependentAttributes();
			NSString key = attribute.key();
			// The attribute must already be in the authored list, because its index is used for
			// the replacement.
			int index = this.indexOfAuthoredAttribute(attribute);
			this._authoredAttributes.replaceObjectAtIndex(index, other);
			// The replacement is filed under the old attribute's key, even if its own key differs.
			this._attributesDictionary.setObject(other, key);
			index = dependents.count();
			while (index-- > 0)
			{
				attribute = (DesignerAttribute)dependents.objectAtIndex(index);
				other.registerDependentAttribute(attribute);
			}
			// The new attribute is parented, recursively, only when this graphic is itself fully
			// attached.
			if (this.hasAllAncestors())
			{
				other.setParent(this, true);
			}
		}

		public virtual void removeAuthoredAttribute(DesignerAttribute attribute)
		{
			// Equality-based lookup. An attribute that isn't found is ignored.
			int index = this.indexOfAuthoredAttribute(attribute);
			if (index != System.Int32.MaxValue)
			{
				NSString key = attribute.key();
				// The attribute is detached, recursively, before it leaves the array and the
				// dictionary.
				attribute.setParent(null, true);
				this._authoredAttributes.removeObjectAtIndex(index);
				if (key != null)
				{
					this._attributesDictionary.removeObjectForKey(key);
				}
			}
		}

		public virtual void updateAttributeCorrespondingTo(DesignerAttribute attribute)
		{
		}

		public virtual void severInterestFromReferencedAttributes()
		{
			// Walks the dictionary's values, so keyless attributes, which live only in the array,
			// are not visited.
			NSEnumerator it = (NSEnumerator)this._attributesDictionary.call(new SEL("objectEnumerator"));
			DesignerAttribute attribute = null; 
			while ((attribute = (DesignerAttribute)it.nextObject()) != null)
			{
				attribute.severInterestFromReferencedAttributes();
			}
		}

		public virtual int indexOfAuthoredAttribute(DesignerAttribute attribute)
		{
			// Uses equality, whereas the interested-document list matches by identity.
			return this._authoredAttributes.indexOfObject(attribute);
		}

		public virtual bool containsAuthoredAttribute(DesignerAttribute attribute)
		{
			return !(this.indexOfAuthoredAttribute(attribute) == System.Int32.MaxValue);
        }

		// Attribute parsing...

		public virtual int parserAxisForAttribute(DesignerAttribute attribute)
		{
			// Returns the attribute's position within the 3D origin, then extent, then size
			// vectors. It returns 0 when there are no bounds or no match, which is the same value
			// as a real match at position 0.
			ThreeDBlock bounds3D = this.bounds3D();
			int axis = 0;
			if (bounds3D != null)
			{
				if ((axis = bounds3D.origin().indexOfObject(attribute)) == System.Int32.MaxValue)
				{
					if ((axis = bounds3D.extent().indexOfObject(attribute)) == System.Int32.MaxValue)
					{
						if ((axis = bounds3D.size().indexOfObject(attribute)) == System.Int32.MaxValue)
						{
							axis = 0;
						}
					}
				}
			}
			return axis;
		}

		public virtual DesignerAttribute attributeForName(NSString name, int axis)
		{
			if (name == null)
			{
				return null;
			}
			else if ((string)name == "FixedWidth")
			{
                System.Console.WriteLine("");
			}
			// For a repeat, the index key, matched case-insensitively, returns that axis's index
			// attribute. An axis of -1 skips this and falls through to the dictionary search.
			if (this._indices != null && axis != -1 && name.caseInsensitiveCompare(Constants_DI.DesignerIndexKey) == 0)
			{
				return (DesignerAttribute)this._indices.objectAtIndex(axis);
			}
			// Linear case-insensitive scan of the dictionary keys. The first key in enumeration
			// order that matches wins.
			NSEnumerator it = this._attributesDictionary.keyEnumerator();
            NSString key = null;
			while ((key = (NSString)it.nextObject()) != null)
			{
				if (name.caseInsensitiveCompare(key) == 0)
				{
					return (DesignerAttribute)this._attributesDictionary.objectForKey(key);
				}
			}
			return null;
		}

		public virtual void setShowsUnits(bool showsUnits)
		{
			// Applies to child type 0.
			this.setShowsUnits(showsUnits, 0);
		}

		public virtual void setShowsUnits(bool showsUnits, int type)
		{
			// Relies on an override of numberOfChildrenOfChild. The base returns -1, for which the
			// loop body doesn't run.
			int index = this.numberOfChildrenOfChild(type, null);
			while (index-- > 0)
			{
				NSObject child = this.childAtIndex(index, type, null);
				child.call(new SEL("setShowsUnits:"), showsUnits);
			}
		}

		public override void updateRepeater()
		{
			// Delegates to the parent, which must be non-null.
			this.parent().updateRepeater();
		}

		public virtual void evaluateContainedGraphics()
		{
		}

		public virtual void scanAndShrinkGroupsOfFollowersToFitUpward()
		{
		}

		public virtual void setFollowerNeedsShrinkToFitUpward(bool needsShrinkToFitUpwardFromHere)
		{
		}

		public override DesignerGroup shrinkToFitUpward()
		{
			// Walks up to the parent. A graphic without a parent returns null.
			if (this.parent() == null)
			{
				return null;
			}
			return this.parent().shrinkToFitUpward();
		}

		public virtual void updateBoundsAndReverseParseGraphicsOfDocument()
		{		
			// Shrinks the document data's group to fit. Despite the name, no reverse parse happens
			// in this method.
			this.documentData().shrinkGroupToFit();
        }

		public virtual int deepGraphicsCount()
		{
			// A plain graphic counts as one.
			return 1;
		}

		public virtual ThreeDBlock bounds3D()
		{
			// No 3D bounds in the base class. Callers like moveBy3D and initWithRepeater need an
			// override.
			return null;
		}

		public virtual bool set3DBounds(ThreeDBlock bounds3D)
		{
			return false;
		}

		public virtual double distanceInDirectionOfView(IDesignerRenderingProtocol view)
		{
			// Int64.MinValue converted to a double serves as the lowest possible distance for a
			// graphic without depth.
			return System.Int64.MinValue;
		}

		public virtual double distanceToCenterOfGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view)
		{
			return 0.0;
		}

		public virtual bool shrinkGroupToFit()
		{
			// The parent must be a DesignerGroup for this cast to succeed.
			return ((DesignerGroup)this.parent()).shrinkGroupToFit();
		}

		public override bool attributesPerformSelector(SEL sel, NSObject obj, Definitions.PropagatingFlags propagateTo)
		{
			int count = this._authoredAttributes.count();
			bool any = false;
			// Index attributes are asked first, then authored attributes if the flags allow them.
			if (this._indices != null)
			{
				any |= this._indices.attributesPerformSelector(sel, obj, propagateTo);
			}
			if (propagateTo.authoredAttributes)
			{
				while (count-- > 0)
				{
					DesignerAttribute attribute = (DesignerAttribute)this._authoredAttributes.objectAtIndex(count);
					// Every attribute is visited even after one reports success. The result is
					// true if any of them did.
					if (attribute.attributesPerformSelector(sel, obj, propagateTo))
					{
						any = true;
					}
				}
			}
			return any;
		}

		public override void attributesPerformSelector(SEL sel, int value, Definitions.PropagatingFlags propagateTo)
		{
			int count = this._authoredAttributes.count();
			if (this._indices != null)
			{
				// Same order as the overload above, without collecting a result.
				this._indices.attributesPerformSelector(sel, value, propagateTo);
			}
			if (propagateTo.authoredAttributes)
			{
				while (count-- > 0)
				{
					DesignerAttribute attribute = (DesignerAttribute)this._authoredAttributes.objectAtIndex(count);
					attribute.attributesPerformSelector(sel, value, propagateTo);
				}
			}
		}

		public virtual void set2DBounds(DPRect bounds2D)
		{
		}

		public virtual void set2DBounds_andInvalidateInView(DPRect bounds2D, IDesignerRenderingProtocol view)
		{
		}

		public virtual DPPoint centerOf2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return Constants_DI.DPZeroPoint;
		}

		public virtual void set2DBounds_inView(DPRect bounds2D, IDesignerRenderingProtocol view)
		{
			// Converts from view coordinates by subtracting the view geometry's origin before
			// storing the bounds.
			this.set2DBounds(view.geometry().subractOriginFrom(bounds2D));
		}

		public virtual void invalidate()
		{
			// Skipped when the graphic isn't attached to document data.
			if (this.documentData() != null)
			{
				this.documentData().invalidateGraphic(this);
			}
		}

		public virtual void moveBy2D(DPPoint offset, IDesignerRenderingProtocol view)
		{
			// Starts from the cached bounds for the view and offsets its origin, e.g. an origin at
			// (10, 10) moved by (5, -2) ends at (15, 8).
			DPRect rect = this.bounds2DInView(view);
			rect = Methods_di.DPOffsetRect(rect, offset.x, offset.y);
			this.set2DBounds_andInvalidateInView(rect, view);
		}

		public virtual void moveUndoablyBy2D(DPPoint moveBy, bool haste, IDesignerRenderingProtocol view)
		{
			this.moveBy2D(moveBy, view);
			// Other graphics are resynchronised after the move. The hasty mode is used only when
			// the caller asks for it and the view is hasty.
			this.documentData().synchronizeAllWith(this, view.rootObject(), haste && view.isHasty());
			// The undo invocation gets the opposite offset, so a move of (5, -2) registers (-5,
			// 2).
			moveBy.x = -moveBy.x;
			moveBy.y = -moveBy.y;
			this.undoManager().prepareWithInvocationTarget(this, moveBy, false, view);
		}

		public virtual void moveTo2D(DPPoint point, IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			// Only the origin changes. The size comes from the current cached bounds.
			rect.origin.x = point.x;
			rect.origin.y = point.y;
			this.set2DBounds_andInvalidateInView(rect, view);
		}

		public static int opposingKnob(int knob)
		{
			// Mirrors a knob through the centre of the keypad layout: corners 1 and 9, and 3 and
			// 7, swap; edges 2 and 8, and 4 and 6, swap. The centre 5 stays put, and any other
			// value gives 0.
			switch (knob)
			{
				case 1:
					knob = 9;
					break;
				case 3:
					knob = 7;
					break;
				case 7:
					knob = 3;
					break;
				case 9:
					knob = 1;
					break;
				case 2:
					knob = 8;
					break;
				case 4:
					knob = 6;
					break;
				case 6:
					knob = 4;
					break;
				case 8:
					knob = 2;
					break;
				case 5:
					knob = 5;
					break;
				default:
					knob = 0;
					break;
			}
			return knob;
		}

		public static DPPoint locationOfKnob(int knob, DPRect bounds2D, double ratio)
		{
			// Positions a corner knob so it keeps the aspect ratio ratio = width/height. Knobs
			// other than 1, 3, 7 and 9 fall through to the plain layout.
			double bestProportion = (Methods_di.DPWidth(bounds2D) / Methods_di.DPHeight(bounds2D));
            double conjugate;
			if (bestProportion < ratio)
			{
				// The rect is narrower than the ratio, so x is set from the height: width 100,
				// height 50 and ratio 4 give 200, and knob 1 lands at (MaxX - 200, MaxY).
				conjugate = (Methods_di.DPHeight(bounds2D) * ratio);
				switch (knob)
				{
					case 1:
						return Methods_di.DPMakePoint((Methods_di.DPMaxX(bounds2D) - conjugate), Methods_di.DPMaxY(bounds2D));
					case 3:
						return Methods_di.DPMakePoint((Methods_di.DPMinX(bounds2D) + conjugate), Methods_di.DPMaxY(bounds2D));
					case 7:
						return Methods_di.DPMakePoint((Methods_di.DPMaxX(bounds2D) - conjugate), Methods_di.DPMinY(bounds2D));
					case 9:
						return Methods_di.DPMakePoint((Methods_di.DPMinX(bounds2D) + conjugate), Methods_di.DPMinY(bounds2D));
				}
			}
			else
			{
				// The rect is at least as wide as the ratio, so y is set from the width: width 100
				// and ratio 1 give 100, and knob 1 lands at (MinX, MinY + 100).
				conjugate = (Methods_di.DPWidth(bounds2D) / ratio);
				switch (knob)
				{
					case 1:
						return Methods_di.DPMakePoint(Methods_di.DPMinX(bounds2D), Methods_di.DPMinY(bounds2D) + conjugate);
					case 3:
						return Methods_di.DPMakePoint(Methods_di.DPMaxX(bounds2D), Methods_di.DPMinY(bounds2D) + conjugate);
					case 7:
						return Methods_di.DPMakePoint(Methods_di.DPMinX(bounds2D), Methods_di.DPMaxY(bounds2D) - conjugate);
					case 9:
						return Methods_di.DPMakePoint(Methods_di.DPMaxX(bounds2D), Methods_di.DPMaxY(bounds2D) - conjugate);
				}
			}
			return locationOfKnob(knob, bounds2D);
		}

		public static DPPoint locationOfKnob(int knob, DPRect bounds2D)
		{
			// Knob layout: row 1 to 3 runs along MaxY, row 4 to 6 along MidY and row 7 to 9 along
			// MinY, with the columns at MinX, MidX and MaxX. Knob 5 is the centre.
			switch (knob)
			{
				case 1:
					return Methods_di.DPMakePoint(Methods_di.DPMinX(bounds2D), Methods_di.DPMaxY(bounds2D));
				case 2:
					return Methods_di.DPMakePoint(Methods_di.DPMidX(bounds2D), Methods_di.DPMaxY(bounds2D));
				case 3:
					return Methods_di.DPMakePoint(Methods_di.DPMaxX(bounds2D), Methods_di.DPMaxY(bounds2D));
				case 4:
					return Methods_di.DPMakePoint(Methods_di.DPMinX(bounds2D), Methods_di.DPMidY(bounds2D));
				case 5:
					return Methods_di.DPMakePoint(Methods_di.DPMidX(bounds2D), Methods_di.DPMidY(bounds2D));
				case 6:
					return Methods_di.DPMakePoint(Methods_di.DPMaxX(bounds2D), Methods_di.DPMidY(bounds2D));
				case 7:
					return Methods_di.DPMakePoint(Methods_di.DPMinX(bounds2D), Methods_di.DPMinY(bounds2D));
				case 8:
					return Methods_di.DPMakePoint(Methods_di.DPMidX(bounds2D), Methods_di.DPMinY(bounds2D));
				case 9:
					return Methods_di.DPMakePoint(Methods_di.DPMaxX(bounds2D), Methods_di.DPMinY(bounds2D));
			}
			// Any other knob number gives the zero point.
			return Constants_DI.DPZeroPoint;
		}

		public virtual void moveBy3D(ThreeDPoint vector)
		{
			// Shifts origin, centre and extent by the same vector. bounds3D must be non-null,
			// which the base class doesn't provide.
			ThreeDBlock bounds3D = this.bounds3D();
			bounds3D.origin().add(vector);
			bounds3D.center().add(vector);
			bounds3D.extent().add(vector);
		}

		public virtual void moveUndoablyBy3D(ThreeDPoint vector, IDesignerRenderingProtocol view)
		{
			// A fresh vector from which the move is subtracted is kept for the undo invocation,
			// and it is built before the move happens.
			ThreeDPoint oldMovee = (ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint), 1, 'v');
			oldMovee.subtract(vector);
			this.moveBy3D(vector);
			// After the move, graphics are synchronised, the view frame is updated and redraw is
			// allowed again, in that order, before undo is registered.
			this.documentData().synchronizeAllWith(this, view.rootObject(), view.isHasty());
			view.updateFrame();
			this.documentData().setAllowsRedraw(true);
			this.undoManager().prepareWithInvocationTarget(this, oldMovee, view);
		}

		public virtual DesignerBOMQualifier qualifier()
		{
			return null;
		}

		public virtual DesignerBOMQualifier updateQualifier()
		{
			return null;
		}

		public virtual DPRect authoritative2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return Constants_DI.DPZeroRect;
		}

		public virtual DPRect authoritativeDrawing2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return Constants_DI.DPZeroRect;
		}

		public virtual DPRect label2DBoundsInView(IDesignerRenderingProtocol view)
		{
			return Constants_DI.DPZeroRect;
		}

		public virtual DesignerDataCache cacheForView(IDesignerRenderingProtocol view)
		{
			// A null view uses slot 0.
			int viewID = view != null ? view.identifier() : 0;
			DesignerDataCache dataCache = (DesignerDataCache)this._viewDataCaches.objectAtIndex(viewID);
			// A missing cache is created for that view id and stored in its slot, so later calls
			// reuse it.
			if (dataCache == null)
			{
				dataCache = (DesignerDataCache)new DesignerDataCache().initWithId(viewID);
                this._viewDataCaches.setObject(dataCache, viewID);
				dataCache.release();
			}
			return dataCache;
		}

		public virtual bool set2DBoundsNeedUpdating(bool bounds2DNeedUpdating, bool recursivelyDown, bool recursivelyUp)
		{
			// Flags every existing cache. The result is true if any cache reported a change. The
			// two recursion arguments play no part here.
			int index = this._viewDataCaches.count();
			bool any = false;
			while (index-- > 0)
			{
				DesignerDataCache cache = (DesignerDataCache)this._viewDataCaches.objectAtIndex(index);
				if (cache != null && cache.setNeedsUpdating(bounds2DNeedUpdating))
				{
					any = true;
				}
			}
			return any;
		}

		public virtual DPRect bounds2DInView(IDesignerRenderingProtocol view)
		{
			DesignerDataCache cache = this.cacheForView(view);
			// The bounds are recomputed from authoritative2DBoundsInView only when the cache is
			// flagged. Otherwise the cached rectangle is returned.
			if (cache.bounds2DNeedUpdating())
			{
				cache.set2DBounds(this.authoritative2DBoundsInView(view));
			}
			return cache.bounds2D();
		}

		public virtual DPRect selectable2DBoundsInView(IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			// The inset is cast to int before use, so the default -3.5 becomes -3 and the
			// rectangle grows by 3 on each side.
			int inset = (int)this.selectionInsetForView(view);
			rect = Methods_di.DPInsetRect(rect, inset, inset);
			return rect;
		}

		public virtual DPRect drawing2DBoundsInView(IDesignerRenderingProtocol view)
		{
			// Grows the bounds by the safety margin plus one on each side. With the default
			// 0.5-wide stroke that is 3.5 + 1, so 4.5 on each side.
			double margin = this.safetyMargin() + 1.0;
			return Methods_di.DPInsetRect(this.bounds2DInView(view), -margin, -margin);
		}

		public virtual char faceForAxis(int axis)
		{
			// Axis 0 maps to R and axis 1 to F. Every other axis maps to T.
			switch (axis)
			{
			case 0:
				return 'R';
			case 1:
				return 'F';
			default:
				return 'T';
			}
		}

		public virtual char computeFollowerOrientation()
		{
			// Takes the first sorted qualifier and reads its identifier as the axis.
			// updateQualifier must be overridden, since the base returns null.
			Vector qualifiers = this.updateQualifier().sorted();
			DesignerAttribute qualifier = (DesignerAttribute)qualifiers.objectAtIndex(0);
			int axis = qualifier.identifier();
			return this.faceForAxis(axis);
		}

		public virtual bool needsRotating()
		{
			return this._graphicNeeds.rotating;
		}

		public virtual void setNeedsRotating(bool needsRotating)
		{
			this._graphicNeeds.rotating = needsRotating;
		}

		public virtual void toggleNeedsRotating()
		{
			this.setNeedsRotating(!_graphicNeeds.rotating);
		}

		public virtual void setGraphic(DesignerGraphic graphic)
		{
			this._graphic = graphic;
		}

		public virtual DesignerGraphic graphic()
		{
			return this._graphic;
		}

		public virtual void setFollower(Designer3DGraphic follower)
		{
		}

		public virtual NSObject follower()
		{
			return null;
		}

		public virtual void removeFollowerWithinDocument(DesignerDocument document, bool recursively)
		{
		}

		public virtual void createFollowerWithinDocument(DesignerDocument document, bool recursively)
		{
		}

		public virtual void transferIntoFollower3DBounds()
		{
		}

		public virtual bool appearsOnlyInCuttingDiagrams()
		{
			return this._graphicFlags.appearsOnlyInCuttingDiagrams;
		}

		public virtual void setAppearsOnlyInCuttingDiagrams(bool appearsOnlyInCuttingDiagrams)
		{
            this._graphicFlags.appearsOnlyInCuttingDiagrams = appearsOnlyInCuttingDiagrams;
		}

		public virtual void setFollowerOrientation(char followerOrientation)
		{
			this._graphicFlags.followerOrientation = followerOrientation;
		}

		public virtual char followerOrientation()
		{
			return this._graphicFlags.followerOrientation;
		}

		public virtual NSString expressionFromExpression(NSString expression, int index)
		{
			return expression;
		}

		public virtual void updateFollowerOrientationNow(bool now)
		{
			// Only a non-follower that has a follower passes the update on to it.
			if (!this.isFollower() && this.follower() != null)
			{
				((Designer3DGraphic)this.follower()).updateFollowerOrientationNow(now);
			}
		}

		public virtual bool intersectsRect(DPRect rect, IDesignerRenderingProtocol view)
		{
			// Requires the graphic to be selectable and visible in that view, and its cached
			// bounds to meet the rectangle.
			return this.isSelectable() && this.isVisibleForView(view) && Methods_di.DPIntersectsRect(rect, this.bounds2DInView(view));
		}

		public virtual NSString textEditUndoString()
		{
			return (NSString)("Rename Object");
		}

		public virtual bool setTextValue(NSString value)
		{
			// A rename is accepted only when the parent is a group, the new name is non-empty and
			// no other graphic in that group already has it.
			bool valid = this._parent != null ? (value.length() > 0 && this._parent.isGroup() && !((DesignerGroup)this._parent).containsGraphicNamed(value)) : false;
			if (valid)
			{
				// The old name is captured before the change so undo can restore it.
				NSString oldValue = (NSString)NSObject.ns((string)this.objectValue()).retain();
				this.setObjectValue(value);
                this.didChange();
				// A new name can change the label size, so every view cache is flagged stale.
				this.set2DBoundsNeedUpdating(true, true, true);
				this.undoManager().prepareWithInvocationTarget(this, oldValue);
			}
			return valid;
		}

		public virtual bool showsName()
		{
			return this._graphicFlags.showsName;
		}

		public virtual bool isVisible()
		{
			return this._graphicFlags.visible;
		}

		public virtual DesignerText text()
		{
			return null;
		}

		public virtual bool isSelectableInView(IDesignerRenderingProtocol view)
		{
			return true;
		}

		public virtual double selectionInsetForView(IDesignerRenderingProtocol view)
		{
			// The negative value makes selectable2DBoundsInView grow the bounds rather than shrink
			// them.
			return -3.5;
		}

		public virtual bool isVisibleForView(IDesignerRenderingProtocol view)
		{
			// Hidden graphics still count as visible in views set to show invisible objects.
			return this.isVisible() || view.viewingData().showsInvisibleObjects();
		}

		public virtual bool hasRelevantDrawingBoundsInView(IDesignerRenderingProtocol view)
		{
			return this.isVisibleForView(view);
		}

		public virtual bool drawsFill()
		{
			return this._graphicFlags.drawsFill;
		}

		public virtual NSColor fillColor()
		{
            return this._fillColor;
		}

		public virtual bool drawsStroke()
		{
			return this._graphicFlags.drawsStroke;
		}

		public virtual NSColor strokeColor()
		{
			return this._strokeColor;
		}

		public virtual double strokeLineWidth()
		{
			return this._lineWidth;
		}

		public virtual double opacity()
		{
			return this._opacity;
		}

		public virtual void setOpacity(double opacity)
		{
			this._opacity = opacity;
		}

		public override bool isGraphic()
		{
			return true;
		}

		public virtual void setShowsName(bool showsName)
		{
			// Does nothing when the value is unchanged. Otherwise the previous value is registered
			// with the undo manager of every interested document before the flag changes, and
			// didChange follows.
			if (this._graphicFlags.showsName != showsName)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					((DesignerDocument)this._documents.objectAtIndex(index)).undoManager().prepareWithInvocationTarget(this,
																			  this._graphicFlags.showsName);
				}
				this._graphicFlags.showsName = showsName;
				this.didChange();
			}
		}

		public virtual bool containsSmartAttributes()
		{
			return this._graphicFlags.containsSmartAttributes;
		}

		public virtual void setContainsSmartAttributes(bool containsSmartAttributes)
		{
			this._graphicFlags.containsSmartAttributes = containsSmartAttributes;
		}

		public virtual bool isSelectable()
		{
			return this._graphicFlags.selectable;
		}

		public virtual void setIsSelectable(bool isSelectable)
		{
			// Same guarded undo-then-notify pattern as setShowsName.
			if (this._graphicFlags.selectable != isSelectable)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					((DesignerDocument)this._documents.objectAtIndex(index)).undoManager().prepareWithInvocationTarget(this,
																			  this._graphicFlags.selectable);
				}
				this._graphicFlags.selectable = isSelectable;
				this.didChange();
			}
		}

		public virtual bool isDeleteable()
		{
			return this._graphicFlags.deleteable;
		}

		public virtual void setIsDeleteable(bool isDeleteable)
		{
			// Same guarded undo-then-notify pattern as setShowsName.
			if (this._graphicFlags.deleteable != isDeleteable)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					((DesignerDocument)this._documents.objectAtIndex(index)).undoManager().prepareWithInvocationTarget(this,
																			  this._graphicFlags.deleteable);
				}
				this._graphicFlags.deleteable = isDeleteable;
				this.didChange();
			}
		}

		public override bool isLockedRegardingExpressions(bool forExpressions)
		{
			// Locking is expressed through deleteability: a locked graphic is one that can't be
			// deleted.
			return !this.isDeleteable();
		}

		public override void setLockLevel(int level, bool forExpressions)
		{
			// Level 1 makes the graphic undeletable. Any other level makes it deletable.
			this.setIsDeleteable(level == 1 ? false : true);
		}

		public virtual void setIsVisible(bool visible)
		{
			// Same guarded undo-then-notify pattern as setShowsName.
			if (this._graphicFlags.visible != visible)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
                    ((DesignerDocument)this._documents.objectAtIndex(index)).undoManager().prepareWithInvocationTarget(this,
																			  this._graphicFlags.visible);
				}
				this._graphicFlags.visible = visible;
				this.didChange();
			}
		}

		public virtual void setDrawsFill(bool drawsFill)
		{
			// Same guarded undo-then-notify pattern as setShowsName.
			if (this._graphicFlags.drawsFill != drawsFill)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					((DesignerDocument)this._documents.objectAtIndex(index)).undoManager().prepareWithInvocationTarget(this,
											   					this._graphicFlags.drawsFill);
				}
				this._graphicFlags.drawsFill = drawsFill;
				this.didChange();
			}
		}

		public virtual void setDrawsStroke(bool drawsStroke)
		{
			if (this._graphicFlags.drawsStroke != drawsStroke)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					DesignerDocument document = (DesignerDocument)this._documents.objectAtIndex(index);
					// The graphic is invalidated once per interested document before its undo
					// entry is registered.
					this.documentData().invalidateGraphic(this);
					document.undoManager().prepareWithInvocationTarget(this,
											  			this._graphicFlags.drawsStroke);
				}
				this._graphicFlags.drawsStroke = drawsStroke;
				this.didChange();
			}
		}

		public virtual void setStrokeLineWidth(double lineWidth)
		{
			// The undo entries record the old width before it changes.
			if (this._lineWidth != lineWidth)
			{
				int index = this._documents.count();
				while (index-- > 0)
				{
					DesignerDocument document = (DesignerDocument)this._documents.objectAtIndex(index);
					this.documentData().invalidateGraphic(this);
					document.undoManager().prepareWithInvocationTarget(this, 
											   					this._lineWidth);
				}
				// Negative widths are clamped to 0.
				this._lineWidth = lineWidth > 0.0 ? lineWidth : 0.0;
				// A zero width turns stroking off and a positive width turns it on, so
				// setStrokeLineWidth(0) also registers the drawsStroke change for undo.
				this.setDrawsStroke(!(this._lineWidth == 0.0));
				this.didChange();
			}
		}

		public virtual void start2DBoundsManipulationInView(IDesignerRenderingProtocol view)
		{
        }

		public virtual void stop2DBoundsManipulationInView(IDesignerRenderingProtocol view)
		{
        }

		public virtual void setSizeFromLengthAndMoveToCenter(double length)
		{
		}

		public virtual void willChangeInAllDocuments()
		{
			int index = this._documents.count();
			while (index-- > 0)
			{
				// Each interested document is sent invalidateGraphic: through a dynamic selector
				// call.
				this._documents.objectAtIndex(index).call(new SEL("invalidateGraphic:"), this);
			}
		}

		public override void willChange()
		{
			// Invalidates only through this graphic's own document data, when there is any.
			if (this.documentData() != null)
			{
				this.documentData().invalidateGraphic(this);
			}
        }

		public override void didChange()
		{
			// Invalidation happens before the notification, so observers see the graphic already
			// marked for redraw.
			this.willChange();
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerGraphicDidChange, this);
		}

		public override void updateForChanges()
		{
			NSNotificationCenter defaultCenter = NSNotificationCenter.defaultCenter();
			defaultCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, this);
			defaultCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, this);
			// The hierarchy view refresh is posted with no object, while the other notifications
			// name this graphic.
			defaultCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
			defaultCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
			defaultCenter.postNotificationName(Constants_DI.DesignerSelectionDidChange, this);
		}

		public virtual bool isOrHasAncestorInGraphics(Vector graphics)
		{
			// Tests this graphic, then each ancestor, against the vector. The walk stops at a null
			// or document parent, so a document in the vector never matches.
			DesignerNode node = this;
			for (; ;)
			{
				if (graphics.containsObject(node))
				{
					return true;
				}
				node = node.parent();
				if (node == null || node.isDocument())
				{
					break;
				}
			}
			return false;
		}

		public virtual bool isEqualToOrAncestorOf(DesignerNode node)
		{
			// Walks up from the node, comparing each level with this graphic, and stops at the top
			// or at a document.
			if (node == null)
			{
				return false;
			}
			for (; ;)
			{
				if (node.isEqualTo(this))
				{
					return true;
				}
				node = node.parent();
				if (node == null)
				{
					return false;
				}
				if (node == null || node.isDocument())
				{
					break;
				}
			}
			return false;
		}

		public virtual DesignerGroup ancestorInCommonWith(DesignerGroup group)
		{
			// If this is the group or one of its ancestors, this is returned as a group. If the
			// group is an ancestor of this, it is returned. Otherwise the search moves up to this
			// graphic's parent.
			if (this.isEqualToOrAncestorOf(group))
			{
				group = (DesignerGroup)this;
			}
			else if (group != null && !group.isEqualToOrAncestorOf(this))
			{
				group = ((DesignerGroup)this._parent).ancestorInCommonWith(group);
			}
			return group;
		}

        private static int[] horizontalFlips = new int[10];
        private static int[] verticalFlips = new int[10];
        private static bool initialized = false;

        public static int flipKnob(int knob, bool flipHorizontally)
		{
			// The tables are filled on the first call. Entries 0 and 5 stay 0, and knob must be 0
			// to 9 to index the ten-entry arrays.
			if (!initialized)
			{
				horizontalFlips[1] = 3;
				horizontalFlips[2] = 2;
				horizontalFlips[3] = 1;
				horizontalFlips[4] = 6;
				horizontalFlips[6] = 4;
				horizontalFlips[7] = 9;
				horizontalFlips[8] = 8;
				horizontalFlips[9] = 7;
				verticalFlips[1] = 7;
				verticalFlips[2] = 8;
				verticalFlips[3] = 9;
				verticalFlips[4] = 4;
				verticalFlips[6] = 6;
				verticalFlips[7] = 1;
				verticalFlips[8] = 2;
				verticalFlips[9] = 3;
				initialized = true;
			}
			// Horizontal flips swap the columns (1 and 3, 4 and 6, 7 and 9). Vertical flips swap
			// the rows (1 and 7, 2 and 8, 3 and 9). Middle knobs keep their place on the axis they
			// straddle.
			return flipHorizontally ? horizontalFlips[knob] : verticalFlips[knob];
		}

		public virtual DPRect resize2DBoundsInView(IDesignerRenderingProtocol view, int knob, DPPoint point)
		{
			DPRect rect = this.bounds2DInView(view);

			// Left-column knobs move the left edge and keep the right edge. Right-column knobs
			// change only the width.
			switch (knob)
			{
				case 1:
				case 4:
				case 7:
					rect.size.width = (Methods_di.DPMaxX(rect) - point.x);
					rect.origin.x = point.x;
					break;
				case 3:
				case 6:
				case 9:
					rect.size.width = (point.x - rect.origin.x);
					break;
			}
			// Dragging past the opposite edge flips the knob and the graphic. With origin x 10 and
			// width 20, knob 3 dragged to x 5 gives width -5, which becomes knob 1 with width 5
			// and origin x 5.
			if (rect.size.width < 0.0)
			{
				knob = flipKnob(knob, true);
				rect.size.width = -rect.size.width;
				rect.origin.x -= rect.size.width;
				this.flipHorizontally();
			}

			// Uses the knob after any horizontal flip. Bottom-row knobs move the MinY edge, and
			// top-row knobs change only the height.
			switch (knob)
			{
				case 7:
				case 8:
				case 9:
					rect.size.height = (Methods_di.DPMaxY(rect) - point.y);
					rect.origin.y = point.y;
					break;
				case 1:
				case 2:
				case 3:
					rect.size.height = (point.y - rect.origin.y);
					break;
			}
			if (rect.size.height < 0.0)
			{
				knob = flipKnob(knob, false);
				rect.size.height = -rect.size.height;
				rect.origin.y -= rect.size.height;
				this.flipVertically();
			}
			// Stored so recentlyMovedKnob can report the flipped knob number to callers.
			this._graphicFlags.knob = knob;
			return rect;
		}

		public virtual DPPoint resizeByMovingKnob(int knob, DPPoint point, IDesignerRenderingProtocol view)
		{
			DPRect rect = this.resize2DBoundsInView(view, knob, point);
			this.set2DBounds_andInvalidateInView(rect, view);
			// Returns the requested point unchanged, after the bounds have been applied and
			// invalidated.
			return point;
		}

		public virtual int recentlyMovedKnob()
		{
			return this._graphicFlags.knob;
		}

		public virtual void setOkayToRecomputeStairCount()
		{
		}

		public virtual Vector components()
		{
			return null;
		}

		public virtual NSString stripCutPrefixFromString(NSString name)
		{
			if (name == null)
			{
				return (NSString)"";
			}
			// Strips a leading "Cut " only when more text follows, so "Cut Door" becomes "Door"
			// while "Cut " alone is unchanged. A null name becomes an empty string.
			if (name.length() > 4 && name.hasPrefix("Cut "))
			{
				name = name.substringFromIndex(4);
			}
			return name;
		}

		public virtual DesignerGraphic graphicForName(NSString name)
		{
			// Requires components() to be overridden. Searches from the end and compares names
			// with the cut prefix stripped from both sides.
			Vector components = this.components();
			int count = components.count();
			while (count-- > 0)
			{
				DesignerGraphic graphic = (DesignerGraphic)components.objectAtIndex(count);
				NSString graphicName = graphic.name();
				if (graphicName != null && this.stripCutPrefixFromString(graphicName).isEqualToString(this.stripCutPrefixFromString(name)))
				{
					return graphic;
				}
			}
			return null;
		}

		public virtual DesignerGraphic graphicNamedByComponents(NSMutableArray list)
		{
			int count = list.count();
			if (count > 0)
			{
				// Consumes the list one name per level: for A then B it finds A here, removes A
				// from the caller's list, then asks A for B.
				DesignerGraphic graphic = this.graphicForName((NSString)list.objectAtIndex(0));
				if (count > 1)
				{
					list.removeObjectAtIndex(0);
					// When an intermediate name isn't found, the result is null.
					if (graphic != null)
					{
						return graphic.graphicNamedByComponents(list);
					}
				}
				return graphic;
			}
			return null;
		}

		public virtual void rotateAroundPoint(DPPoint point, bool rotateDimensions, IDesignerRenderingProtocol view, char orientation, bool clockwise)
		{
		}

		public virtual DesignerSnapObject snapObject()
		{
			return this._snapObject;
		}

		public virtual Vector faces()
		{
			return null;
		}

		public virtual Vector angles()
		{
			return null;
		}

		public virtual Vector dimensions()
		{
			return null;
		}

		public virtual bool showsDimensions()
		{
			return false;
		}

		public virtual void setShowsDimensions(bool showsDimensions)
		{
		}

		public virtual int drawableDimensions()
		{
			return 0;
		}

		public virtual DesignerGraphic dimensionUnderPoint(DPPoint point, bool selectedIsOkay, IDesignerRenderingProtocol view)
		{
			return null;
		}

		public virtual void drawDimensionsInView(IDesignerRenderingProtocol view)
		{
		}

		public virtual DesignerDimension dimensionCorrespondingToAttribute(DesignerAttribute attribute, IDesignerRenderingProtocol view)
		{
			Vector dimensions = this.dimensions();
			// Scans only the first drawableDimensions entries, from the end, for a selectable
			// dimension bound to the attribute.
			int count = this.drawableDimensions();
			while (count-- > 0)
			{
				DesignerDimension dimension = (DesignerDimension)dimensions.objectAtIndex(count);
				if (dimension.isSelectableInView(view) && dimension.correspondingAttribute().isEqualTo(attribute))
				{
					return dimension;
				}
			}
			return null;
		}

		public virtual void updateDimensionsInNonGraphicsViews()
		{
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
			// Inspectors are refreshed only when this graphic is itself a dimension.
			if (this.isDimension())
			{
				NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerUpdateAllInspectors, this);
			}
		}

		public virtual void flipHorizontally()
		{
		}

		public virtual void flipVertically()
		{
		}

		public virtual DPRect naturalSizeInView(IDesignerRenderingProtocol view)
		{
            DPRect rect = this.bounds2DInView(view);
			double height = Methods_di.DPHeight(rect);
			// Makes the rectangle square on its height with the origin unchanged, so 40 × 20
			// becomes 20 × 20.
			if (Methods_di.DPWidth(rect) != height)
			{
                rect.size.width = height;
			}
			return rect;
		}

		public virtual bool canDrawStroke()
		{
			return true;
		}

		public virtual bool canDrawFill()
		{
			return true;
		}

		public virtual bool hasNaturalSize()
		{
			return true;
		}

		public virtual bool showAsOneObjectInBOM()
		{
			return false;
		}

		public virtual void setShowAsOneObjectInBOM(bool showAsOneObjectInBOM)
		{
		}

		public virtual double safetyMargin()
		{
			// At least 3.5, or half the stroke width when stroking and that is larger, so a
			// 10-wide stroke gives 5.
			double margin = 3.5;
			if (this.drawsStroke())
			{
				double strokeBoundary = this.strokeLineWidth() / 2.0;
				if (margin < strokeBoundary)
				{
					margin = strokeBoundary;
				}
			}
			return margin;
		}

		public virtual bool showsSpecialFaceInView(IDesignerRenderingProtocol view)
		{
			return false;
		}

		public virtual void drawNameInView(IDesignerRenderingProtocol view)
		{
		}

		public virtual bool okayToDrawInView(IDesignerRenderingProtocol view)
		{
			// Besides visible or show-invisible cases, a group shown as one bill-of-materials
			// object is drawn in cutting diagrams.
			return (this.isVisible() || view.viewingData().showsInvisibleObjects()) ||
				   (view.isCuttingDiagram() && this.isGroup() && ((DesignerGroup)this).showAsOneObjectInBOM());
		}

		public virtual int knobMask()
		{
			return 4063;
		}

		public virtual void drawFacesInView(IDesignerRenderingProtocol view, double alpha)
		{
		}

		public virtual bool isEditable()
		{
			return false;
		}

		public virtual void startEditingWithEvent(NSEvent event_, IDesignerRenderingProtocol view)
		{
		}

		public virtual void endEditinginView(IDesignerRenderingProtocol view)
		{
		}

		public override NSString objectValue()
		{
			// The object value is the graphic's name.
			return this._name;
		}

		public override bool objectValueIsMutable()
		{
			return true;
		}

		public override NSString objectValueUsing(DesignerUnitsManager unitsManager)
		{
			return this.objectValue();
		}

		public virtual NSString fullyQualifiedName()
		{
			// Built by the shared preferences from the parent and this graphic's name.
			return (NSString)DesignerPreferences.sharedPreferences().fullyQualifiedNameFromParent(this._parent, (string)name());
		}

		public override NSString key()
		{
			// The key is the short class name, which is also what logWithReason prints.
			return DesignerNode.shortClassName(this.class_);
        }

		public virtual bool okayToUngroup()
		{
			return false;
		}

		// Setting values

		public virtual void replaceObjectValue(NSString name)
		{
			// Drops the current name first. An exactly NSMutableString argument is retained and
			// shared, while any other string is copied into a new mutable string.
			if (this._name != null)
			{
				this._name.release();
				this._name = null;
			}
			if (name != null)
			{
				if (name.class_ == typeof(NSMutableString))
				{
					this._name = (NSMutableString)name.retain();
				}
				else
				{
					this._name = name.mutableCopy();
				}
			}
		}

		public override void setObjectValue(NSString name)
		{
            // With no name yet, or a non-mutable argument, the whole object is replaced. A mutable
            // argument's contents are copied into the existing string, and null empties it rather
            // than dropping it.
            if (this._name == null || (name != null && name.class_ != typeof(NSMutableString)))
			{
				this.replaceObjectValue(name);
			}
			else if (this._name != name)
			{
				if (name != null)
				{
					this._name.setString(name);
				}
				else if (this._name.length() != 0)
				{
					this._name.setString(Constants_DI.EmptyString);
				}
			}
		}

		public override int numberOfChildrenOfChild(int child, IDesignerRenderingProtocol view)
		{
			// The base reports -1 children, which the loop in setShowsUnits treats as none.
			return -1;
		}

		public override int numberOfAttributesInView(IDesignerRenderingProtocol view)
		{
			return this.numberOfChildrenOfChild(0, view);
		}

		public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
		{
			return -1;
		}

		public override NSObject childAtIndex(int index, int child, IDesignerRenderingProtocol view)
		{
			// Ignores the child type and reads straight from the authored array, so index must be
			// within it.
			return (NSObject)this._authoredAttributes.objectAtIndex(index);
		}

		public override NSObject attributeAtIndex(int index, IDesignerRenderingProtocol view)
		{
			return this.childAtIndex(index, 0, view);
		}

		public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
		{
			return null;
		}

		public override DesignerNode parent()
		{
			return this._parent;
		}

		public override void setKey(NSString key)
		{
		}

		public override void setParent(DesignerNode parent, bool recursively)
		{
			// The parent is stored first, then attributes and indices are re-parented when
			// recursion is asked for.
			this._parent = parent;
			if (recursively)
			{
				int count = 0;
				if (this._authoredAttributes != null)
				{
					count = this._authoredAttributes.count();
				}
				if (parent != null)
				{
					// Children get this graphic as parent, not the one passed in. A null parent
					// detaches them too.
					parent = this;
				}
				if (this._indices != null)
				{
					this._indices.setParent(parent, recursively);
				}
				while (count-- > 0)
				{
					((DesignerAttribute)this._authoredAttributes.objectAtIndex(count)).setParent(parent, recursively);
				}
			}
		}

		public virtual int defaultExpressionFormFor(DesignerAttribute attribute)
		{
			// The character literal c is returned as its int value.
			return 'c';
		}

		public virtual DesignerOperand applyParserTo(DesignerAttribute attribute)
		{
			return this._parser.applyParserTo(attribute);
		}


		public virtual NSString typeAheadMatch(NSString astring)
		{
			// Case-insensitive prefix match against this graphic's keys, in dictionary enumeration
			// order. If none matches, the search continues up through graphic parents. _parent
			// must be non-null.
			NSEnumerator enumerator = this._attributesDictionary.keyEnumerator();
            NSString key;
            while ((key = (NSString)enumerator.nextObject()) != null)
			{
				if (key.lowercaseString().hasPrefix(astring.lowercaseString()))
				{
					return key;
				}
			}
			if (this._parent.isGraphic())
			{
				return ((DesignerGraphic)this._parent).typeAheadMatch(astring);
			}
			return null;
		}

		public virtual NSObject objectSpecifier()
		{
			return null;
		}

		// Moving and resizing

		public virtual void setXPosition(double newVal, IDesignerRenderingProtocol view)
		{
			// Each of these setters reads the cached bounds, changes one field and writes back
			// through set2DBounds_andInvalidateInView.
			DPRect rect = this.bounds2DInView(view);
			rect.origin.x = newVal;
			this.set2DBounds_andInvalidateInView(rect, view);
		}

		public virtual double yPositionInView(IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			DPPoint point = rect.origin;
			return point.y;
		}

		public virtual void setYPosition(double newVal, IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			rect.origin.y = newVal;
			this.set2DBounds_andInvalidateInView(rect, view);
		}


		public virtual double widthInView(IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			DPSize size = rect.size;
			return size.width;
		}

		public virtual void setWidth(double newVal, IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			rect.size.width = newVal;
			this.set2DBounds_andInvalidateInView(rect, view);
		}

		public virtual double heightInView(IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			DPSize size = rect.size;
			return size.height;
		}

		public virtual void setHeight(double newVal, IDesignerRenderingProtocol view)
		{
			DPRect rect = this.bounds2DInView(view);
			rect.size.height = newVal;
			this.set2DBounds_andInvalidateInView(rect, view);
		}

		public override bool isRepeat()
		{
			// A graphic counts as a repeat exactly when it has indices.
			return this._indices != null;
		}

		public virtual void resizeRepeatsToMatchFirstRepeat()
		{
			// Asks a repeater parent to resize every repeat to this one. Any other parent is
			// ignored.
			DesignerNode parent = this._parent;
			if (parent != null && parent.isRepeater())
			{
				((DesignerRepeater)parent).resizeRepeatsToMatchFirstRepeat(this);
			}
		}

		public virtual int indexForAxis(int index)
		{
			// Non-repeats report 0. Repeats truncate the index attribute's value, so 2.7 gives 2.
			if (this._indices == null)
			{
				return 0;
			}
			else
			{
				DesignerAttribute attribute = (DesignerAttribute)this._indices.objectAtIndex(index);
				double temp = attribute.doubleValue();
				return (int)temp;
			}
		}

		public virtual void setupIndices()
		{
			// Builds the indices only once. Each of the three axis attributes gets a key of the
			// axis name plus Index, value form, linear parsing, a start value of 0 and the index
			// name that attributeForName looks for.
			if (this._indices == null)
			{
				int index = 3;
				DesignerAttribute attribute = null;
				this._indices = (ThreeDSize)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDSize), 0, 'v');
				this._indices.setDefaultExpressionForm('v');
				this._indices.setKey("Indices");
				while (index-- > 0)
				{
					attribute = (DesignerAttribute)this._indices.objectAtIndex(index);
                    attribute.setKey(NSString.stringWithFormat("{0}Index", ThreeDPoint.PointMathematicalNames.objectAtIndex(index)));
					attribute.setExpressionForm('v');
					attribute.prepareToParse(Constants_DI.ExpressionDataType.DataTypeLinear);
					attribute.setName(Constants_DI.DesignerIndexKey);
					attribute.setShowsUnits(false);
					attribute.setDoubleValue(0.0);
				}
				// Parented recursively to this graphic so the index attributes resolve against it.
				this._indices.setParent(this, true);
			}
		}

		public virtual void setIndexForXAxis(int x, int y, int z)
		{
			// x, y and z go to axes 0, 1 and 2. Only values that differ are set, reverse parsed
			// and unparsed in the document's units.
			DesignerUnitsManager unitsManager = this.document().documentData().unitsManager();
			int index = 3;
			while (index-- > 0)
			{
				DesignerAttribute attribute = this._indices != null ? (DesignerAttribute)this._indices.objectAtIndex(index) : null;
				double value = 0;
				switch (index)
				{
					case 0:
						value = x;
						break;
					case 1:
						value = y;
						break;
					case 2:
						value = z;
						break;
				}
				if (attribute != null && attribute.doubleValue() != value)
				{
					attribute.setDoubleValue(value);
					attribute.reverseParse();
					attribute.unparse(unitsManager);
				}
			}
		}

		public virtual NSObject initWithRepeater(DesignerRepeater repeater, DesignerGraphic firstRepeat)
		{
			DesignerDocument document = repeater.document();
			// Must be called on a fresh graphic. It initializes it in the repeater's document
			// before copying the first repeat.
			if (this.initWithinDocument(document) != null)
			{
				if (repeater.showAsOneObjectInBOM())
				{
					// A repeater shown as one bill-of-materials object keeps no followers for its
					// repeats.
					this.removeFollowerWithinDocument(document, true);
				}
				this._firstRepeat = firstRepeat;
				firstRepeat.copyCommonBitsTo(this);
				// Copies the 3D expressions and values from the first repeat. Both graphics must
				// supply bounds3D.
				this.bounds3D().setExpressionsAndValuesFrom(firstRepeat.bounds3D());
                this.prepareToParse(Constants_DI.ExpressionDataType.DataTypeLength); // 70
                this.setShowsDimensions(false);
				// Indices are added last, after the copied settings, so the repeat keeps its own
				// index values.
				this.setupIndices();
			}
			return this;
		}

		// Drawing...

		public virtual void describeInView(IDesigner3DRenderingProtocol view, Definitions.RenderingFlags renderWith)
		{
		}

		/// <summary>
		/// The drawing and hit-testing hooks below do nothing or return null, false or 0 in the
		/// base class.
		/// </summary>
		public virtual void drawInView(IDesignerRenderingProtocol view, Definitions.RenderingFlags renderWith)
		{
		}

		public virtual NSBezierPath bezierPathInView(IDesignerRenderingProtocol view, Definitions.RenderingFlags renderWith)
		{
			return null;
		}

		public virtual void drawHandlesInView(IDesignerRenderingProtocol view, Definitions.RenderingFlags renderWith)
		{
		}

		public virtual void drawInGraphicView(IDesignerRenderingProtocol view, Definitions.RenderingFlags renderWith)
		{
		}

		public virtual DesignerGraphic graphicUnderPoint(DPPoint point, bool selectedIsOkay, IDesignerRenderingProtocol view)
		{
			return null;
		}

		public virtual NSBezierPath bezierPathFor2DBounds(DPRect bounds2D, bool showSpecialFace)
		{
			return null;
		}

		public virtual bool underPoint(DPPoint point, IDesignerRenderingProtocol view)
		{
			return false;
		}

		public virtual int knobWithinWidth(double widthTolerance, double heightTolerance, DPPoint point, IDesignerRenderingProtocol view)
		{
			return 0;
		}

		public virtual int knobUnderPoint(DPPoint point, IDesignerRenderingProtocol view)
		{
			return 0;
		}

		// Static methods...
		private static object callInitialize = initialize();
		static DesignerGraphic() { } // an explicit class constructor runs initialize() at the class's first use


	}

}
