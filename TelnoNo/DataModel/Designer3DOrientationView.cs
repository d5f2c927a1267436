/*
 * Draws a small labelled orientation cube in an OpenGL view and turns mouse drags into rotation
 * angles for the shared inspector. Each redraw runs in a fixed order: it clears and rebuilds the
 * transform stack, builds a projection from the geometry's perspectivity, zoom and eye distance,
 * applies the stored quaternion, then draws the cube faces that point toward the viewer and
 * outlines them. The projection array written by setupCamera is shared state: every point
 * projection, unprojection and image-scale helper reads its entries 0, 3, 5, 7, 10, 11, 14 and 15.
 * awakeFromNib (called directly by initWithFrame) must run before any drawing, because it creates
 * the geometry, renderer, eye transform and view manager. Many protocol members are empty or
 * return fixed values.
 */
using System;
using GLExtras;
using NextStep;
using NextStep.Definitions;
using TelnoNo.Protocols;
using IBAction = NextStep.IBAction;
using IBOutlet = NextStep.IBOutlet;
using SEL = NextStep.SEL;
using Console = System.Console;
using Math = System.Math;
using Rect = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
using Bitmap = System.Drawing.Bitmap;
using Image = System.Drawing.Image;
using Graphics = System.Drawing.Graphics;
using Marshal = System.Runtime.InteropServices.Marshal;
using DI;
using CGPoint = System.Drawing.Point;

namespace TelnoNo.DataModel
{
    public class Designer3DOrientationView : NSOpenGLView,IDesigner3DRenderingProtocol
    {
        /// <summary>
        /// Multiplier from mouse-drag pixels to the angle values sent to the inspector sliders; a
        /// 10-pixel drag moves an angle by 5.
        /// </summary>
        private const float ANGLE_SCALE = 0.5f;

        /// <summary>
        /// OpenGL enum values passed to GLMonitor.Gl calls, kept here as plain integers.
        /// </summary>
        private const int GL_LINE_LOOP = 0x0002;
        private const int GL_DEPTH_BUFFER_BIT = 0x0100;
        private const int GL_LESS = 0x0201;
        private const int GL_ENABLE_BIT = 0x2000;
        private const int GL_LINE_SMOOTH = 0x0B20;
        private const int GL_DEPTH_TEST = 0x0B71;
        private const int GL_EXTENSIONS = 0x1F03;

        protected NSPoint _mouseLocation;
        protected DesignerGeometry _geometry;
        protected Designer3DOpenGLRenderer _renderer;
        protected DesignerViewManager _viewManager;
        public DesignerInspectorController _inspector;
        /// <summary>
        /// Stack of transforms. scale, translate and rotate change its top entry in place;
        /// setupScene rebuilds it on every redraw with one fresh transform.
        /// </summary>
        protected NSMutableArray _transformStack;
        /// <summary>
        /// Camera transform. setupScene clears it each frame before setupCamera applies its
        /// translations and rotation, so these steps do not pile up across redraws.
        /// </summary>
        protected Designer3DTransform _eyeTransform;
        protected NSMutableArray _renderSettingsStack;
        protected RenderSettings _renderSettings;
        /// <summary>
        /// Rotation that orientEye applies to the top of the transform stack; setQuaternion
        /// overwrites it and awakeFromNib seeds it with (1, 0, 0, 0).
        /// </summary>
        protected float[] _quaternion = new float[ 4 ];
        /// <summary>
        /// Angle change built up during the current drag; mouseUp folds it into _eulerAngles and
        /// resets it to zero.
        /// </summary>
        protected float[] _eulerOffset = new float[ 3 ];
        /// <summary>
        /// Base angles read from the inspector at mouseDown; the slider values during a drag are
        /// this base plus _eulerOffset.
        /// </summary>
        protected float[] _eulerAngles = new float[ 3 ];
        /// <summary>
        /// Holds the projection array and the eye vectors returned by the accessors below.
        /// </summary>
        protected __openGLData _openGLData = new __openGLData( true );
        public __extensionSupport _extensionSupport;
        /// <summary>
        /// Set only by initWithFrame, which marks views created in code with an explicit pixel
        /// format.
        /// </summary>
        protected bool __usingCustomPixelFormat;

        /// <summary>
        /// Set by beginOptimizedGimbal and reset by endOptimizedGimbal; isOptimizedGimbalEnabled
        /// reports it.
        /// </summary>
        protected bool _optimizedGimbal;
        protected bool _optimizedGimbalReady;

        public Designer3DOrientationView() { }

        public Designer3DOrientationView( System.Windows.Forms.Control control, NSWindow parentWindow ) : base( control, parentWindow ) { }

        public virtual float[] eyeDirection()
        {
            return this._openGLData.eyeDirection;
        }

        public virtual float[] eyeLocation()
        {
            return this._openGLData.eyeLocation;
        }

        public virtual float[] eyeUp()
        {
            return this._openGLData.eyeUp;
        }

        /// <summary>
        /// Scores how directly a face points against the given direction by negating their dot
        /// product. Example: direction (0,0,-1) and face T, whose normal is (0,0,1), give a dot of
        /// -1 and a score of 1, the highest possible for unit vectors.
        /// </summary>
        public virtual double facingOfFace( char face, float[] direction )
        {
            float[] normal = new float[3];
            getNormal( normal, face );

            return -FloatMath.ofLength_dotVec_withVec( 3, direction, normal );
        }

        /// <summary>
        /// Returns the index of the first largest value among the first length entries, so on a tie
        /// the earliest index wins. array[0] is read even when length is 0 or 1, and then 0 is
        /// returned.
        /// </summary>
        public virtual int maxIndexOf( float[ ] array, int length )
        {
            int i;
            int maxIndex = 0;
            float maxValue = array[ 0 ];
            for ( i = 1; i < length; i++ )
                if ( array[ i ] > maxValue )
                {
                    maxValue = array[ i ];
                    maxIndex = i;
                }

           return maxIndex;
        }

        /// <summary>
        /// Picks the face whose normal most opposes the direction by scoring all six faces and
        /// taking the maximum. Ties go to the first face in the order F, B, L, R, T, U.
        /// </summary>
        public virtual char orientationForDirection( float[] direction )
        {
            var facing = new float[ 6 ];
            var faces = new[] { 'F', 'B', 'L', 'R', 'T', 'U' };
            int i;

            for ( i = 0; i < 6; i++ )
                facing[ i ] = ( float )facingOfFace( faces[ i ], direction );
            int which = maxIndexOf( facing, 6 );

            return faces[ which ];
        }

