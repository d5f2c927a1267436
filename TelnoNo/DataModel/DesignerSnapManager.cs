/*
 * Computes a snapping correction for graphics being dragged or resized, draws reference lines for
 * it, and keeps the object-snap preference controls in step with the shared preferences.
 * smartOffset drives one pass. It first assigns the root object to every snap object and resets
 * them. It then gives each moving graphic its shifted and margin-expanded bounds. Next it asks
 * each sessile snap object whether it adjusted an offset, and keeps the smallest correction per
 * axis in the inherited _offset and _isValid fields. Finally it applies that correction across the
 * whole tree and returns it.
 */
using System;

using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerSnapManager : DesignerSnapObject
	{
		
		/// <summary>
		/// Moving graphics from the latest smartOffset call; updateSnapForGraphics skips any
		/// sessile graphic that is, or lies inside, this set, so nothing snaps to itself.
		/// </summary>
		protected Vector _graphics;
		
		/// <summary>
		/// Outlets filled by updateView from the shared preferences; each has an action method
		/// below that writes its value back.
		/// </summary>
		public NSButton objectSnapCheckbox;

		public NSColorWell objectSnapColorWell;
		public NSTextField objectSnapTextField;
		public NSSlider objectSnapSlider;
	
		/// <summary>
		/// The manager has no graphic of its own, so it is initialised with a null graphic.
		/// </summary>
		public override NSObject init() {
			return initForGraphic(null);
		}
	
		/// <summary>
		/// Walks every descendant of group from the highest index down, handing each snap object
		/// the same root; nested groups are always entered, whatever their snapsToContainedObjects
		/// setting.
		/// </summary>
		public virtual void forGraphicsInGroup(DesignerGroup group, DesignerGroup rootObject) {
			Vector graphics = group.graphics();
			int g = graphics.count();
			while (g-- != 0) {
				DesignerGraphic graphic = (DesignerGraphic) graphics.objectAtIndex(g);
				graphic.snapObject().recursivelySetRootObject(rootObject);
				if (graphic.isGroup())
					forGraphicsInGroup((DesignerGroup) graphic, rootObject);
			}
		}

		public virtual void resetGroup(DesignerGroup group) {
			Vector graphics = group.graphics();
			int g = graphics.count();
			while (g-- != 0) {
				DesignerGraphic graphic = (DesignerGraphic) graphics.objectAtIndex(g);
				graphic.snapObject().reset();
				if (graphic.isGroup())
					resetGroup((DesignerGroup) graphic);
			}
		}
	
		/// <summary>
		/// The root is assigned before anything is reset, then the root's snap object, then every
		/// descendant, and the manager's own state last.
		/// </summary>
		public virtual void resetWithRootObject(DesignerGroup rootObject) {
			forGraphicsInGroup(rootObject, rootObject);
			rootObject.snapObject().reset();
			resetGroup(rootObject);
			reset();
		}
	
		/// <summary>
		/// Each snap object draws with the same flag, and groups are always descended into.
		/// </summary>
		public virtual void drawReferenceLines(bool dolines, DesignerGroup group, IDesignerRenderingProtocol view) {
			Vector graphics = group.graphics();
			int g = graphics.count();
			while (g-- != 0) {
				DesignerGraphic graphic = (DesignerGraphic) graphics.objectAtIndex(g);
				graphic.snapObject().drawReferenceLines(dolines, view);
				if (graphic.isGroup())
					drawReferenceLines(dolines, (DesignerGroup) graphic, view);
			}
		}
	
		/// <summary>
		/// Draws only when a snap was found: the whole tree is drawn once with true and once with
		/// false, then every snap object and the manager are reset.
		/// </summary>
		public override void drawReferenceLines(bool dolines, IDesignerRenderingProtocol view) { 
			if (_isValid) {
				DesignerGroup rootObject = view.rootObject();
				drawReferenceLines(true, rootObject, view);
				drawReferenceLines(false, rootObject, view);
				resetWithRootObject(rootObject);
			}
		}
	
		/// <summary>
		/// Does nothing unless a snap was found; otherwise the offset reaches the graphic and, for
		/// a group, every descendant, without checking snapsToContainedObjects.
		/// </summary>
		public virtual void applyThresholdOffset_forGraphic(DPPoint offset, DesignerGraphic graphic) {
			if (_isValid) {
				DesignerSnapObject snapObject = graphic.snapObject();
				snapObject.applyThresholdOffset(offset);
				if (graphic.isGroup()) 
					applyThresholdOffset_forGraphics(offset, ((DesignerGroup)graphic).graphics());
			}
		}
	
		public virtual void applyThresholdOffset_forGraphics(DPPoint offset, Vector graphics) {
			int count = graphics.count();
			while (count-- != 0) applyThresholdOffset_forGraphic(offset, (DesignerGraphic)
										graphics.objectAtIndex(count));
		}
		
		/// <summary>
		/// Gives one moving graphic its bounds shifted by the drag offset and inset by minus the
		/// view margin, together with the shared moving bounds, knob and root bounds.
		/// </summary>
		public virtual void setSnapOffset_setSnapOffset_forGraphic_inView_moving2DBounds_movingKnob_root2DBounds(
													DPPoint offset, DesignerGraphic graphic, 
													IDesignerRenderingProtocol view,  DPRect moving2DBounds,
													int movingKnob, DPRect root2DBounds) {

			DesignerSnapObject snapObject = graphic.snapObject();
			DPRect graphic2DBounds = graphic.bounds2DInView(view);
			double margin = view.marginAroundObjects();
			// apply the offsets to the bounds as if they had been moved already
			graphic2DBounds = Methods_di.DPInsetRect(Methods_di.DPOffsetRect(graphic2DBounds, offset.x, offset.y), -margin, -margin);
			// now the snap object has what it needs to set correct offsets
			snapObject.set2DBounds(graphic2DBounds, moving2DBounds, movingKnob, root2DBounds);
			
			// A group's members get their own bounds only when the group snaps to contained
			// objects; otherwise only the group's outer bounds take part.
			if (graphic.isGroup()) {
				DesignerGroup group = (DesignerGroup) graphic;
				if (group.snapsToContainedObjects())
					setSnapOffset_setSnapOffset_forGraphics_inView_moving2DBounds_movingKnob_root2DBounds(offset, group.graphics(),
																									view, moving2DBounds, movingKnob, root2DBounds);
			}
		}

		public virtual void setSnapOffset_setSnapOffset_forGraphics_inView_moving2DBounds_movingKnob_root2DBounds( 
													DPPoint offset, Vector graphics, 
													IDesignerRenderingProtocol view,  DPRect moving2DBounds,
													int movingKnob, DPRect root2DBounds) {
			
			int count = graphics.count();
			while (count-- != 0) setSnapOffset_setSnapOffset_forGraphic_inView_moving2DBounds_movingKnob_root2DBounds(
													offset, (DesignerGraphic) graphics.objectAtIndex(count), 
													view,  moving2DBounds, movingKnob, root2DBounds);
		}
	
		/// <summary>
		/// Keeps the smaller correction. A stored 0 means none yet and is always replaced.
		/// Otherwise current wins if its magnitude is below the stored one plus 0.01. With a stored
		/// 3, a current 2 or 3.005 replaces it and returns true, while 5 leaves it and returns
		/// false.
		/// </summary>
		public virtual bool adjustDelta(ref double offset, double current) {
			if ((offset == 0) || Math.Abs(current) < Math.Abs(offset) + 1e-2f) {
				offset = current;
				return true;
			} else return false;
		}
	
		public virtual bool adjustOffset(DPPoint offset) {
			bool changed = false;
			// The non-short-circuit |= makes sure the y axis is still checked when x already
			// changed.
			changed |= adjustDelta(ref _offset.x, offset.x);
			changed |= adjustDelta(ref _offset.y, offset.y);
			return changed;
		}

		/// <summary>
		/// Merges one snap object's offset into the manager. The root is skipped when it is
		/// invisible, and _isValid is set only when a merged axis actually changed.
		/// </summary>
		public virtual void updateSnapObject(DesignerSnapObject snapObject, DesignerGraphic sessileGraphic, IDesignerRenderingProtocol view) {
			DesignerGroup rootObject =	view.rootObject();
			if ((rootObject != sessileGraphic) || rootObject.isVisible()) {
				double margin = view.marginAroundObjects();
				DPRect graphic2DBounds = Methods_di.DPInsetRect(sessileGraphic.bounds2DInView(view), -margin, -margin);
				// The margin flag is false only when the view margin is exactly zero.
				bool useMargin = (margin != 0);
				if (snapObject.didAdjustOffsetWithMargin(useMargin, sessileGraphic, graphic2DBounds)) {
					DPPoint offset = snapObject.offset();
					if (adjustOffset(offset)) _isValid = true;
				}
			}
		}

		/// <summary>
		/// Tests every moving graphic, and the members of moving groups that snap to contained
		/// objects, against one sessile graphic. It then repeats this with each member of a sessile
		/// group as the new sessile graphic.
		/// </summary>
		public virtual void updateSnapForGraphics(Vector graphics, DesignerGraphic sessileGraphic, IDesignerRenderingProtocol view) {
			if (!sessileGraphic.isOrHasAncestorInGraphics(_graphics)) {
				int count = graphics.count();
				while ((count--) > 0) {
					DesignerGraphic graphic = (DesignerGraphic) graphics.objectAtIndex(count);
					DesignerSnapObject snapObject = graphic.snapObject();
					// A moving graphic is not tested against a sessile graphic that is itself or
					// one of its ancestors.
					if (!sessileGraphic.isEqualToOrAncestorOf(graphic)) {
						updateSnapObject(snapObject, sessileGraphic, view);
					}
					if (graphic.isGroup()) {
						DesignerGroup group = (DesignerGroup) graphic;
						Vector graphics2 = group.graphics();
						if (group.snapsToContainedObjects())
							updateSnapForGraphics(graphics2, sessileGraphic, view);
					}
				}
				if (sessileGraphic.isGroup()) {
					DesignerGroup group = (DesignerGroup)sessileGraphic;
					if (group.snapsToContainedObjects()) {
						Vector graphics2 = group.graphics();
						count = graphics2.count();
						while ((count--) > 0) {
							// Reassigning the parameter is harmless here, because the loop reads
							// from graphics2 and the original graphics list is passed unchanged.
							sessileGraphic = (DesignerGraphic) graphics2.objectAtIndex(count);
							updateSnapForGraphics(graphics, sessileGraphic, view);
						}
					}
				}
			}
		} 
		
	
		/// <summary>
		/// Both the moving bounds and the root bounds are shifted by the offset and inset by minus
		/// the margin. This puts them in the same frame as the per-graphic bounds set in the next
		/// steps.
		/// </summary>
		public virtual DPPoint smartOffset(DPPoint offset, Vector graphics, IDesignerRenderingProtocol view, 
																	DPRect moving2DBounds, int movingKnob) {
			DesignerGroup rootObject = view.rootObject();
			DPRect root2DBounds = rootObject.bounds2DInView(view);
			double margin = view.marginAroundObjects();
			_graphics = graphics;

			moving2DBounds = Methods_di.DPInsetRect(Methods_di.DPOffsetRect(moving2DBounds, offset.x,offset.y),
																						-margin,-margin);
			root2DBounds = Methods_di.DPInsetRect(Methods_di.DPOffsetRect(root2DBounds, offset.x,offset.y),-margin,-margin);
			// An invisible root contributes a zero rect instead of its frame.
			if (!rootObject.isVisible())
				root2DBounds = Constants_DI.DPZeroRect;
			
			resetWithRootObject(rootObject);
			setSnapOffset_setSnapOffset_forGraphics_inView_moving2DBounds_movingKnob_root2DBounds(offset, graphics, 
											view, moving2DBounds, movingKnob, root2DBounds);
			updateSnapForGraphics(graphics, rootObject, view);
			// The accumulated correction is spread through the entire tree from the root, not only
			// over the moving graphics.
			applyThresholdOffset_forGraphic(_offset, rootObject);
			return _offset;
		}
		public virtual void updateView() {
			NSColor snapColor = DesignerPreferences.sharedPreferences().objectSnapColor();
			double snapRadius = DesignerPreferences.sharedPreferences().objectSnapRadius();
			bool snapEnabled = DesignerPreferences.sharedPreferences().objectSnapEnabled();

			objectSnapCheckbox.setState((snapEnabled ? eButtonStates.NSOnState : eButtonStates.NSOffState));
			objectSnapColorWell.setColor(snapColor);
			objectSnapSlider.setDoubleValue(snapRadius);
			// One decimal place is shown, so a radius of 3 displays as 3.0 and 2.46 as 2.5.
			objectSnapTextField.setStringValue(NSString.stringWithFormat("{0:f1}", snapRadius));
		}
	
		/// <summary>
		/// Each action stores the control's value in the shared preferences and posts
		/// DesignerPreferenceDidChange with the manager as the object; each returns null.
		/// </summary>
		public virtual IBAction objectSnapCheckboxAction(NSObject sender) {
			DesignerPreferences.sharedPreferences().setObjectSnapEnabled((((NSButton) sender).state() == eButtonStates.NSOnState));
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerPreferenceDidChange, this);
			return null;
		}
	
		public virtual IBAction objectSnapColorWellAction(NSObject sender) { 
			DesignerPreferences.sharedPreferences().setObjectSnapColor(((NSColorWell) sender).color());
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerPreferenceDidChange, this);
			return null;
		}
	
		public virtual IBAction objectSnapTextFieldAction(NSObject sender) { 
			// The text field and the slider are handled identically, reading the value through a
			// dynamic doubleValue call on the sender.
			DesignerPreferences.sharedPreferences().setObjectSnapRadius((double)sender.call(new SEL("doubleValue")));
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerPreferenceDidChange, this);
			return null;
		}
	
		public virtual IBAction objectSnapSliderAction(NSObject sender) { 
			DesignerPreferences.sharedPreferences().setObjectSnapRadius((double)sender.call(new SEL("doubleValue")));
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerPreferenceDidChange, this);
			return null;
		}
	}
}
