/*
 * Builds a block graphic from twelve line descriptions and eight point descriptions, which init
 * creates and dealloc releases. Both creation cursors are shared by the whole type and loaded
 * once. describeEdgesInView refills each line's vertices from Designer3DGraphic.makeBasicLine and
 * hands the line to the rendering view.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel {
    public class DesignerBlock : Designer3DGraphic {
        protected static bool BlockClassInitialized = false;
        protected static NSCursor CreateBlockCursor = null;
        protected static NSCursor ConstrainedBlockCursor = null;

        /// <summary>
        /// Loads both cursor images and centres each hot spot, e.g. a 32x32 image gets its hot spot
        /// at (16, 16); the flag turns repeat calls into no-ops.
        /// </summary>
        private static object initialize() {
            if (!BlockClassInitialized) {
                NSImage createImage = (NSImage)NSImage.imageNamed("CreateBlock".MakeGSString()).retain();
                NSImage constrainImage = (NSImage)NSImage.imageNamed("ConstrainBlock".MakeGSString()).retain();
                NSSize createImageSize = createImage.size();
                NSSize constrainImageSize = constrainImage.size();
                CreateBlockCursor = new NSCursor().initWithImage(createImage, Methods_NS.NSMakePoint(createImageSize.width * 0.5,createImageSize.height * 0.5));
                ConstrainedBlockCursor = new NSCursor().initWithImage(constrainImage, Methods_NS.NSMakePoint(constrainImageSize.width * 0.5,constrainImageSize.height * 0.5));
                BlockClassInitialized = true;
            }
            return null;
        }

        /// <summary>
        /// Static initializers run in textual order, so this call must stay below the flag and
        /// cursor fields; placed above them, their initializers would afterwards reset the flag to
        /// false and the cursors to null.
        /// </summary>
        private static object callInitialize = DesignerBlock.initialize();

        protected Designer3DLineDescription[] _blockLines = new Designer3DLineDescription[12];
        protected Designer3DPointDescription[] _blockPoints = new Designer3DPointDescription[8];

        /// <summary>
        /// Default constructor for class DesignerBlock -- you should not use this
        /// Use the "init" method if you really need to allocate and initialize this object
        /// </summary>
        public DesignerBlock() {
        }

        public override NSObject init() {
            base.init();

            Designer3DLineDescription newLine;
            int counter;
            // Counts down from 11 to 0. The increment clause runs after each body, storing the new
            // line at that index and calling setNameTag with the block and then with the line
            // itself.
            for(counter = 12; counter-- > 0; _blockLines[counter] = newLine, newLine.setNameTag(this), newLine.setNameTag(newLine)) {
                newLine = (Designer3DLineDescription)new Designer3DLineDescription().init();
            }
            Designer3DPointDescription newPoint;
            for (counter = 8; counter-- > 0; _blockPoints[counter] = newPoint, newPoint.setNameTag(this), newPoint.setNameTag(newPoint)) {
                newPoint = (Designer3DPointDescription)new Designer3DPointDescription().init();
            }

            return this;
        }

        /// <summary>
        /// Expects init to have filled both arrays; entries left null by the default constructor
        /// would throw here.
        /// </summary>
        public override void dealloc() {
            int counter = 12;
            while(counter-- > 0) {
                _blockLines[counter].release();
            }
            counter = 8;
            while(counter-- > 0) {
                _blockPoints[counter].release();
            }
            base.dealloc();
        }

        public static NSCursor creationCursorConstrained(bool constrained) {
            return constrained ? ConstrainedBlockCursor : CreateBlockCursor;
        }

        public override bool isBlock() {
            return true;
        }


        public override void describeEdgesInView(IDesigner3DRenderingProtocol view) {
            int counter;
            // Each edge index from 11 down to 0 is reset before its vertex buffer is overwritten
            // with the makeBasicLine points, and only then is it described to the view.
            for(counter = 12; counter-- > 0; ) {
                float[][] points = Designer3DGraphic.makeBasicLine(counter);
                _blockLines[counter].reset();
                Methods_NS.memcpy(_blockLines[counter].verticesFloatArrayPointer(),  points);
                view.describe(_blockLines[counter]);
            }
        }
    }
}