        public virtual char orientation()
        {
            return _geometry.orientation();
        }

        /// <summary>
        /// Takes the viewing direction (0,0,-1) in eye space and rotates it back into model space
        /// with the inverse of the eye rotation. It then scores the face against that direction.
        /// </summary>
        public virtual double facingOfFace( char face )
        {
            var direction = new[] {0f, 0f, -1f};
            eyeTransform().applyInverseRotationTo( direction );

            return facingOfFace( face, direction );
        }

        public virtual float[] projection()
        {
            return _openGLData.projection;
        }

        /// <summary>
        /// Maps a face letter to the axis of its normal: F/B to 1 (y), R/L to 0 (x), U/T to 2 (z).
        /// Any other character gives -1.
        /// </summary>
        public virtual int axisForFace( char face )
        {
            return face == 'F' || face == 'B' ? 1 :
                   face == 'R' || face == 'L' ? 0 :
                   face == 'U' || face == 'T' ? 2 : -1;
        }

        /// <summary>
        /// Gives the sign of the face normal along its axis. B, R and T are positive; F, L and U
        /// are negative; an unknown face gives 0.
        /// </summary>
        public virtual int signForFace( char face )
        {
            return face == 'F' ? -1 :
                   face == 'B' ? 1 :
                   face == 'R' ? 1 :
                   face == 'L' ? -1 :
                   face == 'U' ? -1 :
                   face == 'T' ? 1 : 0;
        }

        /// <summary>
        /// Writes the unit normal of a face. For example F gives (0,-1,0) and T gives (0,0,1). An
        /// unknown face leaves the zero vector, because the axis is -1 and nothing is set.
        /// </summary>
        public virtual void getNormal( float[] normal, char face )
        {
            float[] zero = new float[ 3 ];
            FloatMath.ofLength_setVec( 3, ref normal, zero );
            int axis = axisForFace( face );
            if ( axis != -1 )
                normal[ axis ] = signForFace( face );
        }

        public virtual DesignerSelection selectedItems()
        {
            return null;
        }

        /// <summary>
        /// These dereference selectedItems directly. Because the base selectedItems returns null,
        /// they only work where a subclass overrides it.
        /// </summary>
        public virtual Vector selectedFaces()
        {
            return selectedItems().selectedFaces();
        }

        public virtual Vector selectedGraphics()
        {
            return selectedItems().selectedGraphics();
        }

        public virtual Vector selectedAttributes()
        {
            return selectedItems().selectedAttributes();
        }

        public virtual Vector selectedDimensions()
        {
            return selectedItems().selectedDimensions();
        }

        public virtual DesignerViewManager viewManager()
        {
            return _viewManager;
        }

        public virtual Vector orderGraphics( Vector list )
        {
            return list;
        }

        #region DesignerRenderingProtocol Members

        public virtual Vector orderFaces( Vector list )
        {
            return list;
        }

        public virtual DesignerDocument document()
        {
            return null;
        }

        /// <summary>
        /// Forwards to the shared inspector controller that awakeFromNib stores, so this needs
        /// awakeFromNib to have run.
        /// </summary>
        public virtual DesignerViewingData viewingData()
        {
            return _inspector.viewingData();
        }

        public virtual DesignerDocumentWindowController controller()
        {
            return null;
        }

        public virtual void undoableUpdate()
        {
        }

        public virtual void setIsHasty( bool hasty )
        {
        }

        public virtual void setIdentifier( int identifier )
        {
        }

        public virtual void fitObjectsAll( bool all )
        {
        }

        public virtual bool fitsObjectsAll( bool all )
        {
            return true;
        }

        public virtual bool isCuttingDiagram()
        {
            return false;
        }

        public virtual bool is2DView()
        {
            return false;
        }

        public virtual bool is3DView()
        {
            return true;
        }

        public virtual bool isOpenGLView()
        {
            return true;
        }

        public virtual bool isPrintableView()
        {
            return false;
        }

        public virtual int identifier()
        {
            return 0;
        }

        public virtual void drawPrintAreaInRect( NSRect rect )
        {
        }

        public virtual NSString orientationString()
        {
            return null;
        }

        public virtual void updateOrigin2D()
        {
        }

        public virtual void initNewGroupForCuttingDiagrams( DesignerGroup group )
        {
        }

        public virtual DPPoint updateFrame()
        {
            return Constants_DI.DPZeroPoint;
        }

        /// <summary>
        /// The flag is ignored, and a redraw is requested whatever it is.
        /// </summary>
        public virtual void setAllowsRedraw( bool flag )
        {
            setNeedsDisplay( true );
        }

        #endregion


        public void invalidateCaches()
        {
            // Drops the renderer's cached text textures so that later text is rendered again.
            _renderer.clearTextTextureCache();
        }

        #region DesignerDescriptionProtocol Members

        public virtual DesignerGroup rootObject()
        {
            return null;
        }

        public virtual Vector graphics()
        {
            return null;
        }

        public virtual void setGeometry( DesignerGeometry geometry )
        {
            _geometry = geometry;
        }

        public virtual DesignerGeometry geometry()
        {
            return _geometry;
        }

        #endregion

        #region DesignerRenderingProtocol Members


        public virtual void setDocument( DesignerDocument document )
        {
        }

        public virtual void setViewingData( DesignerViewingData viewingData )
        {
        }
        
        public void invalidateGraphic( DesignerGraphic graphic, bool haste )
        {
            setNeedsDisplay( true );
        }

        public void invalidateGraphic( DesignerNode graphic )
        {
            setNeedsDisplay( true );
        }

        public void invalidateGraphics( Vector graphics )
        {
            setNeedsDisplay( true );
        }

        public bool isHasty()
        {
            return false;
        }

        public virtual double marginAroundObjects()
        {
            return 0;
        }

        public bool rulersVisible()
        {
            return false;
        }

        public void updateRulers()
        {
        }

        public virtual bool isSelected( NSObject graphic )
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Runs awakeFromNib itself, so a view created in code gets the same setup as one loaded
        /// from a nib. The renderer guard in awakeFromNib stops a second setup.
        /// </summary>
        public override NSObject initWithFrame( NSRect frame, NSOpenGLPixelFormat format )
        {
            base.initWithFrame( frame, format );
            __usingCustomPixelFormat = true;

            awakeFromNib();

            return this;
        }



