//
// Title:	Designer2DView
//
// Description: The main Designer plan view.
//
using System.Windows.Forms;
using NextStep;


namespace TelnoNo.DataModel
{
    /// <summary>
    /// Flat plan variant of the 3D view: it reports itself as 2D, ignores gimbal rotation, draws no
    /// orientation cube and uses zero perspectivity.
    /// </summary>
    public class Designer2DView : Designer3DView
    {
        public Designer2DView(Panel picView, NSWindow parentWindow)
            : base(picView, parentWindow)
        {
            
        }

        public Designer2DView() : base() { }

        public override bool is2DView()
        {
            return true;
        }

        public override bool is3DView()
        {
            return false;
        }

        /// <summary>
        /// Mouse-driven rotation is ignored, so the plan orientation stays fixed.
        /// </summary>
        public override void gimbalViewWithEvent(NSEvent event_)
        {
            //We don't do this either.
        }

        public override void drawCubetteAtPoint(Definitions.NSPoint point, double size, double fontPts)
        {
        }

        public override void awakeFromNib()
        {
            base.awakeFromNib();
            // Zero perspectivity gives a flat projection; setting it after the base call means
            // that call cannot overwrite it.
            _geometry.setPerspectivity(0.0f);

        }
    }
    /// <summary>
    /// Plan view of the document's cutting list, locked to the 'F' orientation. Selection queries
    /// report follower objects, and drag, copy, cut, paste and duplicate are turned off.
    /// </summary>
    public class Designer2DCuttingDiagram : Designer2DView
    {
        protected  DesignerCuttingDiagramController cuttingDiagramController;

		public Designer2DCuttingDiagram(Panel picView, NSWindow parentWindow) : base(picView, parentWindow)
		{
        }

		public Designer2DCuttingDiagram(){}

		/// <summary>
		/// The root is the cutting list from the document data rather than the base view's root, so
		/// only cutting-diagram content is drawn here.
		/// </summary>
		public override DesignerGroup rootObject()
		{
			//That's our job
			return _document.documentData().cuttingList();
		}

        public override char orientation()
        {
            return 'F';
        }

        public override bool isCuttingDiagram()
        {
            return true;
        }

        public override void setGeometry(DesignerGeometry geometry)
        {
            base.setGeometry(geometry);
            // Forces the geometry to the same 'F' orientation that orientation() reports, after
            // the base has stored it.
            geometry.setOrientation('F');
        }

        /// <summary>
        /// Groups created for cutting diagrams show their name and outline, stay selectable, list
        /// contained items separately in the BOM, and appear only in cutting diagrams.
        /// </summary>
        public override void initNewGroupForCuttingDiagrams(DesignerGroup group)
        {
            group.setShowsName(true);
            group.setIsVisible(true);
            group.setDrawsStroke(true);
            group.setIsSelectable(true);
            group.setShowAsOneObjectInBOM(false);
            group.setSnapsToContainedObjects(true);
            group.setShowsContainedDimensions(true);
            group.setAppearsOnlyInCuttingDiagrams(true);

        }
		#pragma warning disable 0672 // member overrides obsolete member
		public override void mouseDown (NSEvent event_)
		{
			// With Option held the click is not passed to the base view, so it neither selects nor
			// drags.
			bool optionKeyDown = (event_.modifierFlags () & Constants_NS.NSAlternateKeyMask) !=0;

			if (!optionKeyDown) // no contextual menu desired
				base.mouseDown (event_);
		}

        public override void drawGraphic_withRenderingFlags(DesignerGraphic graphic, NextStep.Definitions.RenderingFlags renderWith)
        {
            // Refreshes follower orientation before drawing; the cast requires the graphic to be a
            // Designer3DGraphic.
            graphic.updateFollowerOrientationNow(true);
            base.drawGraphic_withRenderingFlags((Designer3DGraphic)graphic, renderWith);
        }

        public override double marginAroundObjects()
        {
            // Half the saw kerf in view units, e.g. kerf 3 at zoom 2 gives 3 / 2 / 2 = 0.75.
            double margin = _document.unitsManager().sawKerf() / 2.0f / _geometry.zoomFactor();
            return margin;
        }

        /// <summary>
        /// Selection queries return the follower counterparts of the selected items.
        /// </summary>
        public override Vector selectedFaces()
        {
            return selectedItems().selectedFollowerFaces();
        }
        public override Vector selectedGraphics()
        {
            return selectedItems().selectedFollowerGraphics();
        }
        public override Vector selectedAttributes()
        {
            return selectedItems().selectedFollowerAttributes();
        }
        public override Vector selectedDimensions()
        {
            return selectedItems().selectedFollowerDimensions();
        }

        /// <summary>
        /// Returning NSDragOperationNone refuses every drop onto this view.
        /// </summary>
        public override int dragOperationForDraggingInfo(NSObject sender)
        {
            //We don't accomplish drags by ourselves in the <b>Designer2DCuttingDiagram</b>.
            return Constants_NS.NSDragOperationNone;
        }

        /// <summary>
        /// Edit actions do nothing here and return null; validateMenuItem also disables their menu
        /// items.
        /// </summary>
        public override IBAction duplicate(NSObject sender)
        {
            return null; //No-op in this subclass!
        }
        public override IBAction paste(NSObject sender)
        {
            return null; //No-op in this subclass!
        }
        public override IBAction copy(NSObject sender)
        {
            return null; //No-op in this subclass!
        }
        public override IBAction cut(NSObject sender)
        {
            return null; //No-op in this subclass!
        }


		#pragma warning restore 0672 

        public override bool validateMenuItem(NSMenuItem item)
		{
            SEL selector = item.action();
            // Resizing, duplicate, delete and clipboard commands are greyed out; every other item
            // is decided by the base view.
            if (selector == new SEL("makeNaturalSize:") ||
                selector == new SEL("makeSameHeight:") ||
                selector == new SEL("makeSameWidth:") ||
                selector == new SEL("duplicate:") ||
                selector == new SEL("delete:") ||
                selector == new SEL("paste:") ||
                selector == new SEL("copy:") ||
                selector == new SEL("cut:"))
            {
                return false;
            }

            return base.validateMenuItem(item);
		}
	}

}
