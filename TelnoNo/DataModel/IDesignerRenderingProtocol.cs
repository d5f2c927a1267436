/*
 * Defines what a view must supply to the designer data model. That covers its identity, controller
 * and view manager, and the current selection split into attributes, dimensions, graphics and
 * faces. It also covers the view's kind (printable, OpenGL, 2D, 3D or cutting diagram) and the
 * document, geometry and viewing data the view shows. Node code passes a view of this type when
 * counting and fetching children, and calls the invalidate members to request redraws.
 */
using System;
using NextStep.Definitions;
using NextStep;

namespace TelnoNo.DataModel
{
	public interface IDesignerRenderingProtocol
	{
		void setupFromController ();
		void setIdentifier (int identifier);
		int identifier ();
		DesignerDocumentWindowController controller ();
		DesignerViewManager viewManager ();
		bool isSelected (NSObject obj);
		DesignerSelection selectedItems ();
		Vector selectedAttributes ();
		Vector selectedDimensions ();
		Vector selectedGraphics ();
		Vector selectedFaces ();
		bool isPrintableView ();
		bool isOpenGLView ();
		bool is2DView ();
		bool is3DView ();
		DesignerGroup rootObject ();
		DesignerGeometry geometry ();
		DesignerDocument document ();
		DesignerViewingData viewingData ();
		bool isCuttingDiagram ();
		/// <summary>
		/// fitsObjectsAll reports and fitObjectsAll carries out the fit; both take the same all
		/// flag.
		/// </summary>
		bool fitsObjectsAll (bool all);
		void fitObjectsAll (bool all);
		void setViewingData (DesignerViewingData viewingData);
		void setDocument (DesignerDocument document);
		void setGeometry (DesignerGeometry geometry);
		void undoableUpdate ();
		void setIsHasty (bool hasty);
		/// <summary>
		/// invalidateGraphic has a node-only overload and a graphic overload with an explicit haste
		/// flag, while setIsHasty and isHasty hold the view's own hasty setting.
		/// </summary>
		void invalidateGraphics (Vector graphics);
		void invalidateGraphic (DesignerNode graphic);
		void invalidateGraphic (DesignerGraphic graphic, bool haste);
		char orientation ();
		DPPoint updateFrame ();
		bool isHasty ();
		void updateRulers ();
		bool rulersVisible ();
		double marginAroundObjects ();
		void setAllowsRedraw (bool flag);
		void drawPrintAreaInRect (NSRect rect);
		void resizeView ();
		bool viewContainsPoint (DPPoint point);
		double distanceTo3DBounds (ThreeDBlock bounds3D);
		/// <summary>
		/// The longer overload also takes a face char and an origin array. Arrays are passed as
		/// references, so an implementation can write into the caller's array, as getOrigin can
		/// too.
		/// </summary>
		DPPoint objectCoordinatesOfMouseLocation (DPPoint point);
		void updateOrigin2D ();
		DPPoint objectCoordinatesOfMouseLocation (DPPoint point, char face, float[] origin);
		bool getOrigin (float[] origin, NSPoint point);
		Vector orderGraphics (Vector graphics);
		Vector orderFaces (Vector list);
		// MARK: Things that are expected to be part of the view for a DRAWING
		[Obsolete]
		Vector graphics ();
		[Obsolete("May no longer be needed")]
		IBAction cut (NSObject sender);
		[Obsolete("May no longer be needed")]
		IBAction copy (NSObject sender);
		[Obsolete("May no longer be needed")]
		IBAction paste (NSObject sender);
		[Obsolete("May no longer be needed")]
		IBAction delete (NSObject sender);
	}
}