        public override void awakeFromNib()
        {
            // If a renderer already exists, setup has already happened. Returning here keeps the
            // geometry, inspector and view manager from being replaced.
            if ( ( bool )_renderer )
                return;

            setGeometry( ( DesignerGeometry )new DesignerGeometry().init() );
            _renderer = ( Designer3DOpenGLRenderer )new Designer3DOpenGLRenderer().initWithView( this );
            _inspector = DesignerInspectorController.sharedInspectorController();
            _viewManager = ( DesignerViewManager )new DesignerViewManager().init();

            _eyeTransform = ( Designer3DTransform )new Designer3DTransform().init();
            _renderSettingsStack = ( NSMutableArray )( new NSMutableArray() ).init();

            // Marks extension support as not yet computed; only computeExtensionSupport sets it to
            // true.
            _extensionSupport.computed = false;

            // The renderer is created after the geometry and view, then prepared before the
            // quaternion is seeded.
            _renderer.prepareOpenGL();
            FloatMath.ofLength_setVec( 4, ref _quaternion, 1, 0, 0, 0 );
        }


        public override void dealloc()
        {
            // Releases the transform stack before the base class tears down the view.
            clearScene();

            base.dealloc();
        }

        public virtual void setupFromController()
        {
            // Mouse-moved events are only enabled when the view is already in a window; the view
            // manager is told about the view in either case.
            if ( window() != null )
                window().setAcceptsMouseMovedEvents( true );
            _viewManager.setView( this );
        }

        /// <summary>
        /// Returns the top of the stack, so it needs setupScene to have pushed the base transform
        /// first.
        /// </summary>
        public Designer3DTransform currentTransform()
        {
            return ( Designer3DTransform )_transformStack.top();
        }

        public virtual Designer3DTransform eyeTransform()
        {
            return _eyeTransform;
        }

        public virtual void setEyeTransform( Designer3DTransform eyeTransform )
        {
            _eyeTransform = eyeTransform;
        }


        public void scale( float[] scale )
        {
            ( ( Designer3DTransform )_transformStack.top() ).scale( scale );
        }

        public void translate( float[] offset )
        {
            ( ( Designer3DTransform )_transformStack.top() ).translate( offset );
        }

        public void rotate( float[] rotation )
        {
            ( ( Designer3DTransform )_transformStack.top() ).rotate( rotation );
        }

        /// <summary>
        /// The object and rendering flags are ignored; each push only saves a copy of the current
        /// transform, and popObject must balance it.
        /// </summary>
        public virtual void pushObject( NSObject obj )
        {
            pushTransform();
        }

        public virtual void pushObject( NSObject obj, RenderingFlags renderWith )
        {
            pushTransform();
        }

        public virtual void popObject()
        {
            popTransform();
        }

        public virtual void pushTransform( Designer3DTransform transform )
        {
            _transformStack.push( transform );
        }

        /// <summary>
        /// Pushes a copy of the top transform. Later changes then touch only the copy, and
        /// popTransform returns to the saved state.
        /// </summary>
        public void pushTransform()
        {
            _transformStack.push( ( ( Designer3DTransform )_transformStack.top() ).copy() );
        }

        public void popTransform()
        {
            _transformStack.pop();
        }

        public virtual NSObject currentObject()
        {
            return null;
        }

        /// <summary>
        /// Keeps the previous transform on the stack under a cleared copy, so drawing starts from a
        /// blank transform and popTransform restores the old one.
        /// </summary>
        public void pushClearTransform()
        {
            pushTransform();
            currentTransform().clear();
        }

        public virtual void setColor( NSColor color )
        {
        }

        public virtual void setAlpha( float alpha )
        {
        }

        public virtual void setFeatureColor( NSColor color )
        {
        }

        public virtual void setFeatureAlpha( float alpha )
        {
        }

        public virtual void setFeatureSize( float size )
        {
        }

        public virtual void describe( Designer3DDescription desc )
        {
        }

        public virtual void describe( Designer3DDescription desc, bool transformed )
        {
        }

        public virtual float depthRelativeToSelectionPlaneOfPoint( float[] point )
        {
            return 0;
        }



        public virtual void pushTransformFor( NSObject obj )
        {
            pushClearTransform();
        }

        public void describePoint( Designer3DPointDescription point )
        {
            describe( point );
        }

        public void describeLine( Designer3DLineDescription line )
        {
            describe( line );
        }

        public void describeQuad( Designer3DQuadDescription quad )
        {
            describe( quad );
        }

        public void describeTriangle( Designer3DTriangleDescription triangle )
        {
            describe( triangle );
        }

        public void describeText( Designer3DTextDescription text )
        {
            describe( text );
        }

        public void describeCompound( Designer3DDescription compound )
        {
            describe( compound );
        }

        /// <summary>
        /// Adjusts only text descriptions that have no text attributes yet. The size is the font's
        /// point size times printFactor, or 11 times printFactor when there is no font. With the
        /// printFactor of 1 here, a 12-point font gives 12.
        /// </summary>
        public void fixupTextDescription( Designer3DDescription description )
        {
            if ( !description.isKindOfClass( typeof(Designer3DTextDescription) ) )
                return;

            if ( ( ( Designer3DTextDescription )description ).textAttributes() != null )
                return;

            NSFont font;
            float size;
            var descriptor = ( Designer3DTextDescription )description;

            RenderSettings renderSettings = descriptor.renderSettings();
            font = descriptor.font();
            size = ( bool )font ? font.pointSize() * ( float )printFactor() : 11 * ( float )printFactor();
            descriptor.setFontSizeInView( size );
            descriptor.decideQuadInView( this, descriptor.frameSize() );
        }


        /// <summary>
        /// Starts each frame with a new stack holding one fresh transform, and clears the eye
        /// transform so setupCamera starts from scratch.
        /// </summary>
        public virtual void setupScene()
        {
            _transformStack = (NSMutableArray) (new NSMutableArray()).init();
            _eyeTransform.clear();
            _transformStack.push(new Designer3DTransform().init().autorelease());
        }


        /// <summary>
        /// Releases the stack but leaves the field set; setupScene assigns a new one right after in
        /// drawRect.
        /// </summary>
        public virtual void clearScene()
        {
            if ( _transformStack != null )
                _transformStack.release();
        }

        const int maxFaces = 6;

