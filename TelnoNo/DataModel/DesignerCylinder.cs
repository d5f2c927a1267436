/*
 * Models a cylinder graphic whose axis follows one face orientation character, stored in
 * _primaryFace. Drawing runs through describeInView. It turns that face, or in a cutting diagram a
 * face derived from the follower, into an axis on a Designer3DCylinderDescription kept by the
 * object, and hands that description to the view. Rotations remap the primary face before the
 * inherited rotation runs. The face is saved to the property list under the PrimaryFace key and
 * restored from it. Class-level setup loads two cursor images once, through a static field
 * initializer that the explicit static constructor makes run at first use of the class.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerCylinder : Designer3DGraphic
    {
        protected static NSCursor CreateCylinderCursor = null;
        protected static NSCursor ConstrainedCylinderCursor = null;


        /// <summary>
        /// Builds both creation cursors once, and the flag turns any later call into a no-op; each
        /// hotspot is the image centre, so a 16 by 16 image gives the point (8, 8).
        /// </summary>
        private static object initialize()
        {
            if (CylinderClassInitialized != true)
            {
                NSImage cImage;
                NSImage coImage;
                NSSize cImageSize;
                NSSize coImageSize;

                cImage = NSImage.imageNamed(NSObject.ns("CreateCylinder"));
                coImage = NSImage.imageNamed(NSObject.ns("ConstrainCylinder"));
                cImageSize = cImage.size();
                coImageSize = coImage.size();
                CreateCylinderCursor =
                    new NSCursor().
                        initWithImage(cImage,
                                      Methods_NS.NSMakePoint(cImageSize.width * 0.5f, cImageSize.height * 0.5f));
                ConstrainedCylinderCursor =
                    new NSCursor().
                        initWithImage(coImage,
                                      Methods_NS.NSMakePoint(coImageSize.width * 0.5f, coImageSize.height * 0.5f));
                CylinderClassInitialized = true;
            }
            return null;
        }
        protected static bool CylinderClassInitialized = false;

        /// <summary>
        /// Returns the constrained cursor when constrained is true, otherwise the plain creation
        /// cursor; both stay null until initialize has run.
        /// </summary>
        public static NSCursor creationCursorConstrained(bool constrained)
        {
            return constrained ? ConstrainedCylinderCursor : CreateCylinderCursor;
        }
        public static NSObject DesignerPrimaryFaceKey = NSObject.ns("PrimaryFace");
        /// <summary>
        /// Static initializers run in text order, so this field must stay below the cursor
        /// declarations; placed above them, their "= null" initializers would run afterwards and
        /// clear the cursors just built.
        /// </summary>
        private static object callInitialize = initialize();
        static DesignerCylinder() { } // an explicit class constructor runs initialize() at the class's first use

        /// <summary>
        /// Created in init and released in dealloc, this single description is reconfigured by
        /// setAxis on every describe call.
        /// </summary>
        Designer3DCylinderDescription _description;
        /// <summary>
        /// Holds an orientation character; the rotation code moves it among 'R', 'F', 'L', 'B', 'T'
        /// and 'U', and leaves 'S' as it is.
        /// </summary>
        protected char _primaryFace;
        public override NSObject init()
        {
            base.init();
            _description = (Designer3DCylinderDescription) new Designer3DCylinderDescription().init();
            return this;
        }
        public override void dealloc()
        {
            if (_description != null) _description.release();
            base.dealloc();
        }
        public virtual void setPrimaryFace(char primaryFace) { _primaryFace = primaryFace;}

        public override void copyCommonBitsTo(NSObject newObject)
        {
            DesignerCylinder cloneCopy = (DesignerCylinder) newObject;
            base.copyCommonBitsTo(cloneCopy);
            // Only the primary face is added to what the base class copies.
            cloneCopy.setPrimaryFace(_primaryFace);
        }
        
        public virtual void describeInView(IDesigner3DRenderingProtocol view, bool withLines, bool faces, bool tangents)
        {
            char orientation;
            // In a cutting diagram with a follower, the face narrows to two choices: 'F' when the
            // follower's orientation equals the primary face, 'R' otherwise. For example, primary
            // face 'T' with follower orientation 'T' gives 'F'.
            if ((view.isCuttingDiagram() == true) && (follower() != null))
                orientation = ((((DesignerGraphic) follower()).followerOrientation() == _primaryFace) ? 'F' : 'R');
            else
                orientation = _primaryFace;
            // axisForOrientation turns the chosen orientation into an axis, and setAxis receives
            // it together with the three drawing flags.
            int axis = (int) axisForOrientation(orientation);
            _description.setAxis(axis, withLines, faces, tangents);
            ((IDesignerDescriptionProtocol) view).describe(_description, tangents);
        }

        /// <summary>
        /// Each describe entry point picks one flag set: faces only, edges as lines only, or
        /// tangents only; renderWith is not consulted here.
        /// </summary>
        public override void describeFacesInView(IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            describeInView(view, false, true, false);
        }
        
        public override void describeEdgesInView(IDesigner3DRenderingProtocol view)
        {
            describeInView(view, true, false, false);
        }
        
        public override void describeDizzyLinesInView(IDesigner3DRenderingProtocol view)
        {
            // Tags the description with the view's current object before the tangent-only pass.
            _description.setNameTag(view.currentObject());
            describeInView(view, false, false, true);
        }
        
        public override bool isCylinder()
        {
            return true;
        }
        
        public override bool showsSpecialFaceInView(IDesignerRenderingProtocol view)
        {
            // True when the view's geometry is parallel to the primary face orientation.
            return view.geometry().parallelToOrientation(_primaryFace);
        }

        public override void rotateAroundPoint(DPPoint point, bool rotateDimensions, IDesignerRenderingProtocol view, char orientation, bool clockwise)
        {
            // Each branch pairs a turn about one face with the opposite turn about the opposite
            // face, as both describe the same rotation. Here the face cycles 'R' to 'F' to 'L' to
            // 'B' and back, so primary face 'R' turned clockwise about 'T' becomes 'F'. Faces on
            // the axis itself match no case and stay.
            if ((orientation == 'T' && clockwise == true) || (orientation == 'U' && clockwise == false))//Result of rotation around U axis
            {
                switch (_primaryFace)
                {
                    case 'R':
                        _primaryFace = 'F';
                        break;
                    case 'F':
                        _primaryFace = 'L';
                        break;
                    case 'L':
                        _primaryFace = 'B';
                        break;
                    case 'B':
                        _primaryFace = 'R';
                        break;
                }

            }
            else if ((orientation == 'T' && clockwise == false) || (orientation == 'U' && clockwise == true))//Result of rotation around U axis
            {
                // The reverse cycle: 'R' to 'B' to 'L' to 'F' and back to 'R'.
                switch (_primaryFace)
                {
                    case 'R':
                        _primaryFace = 'B';
                        break;
                    case 'B':
                        _primaryFace = 'L';
                        break;
                    case 'L':
                        _primaryFace = 'F';
                        break;
                    case 'F':
                        _primaryFace = 'R';
                        break;
                }
            }
            else if ((orientation == 'R' && clockwise == true) || (orientation == 'L' && clockwise == false))
            {
                // A turn about the R/L axis cycles 'T' to 'B' to 'U' to 'F' and back; 'R' and 'L'
                // stay.
                switch (_primaryFace)
                {
                    case 'T':
                        _primaryFace = 'B';
                        break;
                    case 'B':
                        _primaryFace = 'U';
                        break;
                    case 'U':
                        _primaryFace = 'F';
                        break;
                    case 'F':
                        _primaryFace = 'T';
                        break;
                }
            }
            else if ((orientation == 'R' && clockwise == false) || (orientation == 'L' && clockwise == true))
            {
                // The reverse cycle about the R/L axis: 'T' to 'F' to 'U' to 'B' and back to 'T'.
                switch (_primaryFace)
                {
                    case 'T':
                        _primaryFace = 'F';
                        break;
                    case 'F':
                        _primaryFace = 'U';
                        break;
                    case 'U':
                        _primaryFace = 'B';
                        break;
                    case 'B':
                        _primaryFace = 'T';
                        break;
                }
            }
            else if ((orientation == 'F' && clockwise == true) || (orientation == 'B' && clockwise == false))
            {
                // A turn about the F/B axis cycles 'R' to 'U' to 'L' to 'T' and back; 'S', 'F' and
                // 'B' keep their value.
                switch (_primaryFace)
                {
                    case 'R':
                        _primaryFace = 'U';
                        break;
                    case 'U':
                        _primaryFace = 'L';
                        break;
                    case 'L':
                        _primaryFace = 'T';
                        break;
                    case 'T':
                        _primaryFace = 'R';
                        break;
                    case 'S':
                        break;
                }
            }
            else if ((orientation == 'F' && clockwise == false) || (orientation == 'B' && clockwise == true))
            {
                // The reverse cycle about the F/B axis: 'R' to 'T' to 'L' to 'U' and back to 'R'.
                switch (_primaryFace)
                {
                    case 'R':
                        _primaryFace = 'T';
                        break;
                    case 'T':
                        _primaryFace = 'L';
                        break;
                    case 'L':
                        _primaryFace = 'U';
                        break;
                    case 'U':
                        _primaryFace = 'R';
                        break;
                    case 'S':
                        break;
                }
            }
            // The base rotation runs after the face is remapped, with the same arguments; an
            // orientation that matches no branch leaves the face unchanged but still reaches the
            // base.
            base.rotateAroundPoint(point, rotateDimensions, view, orientation, clockwise);
        }

        public override NSMutableDictionary propertyListRepresentation()
        {
            NSMutableDictionary repDict = base.propertyListRepresentation();

            // Stored as a string through stringFromOrientation, which
            // initFromPropertyListRepresentation reads back with orientationFromString.
            repDict.setObject(DesignerGeometry.stringFromOrientation(_primaryFace), (NSString) DesignerCylinder.DesignerPrimaryFaceKey);
            return repDict;
        }

        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            base.initFromPropertyListRepresentation(dict, document);

            NSObject primaryFaceRep;

            // When the key is absent, the primary face keeps its current value.
            if ((primaryFaceRep = dict.objectForKey((NSString) DesignerPrimaryFaceKey)) != null)
                setPrimaryFace(DesignerGeometry.orientationFromString((NSString) primaryFaceRep));
            return this;
        }
    }
}