        /// <summary>
        /// Draws a cube 2 units wide centred on the window point, rotated like the eye and scaled
        /// toward size. Each face is a labelled quad. Only faces whose rotated normals have a
        /// non-negative z are drawn, shaded by that z, with the current orientation face in white.
        /// The visible quads are then outlined in the print-area outline colour.
        /// </summary>
        public virtual void drawCubetteAtPoint( NSPoint point, double size, double fontPts )
        {
            float[] base_ = new[] {( float )point.x, ( float )point.y, 0.5f};
            // The image scale is taken with z set to 0.5 before base_ is unprojected, and the cube
            // scale is size divided by it. Example: size 50 at an image scale of 2 gives a scale
            // of 25.
            float scale = ( float )size / ( float )imageScaleAtPoint( base_ );

            // For face i, negY[i] and posZ[i] name the faces whose normals span the label quad.
            // For F these are T and R, so the quad lies in the plane y = -1 and spans x and z.
            var faces = new[] { "F", "B", "T", "U", "L", "R" };
            var negY = new[] { 'T', 'T', 'B', 'F', 'T', 'T' };
            var posZ = new[] { 'R', 'L', 'R', 'R', 'F', 'B' };

            int i;
            var settings = new RenderSettings( true );
            var projection = NSMutableArray.array();
            float[] rotation = new float[ 4 ];

            // The geometry's current orientation face; the face with this letter is drawn in full
            // white below.
            char face = orientation();

            // The cube takes the eye rotation so that it turns with the scene camera.
            FloatMath.ofLength_copyVec_into( 4, eyeTransform().rotation(), rotation );

            // Converts the window point, including its 0.5 depth, into model coordinates in place;
            // the cube transform is then translated there, rotated and scaled.
            projectWindowCoordinates( base_, base_ );
            var cubetteTransform = new Designer3DTransform();
            cubetteTransform.clear();
            cubetteTransform.translate( base_ );
            cubetteTransform.rotate( rotation );
            cubetteTransform.scale( new[] {scale, scale, scale} );

            // Clearing the depth buffer lets the cube's own faces hide each other without being
            // hidden by earlier depth values. The pushed enable bits are restored by glPopAttrib
            // at the end.
            GLMonitor.Gl.glEnable( GL_DEPTH_TEST );
            GLMonitor.Gl.glDepthFunc( GL_LESS );
            GLMonitor.Gl.glDepthMask( 1 );
            GLMonitor.Gl.glClear( GL_DEPTH_BUFFER_BIT );
            GLMonitor.Gl.glPushAttrib( GL_ENABLE_BIT );
            _renderer.setTextureMappingEnabled( true );

            var zAxis = new[] { 0f, 0f, 1f };

            for ( i = 0; i < maxFaces; i++ )
            {
                float[] faceNormal = new float[ 3 ];
                float[] textFace = new float[ 3 ];
                float[] textVec = new float[ 3 ];

                getNormal( faceNormal, faces[ i ][ 0 ] );
                getNormal( textFace, negY[ i ] );
                getNormal( textVec, posZ[ i ] );

                var vertices = new[]
                               {
                                   new[] { 0f, 0f, 0f }, new[] { 0f, 0f, 0f }, new[] { 0f, 0f, 0f }, new[] { 0f, 0f, 0f }
                               };


                // Corners are the face normal plus or minus the textFace normal, then plus or
                // minus the textVec normal. For F (normal (0,-1,0), textFace (0,0,1), textVec
                // (1,0,0)), vertex 0 is (-1,-1,-1) and vertex 2 is (1,-1,1).
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textFace, -1, faceNormal, vertices[ 0 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textFace, -1, faceNormal, vertices[ 1 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textFace, 1, faceNormal, vertices[ 2 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textFace, 1, faceNormal, vertices[ 3 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textVec, -1, vertices[ 0 ], vertices[ 0 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textVec, +1, vertices[ 1 ], vertices[ 1 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textVec, +1, vertices[ 2 ], vertices[ 2 ] );
                FloatMath.ofLength_scaleVec_by_andAdd_into( 3, textVec, -1, vertices[ 3 ], vertices[ 3 ] );

                // The quad is built from the corners in reverse order, 3, 2, 1, 0.
                var quad = ( Designer3DQuadDescription )new Designer3DQuadDescription().initWithVertexA( vertices[ 3 ], vertices[ 2 ], vertices[ 1 ], vertices[ 0 ] ).autorelease();
                var text = Designer3DTextDescription.makeWithText( faces[ i ], quad );

                text.setDrawsAsSprite( false );
                text.setFont( NSFont.systemFontOfSize( ( float )fontPts ) );
                text.setBoxColor( viewingData().orientationCubetteColor() );
                // Every face uses the same values: a white feature colour at size 1 and a fill of
                // (0.8, 0.5, 0, 1).
                settings.featureSize = 1;
                settings.featureColor[ 0 ] = 1;
                settings.featureColor[ 1 ] = 1;
                settings.featureColor[ 2 ] = 1;
                settings.featureColor[ 3 ] = 1;
                settings.fillColor[ 0 ] = 0.8f;
                settings.fillColor[ 1 ] = 0.5f;
                settings.fillColor[ 2 ] = 0;
                settings.fillColor[ 3 ] = 1;

                text.transformed( cubetteTransform );
                {
                    // The transformed normal includes the cube's translation, so base_ is
                    // subtracted and the result normalised before its z component is read.
                    cubetteTransform.applyTo( faceNormal );
                    faceNormal[ 0 ] -= base_[ 0 ];
                    faceNormal[ 1 ] -= base_[ 1 ];
                    faceNormal[ 2 ] -= base_[ 2 ];
                    FloatMath.ofLength_normalizeVec_into( 3, faceNormal, faceNormal );
                    float dotProduct = FloatMath.ofLength_dotVec_withVec( 3, faceNormal, zAxis );
                    // Faces with a non-negative z component are treated as visible. Only those are
                    // drawn, and only their quads are kept in the list for the outline pass.
                    if ( dotProduct >= 0 )
                    {
                        projection.addObject( quad );
                        if ( faces[ i ][ 0 ] != face )
                        {
                            // Grey level is dot * 0.55 + 0.45. A face pointing straight out (dot
                            // 1) gets 1.0, an edge-on face (dot 0) gets 0.45, and dot 0.5 gets
                            // 0.725.
                            const float min = .45f;
                            const float range = 1 - min;
                            GLMonitor.Gl.glColor3f( dotProduct * range + min, dotProduct * range + min, dotProduct * range + min );
                        }
                        else
                            GLMonitor.Gl.glColor3f( 1, 1, 1 );

                        // In this class describeImmediately has an empty body, so the face only
                        // reaches the screen through an override.
                        describeImmediately( text, settings );
                    }
                }
            }

            NSColor color;
            // The outline pass runs only when the print-area outline colour converts to device
            // RGB. It turns texturing off and line smoothing on, and redraws each kept quad as a
            // line loop in that colour.
            color = viewingData().printAreaOutlineColor().colorUsingColorSpaceName( Constants_NS.NSDeviceRGBColorSpace );

            if ( ( bool )color )
            {
                _renderer.setTextureMappingEnabled( false );
                GLMonitor.Gl.glEnable( GL_LINE_SMOOTH );

                settings.featureSize = 1;
                color.getRed( out settings.featureColor[ 0 ], out settings.featureColor[ 1 ], out settings.featureColor[ 2 ], out settings.featureColor[ 3 ] );
                for ( i = 0; i < projection.count(); i++ )
                {
                    var quad2 = ( Designer3DQuadDescription )projection.objectAtIndex( i );
                    quad2.setFeature( true );
                    quad2.setOpenGLPrimitiveMode( GL_LINE_LOOP );
                    describeImmediately( quad2, settings );
                }
            }

            // Restores the enable state pushed before the faces were drawn, which undoes the
            // texturing and line-smoothing changes.
            GLMonitor.Gl.glPopAttrib();
            cubetteTransform.release();

            GLMonitor.Gl.glDisable( GL_DEPTH_TEST );
        }


        public virtual void drawScene()
        {
            NSRect frame;

            frame = this.frame();
            // Example: a 400 by 300 frame at origin (0,0) gives a radius of 37.5, a cube at
            // (200,150) and a label font of 112.5 points. Because NSMaxX and NSMaxY are used, a
            // frame whose origin is not zero puts the point off its centre.
            double radius = Math.Min( frame.NSMaxX(), frame.NSMaxY() ) / 8f;
            NSPoint point = Methods_NS.NSMakePoint( frame.NSMaxX() / 2, frame.NSMaxY() / 2 );

            drawCubetteAtPoint( point, radius, radius * 3 );

            _renderer.draw();
            _renderer.finish();
        }

        public override void drawRect( NSRect rect )
        {
            try
            {
                clearScene();
                setupScene();

                // The order matters: the stack exists before the camera is set, the camera and
                // projection exist before orientEye, and drawScene needs all three.
                setupCamera();
                {
                    orientEye();

                    drawScene();
                }
            } catch ( Exception e )
            {
                // The message is written to the console and the exception is thrown on to the
                // caller.
                Console.WriteLine( e.Message );
                throw e;
            }
        }

        /// <summary>
        /// Copies the geometry's 3D origin offset into offset and returns what the vector setter
        /// returns.
        /// </summary>
        public float[] getOffsetTo3DOrigin( ref float[] offset )
        {
            ThreeDPoint origin = _geometry.offset3DToOrigin();
            return FloatMath.ofLength_setVec( 3, ref offset, origin.x(), origin.y(), origin.z() );
        }

        /// <summary>
        /// Projects the 3D origin offset with the projection from the last setupCamera, and keeps
        /// only its window x and y.
        /// </summary>
        public virtual DPPoint getWindowOrigin()
        {
            var point = new float[ 3 ];
            var projected = new float[ 3 ];
            getOffsetTo3DOrigin( ref point );
            projectPoint( point, projected );
            return Methods_di.DPMakePoint( projected[ 0 ], projected[ 1 ] );
        }

        /// <summary>
        /// Applies the stored quaternion to the top of the transform stack, not to the eye
        /// transform, so it must follow setupScene.
        /// </summary>
        public void orientEye()
        {
            rotate( _quaternion );
        }

        public virtual void rotateCamera()
        {
        }

        /// <summary>
        /// Builds the projection from the frame size and the geometry, then moves the eye
        /// transform. The angle c grows with perspectivity up to 89. When c is 0 (perspectivity 0),
        /// frustumScale is 0 and the matrix is orthographic: entry 14 is 0, entry 15 is 1 and the
        /// far plane goes out to 100 units instead of 4. The constant 864 equals the 72 * 12 factor
        /// used for the eye distance below.
        /// </summary>
        public virtual void setupCamera()
        {
            DesignerGeometry geometry = this.geometry();
            NSRect frame = this.frame();

            float c = ( float )( geometry.perspectivity() * 89 );
            float width = frame.size.width;
            float pointsPerFoot = 864;
            float height = frame.size.height;
            float zoom = ( float )geometry.zoomFactor();
            float print = geometry.printFactor();
            // zNear is always 0. This reduces entry 11 to -projectionDepth and entry 15 to
            // projectionDepth.
            float zNear = 0 * zoom * pointsPerFoot;
            float zFar = ( geometry.perspectivity() <= float.Epsilon ? 100 : 4 ) * zoom * pointsPerFoot;
            float viewDepth = ( float )( geometry.eyeDistance() * zoom * pointsPerFoot );
            // Example: a width of 400 with zoom 1 and print factor 1 gives left -200 and right
            // 200, so entry 0 is 2/400 = 0.005 and entry 3 is 0.
            float left = -zoom / print * width / 2;
            float bottom = -zoom / print * height / 2;
            float right = zoom / print * width / 2;
            float top = zoom / print * height / 2;
            // Because frustumScale is tan(c) / viewDepth, projectionDepth reduces to 1 / (1 +
            // tan(c)). At perspectivity 0 that is 1; at c = 45 degrees it is 0.5.
            float frustumScale = ( float )Math.Tan( c / 180 * Math.PI ) / viewDepth;
            float projectionDepth = 1 / ( 1 + ( viewDepth - zNear ) * frustumScale );
            float[] origin = new float[ 3 ];

            // Only the eight entries read by the projection helpers are written and the rest stay
            // zero. The helpers use x*p[0]+p[3], y*p[5]+p[7], z*p[10]+p[11] and the divisor
            // z*p[14]+p[15].
            float[] newProjection = new float[ 16 ];
            newProjection[ 0 ] = 2 / ( right - left );
            newProjection[ 3 ] = -( right + left ) / ( right - left );
            newProjection[ 5 ] = -2 / ( bottom - top );
            newProjection[ 7 ] = -( bottom + top ) / ( bottom - top );
            newProjection[ 10 ] = projectionDepth * -( 2 + frustumScale * ( zFar + zNear ) ) / ( zFar - zNear );
            newProjection[ 11 ] = projectionDepth * -( zFar + zNear + frustumScale * zNear * ( zFar - zNear ) ) / ( zFar - zNear );
            newProjection[ 14 ] = -frustumScale * projectionDepth;
            newProjection[ 15 ] = ( 1 - zNear * frustumScale ) * projectionDepth;

            Methods_NS.memcpy( _openGLData.projection, newProjection, _openGLData.projection.Length );

            getOffsetTo3DOrigin( ref origin );
            // The eye moves by the negated origin offset, then back along z by eye distance * zoom
            // * 72 * 12. It then takes a fixed rotation built from 45-degree cosine and sine
            // terms, and rotateCamera is applied last.
            FloatMath.ofLength_scaleVec_by_into( 3, origin, -1f, origin );
            eyeTransform().translate( origin );
            eyeTransform().translate( new[] {0, 0, ( float )-geometry.eyeDistance()*( float )geometry.zoomFactor()*72*12} );
            const double angle45 = Math.PI / 4;
            eyeTransform().rotate( new[] {( float )Math.Cos( angle45 ), ( float )Math.Sin( angle45 ), 0, 0} );
            rotateCamera();
        }

        public override void setFrame( NSRect rect )
        {
            base.setFrame( rect );
            // The context is made current first, so the viewport call affects this view's context;
            // the viewport uses the new rect's origin and size.
            openGLContext().makeCurrentContext();
            GLMonitor.Gl.glViewport( ( int )rect.NSMinX(), ( int )rect.NSMinY(), ( int )rect.NSWidth(), ( int )rect.NSHeight() );
        }

        public virtual bool viewContainsPoint( DPPoint point )
        {
            return true;
        }

        public void projectPoint( float[] point, float[] windowCoordinate )
        {
            FloatMath.ofLength_copyVec_into( 3, point, windowCoordinate );
            // The divisor w comes from the point's own z. With an orthographic projection w is 1,
            // so nothing is divided.
            float perspectiveDivide = 1 / ( windowCoordinate[ 2 ] * _openGLData.projection[ 14 ] + _openGLData.projection[ 15 ] );
            projectPoint( point, windowCoordinate, perspectiveDivide );
        }

        /// <summary>
        /// Reverses projectPoint. It maps window x and y into -1..1 over the frame, and window
        /// depth 0..1 into -1..1. It then solves z_ndc = (z*p10+p11)/(z*p14+p15) for the model z,
        /// multiplies by the resulting w, and undoes each axis's scale and offset. coord and point
        /// may be the same array, as in the in-place calls elsewhere.
        /// </summary>
        public void projectWindowCoordinates( float[] coord, float[] point, float[] projection )
        {
            Methods_NS.memcpy( point, coord, 3 );
            NSRect rect = frame();

            // Example: a window x at the middle of the frame gives 0 here, and for a symmetric
            // projection that unprojects to a model x of 0.
            point[ 0 ] = ( float )( ( 2 * ( point[ 0 ] - rect.NSMinX() ) / rect.NSWidth() ) - 1 );
            point[ 1 ] = ( float )( ( 2 * ( point[ 1 ] - rect.NSMinY() ) / rect.NSHeight() ) - 1 );
            point[ 2 ] = ( point[ 2 ] - .5f ) * 2;
			float depthScale = projection[10];
			float depthOffset = projection[11];
			float divideScale = projection[14];
			float divideOffset = projection[15];
			float vecZ = (-depthOffset + divideOffset * point[2]) / (depthScale - divideScale * point[2]);
			float perspectiveDivide = divideScale * vecZ + divideOffset;
			point[0] *= perspectiveDivide;
			point[1] *= perspectiveDivide;
			point[2] *= perspectiveDivide;
            point[ 0 ] = ( point[ 0 ] - projection[ 3 ] ) / projection[ 0 ];
            point[ 1 ] = ( point[ 1 ] - projection[ 7 ] ) / projection[ 5 ];
            point[ 2 ] = ( point[ 2 ] - projection[ 11 ] ) / projection[ 10 ];
        }

        public void projectWindowCoordinates( float[] coord, float[] point )
        {
            projectWindowCoordinates( coord, point, _openGLData.projection );
        }

        public virtual double zoomFactor()
        {
            // 1 / 1 is integer division and always gives 1.
            return 1 / 1;
        }

        public virtual double printFactor()
        {
            return 1;
        }

        /// <summary>
        /// Pixels per model unit at a point, which is 1 / (zoom * w); with an orthographic
        /// projection this is 1 everywhere.
        /// </summary>
        public double imageScaleAtPoint( float[] point )
        {
            return 1 / ( zoomFactor() * ( point[ 2 ] * _openGLData.projection[ 14 ] + _openGLData.projection[ 15 ] ) );
        }

        /// <summary>
        /// Scales the point's image scale by the length of the cross product of the ray direction
        /// with the eye direction. A ray along the line of sight gets 0, so distanceForPixels then
        /// divides by zero and returns infinity, or NaN for 0 pixels.
        /// </summary>
        public double imageScaleAtRayWithOrigin( float[] origin, float[] direction )
        {
            float[] crossProduct = new float[ 3 ];
            FloatMath.crossVec( direction, eyeDirection(), crossProduct );
            return imageScaleAtPoint( origin ) * FloatMath.ofLength_lengthOfVec( 3, crossProduct );
        }

        public double distanceForPixels( double pixels, float[] origin, float[] direction )
        {
            return pixels / imageScaleAtRayWithOrigin( origin, direction );
        }

        /// <summary>
        /// Gives the point's coordinates along two basis vectors, shifted by the 2D origin; the
        /// result is only exact for unit, perpendicular bases.
        /// </summary>
        public static NSPoint find2DPointOfPoint( float[] coord, NSPoint origin, float[] xBasis, float[] yBasis )
        {
            return Methods_NS.NSMakePoint( FloatMath.ofLength_dotVec_withVec( 3, coord, xBasis ) - origin.x,
                                           FloatMath.ofLength_dotVec_withVec( 3, coord, yBasis ) - origin.y );
        }


        /// <summary>
        /// The plane is (a, b, c, d) with a*x + b*y + c*z + d = 0. The ray parameter is -(n·origin
        /// + d) / (n·direction). Example: origin (0,0,10), direction (0,0,-1) and plane (0,0,1,0)
        /// give a distance of 10 and the result (0,0,0).
        /// </summary>
        public static bool findIntersectionOfRayOrigin( float[] origin, float[] direction, float[] plane, float[] result )
        {
            float divisor = FloatMath.ofLength_dotVec_withVec( 3, direction, plane );
            // A ray nearly parallel to the plane has no usable intersection. It is logged and
            // false is returned with result left untouched.
            if ( Math.Abs( divisor ) < 0.00001 )
            {
                Console.WriteLine( "degenerate math detected. ({0}, {1}, {2}), ({3}, {4}, {5})",
                                   direction[ 0 ], direction[ 1 ], direction[ 2 ], plane[ 0 ], plane[ 1 ], plane[ 2 ] );
                return false;
            }

            float dividend = FloatMath.ofLength_dotVec_withVec( 3, origin, plane ) + plane[ 3 ];
            float distance = -dividend / divisor;
            FloatMath.ofLength_scaleVec_by_andAdd_into( 3, direction, distance, origin, result );
            return true;
        }


        public void getRayOrigin( float[] origin, float[] direction, NSPoint point )
        {
            float[] near;
            float[] far;

            // Window depths 0 and 1 are unprojected as the near and far points of the ray through
            // the cursor; the ray starts at the near point and points toward the far one.
            near = new float[] {( float )point.x, ( float )point.y, 0};
            far = new float[] {( float )point.x, ( float )point.y, 1};

            projectWindowCoordinates( near, near );
            projectWindowCoordinates( far, far );
            FloatMath.ofLength_copyVec_into( 3, near, origin );
            FloatMath.ofLength_putDirectionOfA_toB_into( 3, near, far, direction );
        }


        /// <summary>
        /// Returns false when the cursor ray is nearly parallel to the plane, and point is then not
        /// written.
        /// </summary>
        public bool getPoint( float[] point, float[] plane, NSPoint cursor )
        {
            float[] origin = new float[ 3 ];
            float[] direction = new float[ 3 ];
            getRayOrigin( origin, direction, cursor );
            return findIntersectionOfRayOrigin( origin, direction, plane, point );
        }


        public override void update()
        {
            base.update();

            // The context is made current before it is updated to the view's new size, and a
            // redraw follows.
            openGLContext().makeCurrentContext();
            openGLContext().update();
            setNeedsDisplay( true );
        }

        /// <summary>
        /// Checks all 8 corners of the box: bit 0 of i picks the x side, bit 1 the y side and bit 2
        /// the z side, so i = 5 is (maxX, minY, maxZ). Each corner goes through the eye transform
        /// and the smallest resulting z is returned; corner 0 seeds the minimum.
        /// </summary>
        public double distanceTo3DBounds( ThreeDBlock bounds3D )
        {
            int i;
            float depth = 0;
            ThreeDPoint point = bounds3D.origin();
            ThreeDExtent extent = bounds3D.extent();
            for ( i = 0; i < 8; i++ )
            {
                float[] point3D = new[]
                                  {
                                      (i & 1) != 0 ? ( float )extent.maxX() : ( float )point.x(),
                                      (i & 2) != 0 ? ( float )extent.maxY() : ( float )point.y(),
                                      (i & 4) != 0 ? ( float )extent.maxZ() : ( float )point.z()
                                  };
                _eyeTransform.applyTo( point3D );
                depth = i == 0 ? point3D[ 2 ] : Math.Min( depth, point3D[ 2 ] );
            }

            return depth;
        }

        /// <summary>
        /// Works relative to the view centre. It divides B by A as complex numbers, giving the real
        /// part (A·B)/|A|² and the imaginary part (A×B)/|A|². It returns atan2(-imag, real) in
        /// degrees (dividing by radians per degree), so clockwise turns are positive. Example:
        /// A=(1,0) and B=(0,1) from the centre give -90. When A is at the centre, length is 0 and
        /// the result is not finite.
        /// </summary>
        public float angleBetween( NSPoint pointA, NSPoint pointB )
        {
            NSPoint center = Methods_NS.NSMakePoint( frame().NSMidX(), frame().NSMidY() );
            float[] center2A = new[] {( float )( pointA.x - center.x ), ( float )( pointA.y - center.y )};
            float[] center2B = new[] {( float )( pointB.x - center.x ), ( float )( pointB.y - center.y )};
            float length = center2A[ 0 ] * center2A[ 0 ] + center2A[ 1 ] * center2A[ 1 ];
            var xProd = new float[2];
            xProd[ 0 ] = ( center2B[ 0 ] * center2A[ 0 ] + center2B[ 1 ] * center2A[ 1 ] ) / length;
            xProd[ 1 ] = ( -center2B[ 0 ] * center2A[ 1 ] + center2A[ 0 ] * center2B[ 1 ] ) / length;

            float[] axis = xProd;

            return (( float )Math.Atan2( -axis[ 1 ], axis[ 0 ] )) / 0.0174533f;
        }

        public override void mouseDown( NSEvent event_ )
        {
            // Takes the inspector's current angles as the base for this drag; the drag then only
            // adds offsets to it.
            _inspector.getEulerAngles( _eulerAngles );
            _viewManager.updateMouseLocationForEvent( event_ );
        }

        public override void mouseDragged( NSEvent event_ )
        {
            DPPoint previousMouseLocation = _viewManager.mouseLocation();
            DPPoint mouseLocation = _viewManager.updateMouseLocationForEvent( event_ );

            // Example: moving 10 pixels right and 4 up adds -5 to offset index 2 and +2 to offset
            // index 0. Index 1 is kept at 0, so drags never change the middle angle.
            double dX = -( mouseLocation.x - previousMouseLocation.x )*ANGLE_SCALE;
            double dY = ( mouseLocation.y - previousMouseLocation.y )*ANGLE_SCALE;
            _eulerOffset[ 2 ] += ( float )dX;
            _eulerOffset[ 0 ] += ( float )dY;
            _eulerOffset[ 1 ] = 0;

            var angles = new float[3];
            // The sliders get the base plus the whole offset for the drag so far, not just this
            // event's step.
            FloatMath.ofLength_addVec_toVec_into( 3, _eulerOffset, _eulerAngles, angles );
            _inspector.setRotationSlidersX( angles[0], angles[1], angles[2] );
        }

        public override void mouseUp( NSEvent event_ )
        {
            // Folds the finished drag into the base angles and zeroes the offset, so the next drag
            // starts from where this one ended.
            FloatMath.ofLength_addVec_toVec_into( 3, _eulerOffset, _eulerAngles, _eulerAngles );
            FloatMath.ofLength_setVec( 3, ref _eulerOffset, 0, 0, 0 );
        }


        public void setQuaternion( float[] quaternion )
        {
            FloatMath.ofLength_copyVec_into( 4, quaternion, _quaternion );
        }


        public virtual void expandBoundsWithPoint( float[] point )
        {
        }

        public virtual void expandOnlySceneBoundsWithPoint( float[] point )
        {
        }

        public bool acceptsFirstMouse( NSEvent theEvent )
        {
            return true;
        }

        public NSArray objectsUnderPoint( NSPoint pointInWindow )
        {
            return NSArray.array();
        }

        public void resizeView()
        {
        }

        public virtual IBAction delete( NSObject sender )
        {
            return null;
        }

        public virtual IBAction copy( NSObject sender )
        {
            return null;
        }

        public virtual IBAction paste( NSObject sender )
        {
            return null;
        }

        public virtual IBAction cut( NSObject sender )
        {
            return null;
        }

        public virtual IBAction duplicate( NSObject sender )
        {
            return null;
        }

        /// <summary>
        /// Reads the extension string with this view's context made current, then makes the
        /// previous context current again if there was one. The support record is replaced and
        /// marked computed even when no string is returned, and in that case the method returns
        /// straight away.
        /// </summary>
        public void computeExtensionSupport()
        {
            NSOpenGLContext oldContext;

            oldContext = NSOpenGLContext.currentContext();
            openGLContext().makeCurrentContext();

            var extensionsString = Marshal.PtrToStringAnsi( GLMonitor.Gl.glGetString( GL_EXTENSIONS ) );
            _extensionSupport = new __extensionSupport();
            _extensionSupport.computed = true;
            if ( extensionsString == null )
                return;
            if ( extensionsString.IndexOf( "EXT_texture_rectangle" ) > -1 )
                _extensionSupport.EXT_texture_rectangle = true;
            if ( extensionsString.IndexOf( "GL_EXT_texture_rectangle" ) > -1 )
                _extensionSupport.EXT_texture_rectangle = true;

            if ( ( bool )oldContext )
                oldContext.makeCurrentContext();
        }

        public bool canTextureRectangle()
        {
            // Returns false whatever computeExtensionSupport found.
            return false;
        }


        public virtual void plotSelectedPlanePosition( NSPoint position, float[] point )
        {
            point[ 0 ] = point[ 1 ] = point[ 2 ] = 0;
        }

        public virtual void plotSelectedPlanePosition( NSPoint position, float shift, float[] point )
        {
            point[ 0 ] = point[ 1 ] = point[ 2 ] = 0;
        }


        public virtual DPPoint objectCoordinatesOfMouseLocation( DPPoint point )
        {
            return Constants_DI.DPZeroPoint;
        }

        public virtual void transformToSelectionPlane()
        {
        }

        /// <summary>
        /// Pushes a boxed copy, so later changes to _renderSettings do not affect the saved state.
        /// Each call must be paired with restoreRenderSettings, which takes the top value back and
        /// pops it.
        /// </summary>
        public void saveRenderSettings()
        {
            _renderSettingsStack.push( NSValue.value( ( object )_renderSettings.copy(), typeof(RenderSettings) ) );
        }

        public void restoreRenderSettings()
        {
            var value = ( NSValue )_renderSettingsStack.top();
            _renderSettings = ( RenderSettings )value.getValue();
            _renderSettingsStack.pop();
        }

        public virtual void expandScrollBoundsWith( ThreeDBlock block )
        {
        }

        /// <summary>
        /// Applies the scale and offset for each axis, multiplies by the given perspective divide,
        /// and maps x and y from -1..1 onto the frame in pixels. Depth goes from -1..1 to 0..1.
        /// Example: an x of 0 on a 400-wide frame at minX 0 lands at 200.
        /// </summary>
        public void projectPoint( float[] point, float[] windowCoordinate, float perspectiveDivide )
        {
            FloatMath.ofLength_copyVec_into( 3, point, windowCoordinate );

            windowCoordinate[ 0 ] = windowCoordinate[ 0 ]*_openGLData.projection[ 0 ] + _openGLData.projection[ 3 ];
            windowCoordinate[ 1 ] = windowCoordinate[ 1 ]*_openGLData.projection[ 5 ] + _openGLData.projection[ 7 ];
            windowCoordinate[ 2 ] = windowCoordinate[ 2 ]*_openGLData.projection[ 10 ] + _openGLData.projection[ 11 ];

            FloatMath.ofLength_scaleVec_by_into( 3, windowCoordinate, perspectiveDivide, windowCoordinate );
            NSRect frame = this.frame();
            windowCoordinate[ 0 ] = ( float )( ( windowCoordinate[ 0 ] + 1 )*frame.NSWidth()*.5 + frame.NSMinX() );
            windowCoordinate[ 1 ] = ( float )( ( windowCoordinate[ 1 ] + 1 )*frame.NSHeight()*.5 + frame.NSMinY() );
            windowCoordinate[ 2 ] = ( float )( ( windowCoordinate[ 2 ] ) / 2 + .5 );
        }

        public virtual void describeImmediately( Designer3DDescription description, RenderSettings renderSettings )
        {
        }

        public virtual void describeImmediately( Designer3DDescription description )
        {
        }

        public virtual void scrollToRect( NSRect rect )
        {
        }

        public virtual bool getOrigin( float[] origin, NSPoint point )
        {
            return false;
        }

        public virtual DPPoint objectCoordinatesOfMouseLocation( DPPoint point, char face, float[] origin )
        {
            return Constants_DI.DPZeroPoint;
        }

        #region Implementation of IDesigner3DRenderingProtocol

        /// <summary>
        /// Turns the optimized mode off, marks it not ready and clears the renderer's contents.
        /// </summary>
        public void endOptimizedGimbal()
        {
            _optimizedGimbal = false;
            _optimizedGimbalReady = false;
            _renderer.clear();
        }

        /// <summary>
        /// Turns the optimized mode on but leaves it not ready.
        /// </summary>
        public void beginOptimizedGimbal()
        {
            _optimizedGimbal = true;
            _optimizedGimbalReady = false;
        }

        public bool isOptimizedGimbalEnabled()
        {
            return _optimizedGimbal;
        }

        #endregion
    }
}
