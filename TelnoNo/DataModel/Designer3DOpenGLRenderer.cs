/*
 * Collects 3D descriptions into six buckets, sorts them back to front, and draws them with OpenGL.
 * It also runs OpenGL selection-mode hit tests over the same scene. prepareOpenGL runs once per
 * context and builds display lists that switch depth, blending and texturing between buckets. A
 * frame then goes setupOpenGL, addToScene for each description (compound ones are split and fed
 * back in), draw, and finish. A hit test goes setupHitTestWithViewport, setupOpenGL (which then
 * loads a pick matrix), addToScene (named descriptions draw at once), and
 * objectsFromHitTestAsTree, which reads the selection buffer. Text is drawn from textures held in
 * a cache that hands evicted textures back to designerCache for deletion.
 */
using System;
using NextStep;
using NextStep.Definitions;
using GLExtras;
using TelnoNo.DataModel;
using Math = System.Math;

namespace TelnoNo.DataModel {
    /// <summary>
    /// The renderer mechanism is similar to the existing render mechanism, except
    /// that we no longer need to retain a view - the view now holds whatever descriptions
    /// may need to be transformed into view space.
    /// </summary>
    public class Designer3DOpenGLRenderer : NSObject, IDesignerDescriptionProtocol {
        /// <summary>
        /// the number of bytes to allocate for the selection buffer
        /// </summary>
        protected const int kSelectionBufferSize = 65536;
        /// <summary>
        /// the names of the various arrays supported by this group of routines
        /// </summary>
        protected const int kOpenGLVertexArrayBit = 1;
        /// <summary>
        /// The bits are distinct powers of two so they combine into one mask;
        /// __setupOpenGLArraysForMask only ever toggles the edge-flag and texture-coordinate
        /// arrays, and setupOpenGL keeps the vertex array enabled.
        /// </summary>
        protected const int kOpenGLNormalArrayBit = 2;
        protected const int kOpenGLColorArrayBit = 4;
        protected const int kOpenGLColorIndexArrayBit = 8;
        protected const int kOpenGLTextureCoordArrayBit = 16;
        protected const int kOpenGLEdgeFlagArrayBit = 32;
        /// <summary>
        /// Number of buckets draw walks through, and the length of the pre- and post-pass list
        /// tables; prepareOpenGL generates twice this many display lists.
        /// </summary>
        protected const int kNumDescriptionArrays = 6;
        /// <summary>
        /// Supplies the GL context, eye and current transforms, the projection and text fixups for
        /// every drawing step.
        /// </summary>
        public Designer3DOrientationView _view;
        /// <summary>
        /// information that can be used by subclasses
        /// </summary>
        protected BOOL _hitMade, _doingHitTest; // YES when hit is detected
        protected float _hitTestResult; // only valid if _hitMade is YES
        protected Designer3DDescription _hitDescription; // descriptions intercepted
        /// <summary>
        /// Despite the names, __transparentDescs, __transformedDescs and __transformedLineDescs
        /// receive descriptions added with transformed false, while __otherDescs and __lineDescs
        /// receive those added with true; see addDescriptionSorted.
        /// </summary>
        protected NSMutableArray __transparentDescs;
        protected NSMutableArray __lineDescs;
        protected NSMutableArray __textDescs;
        protected NSMutableArray __otherDescs;
        protected BOOL __sceneAntialiasingAvailable;
        /// <summary>
        /// Cleared by every addDescriptionSorted and set once draw has sorted the buckets.
        /// </summary>
        protected BOOL __didSortDescriptions;
        /// <summary>
        /// True from setupHitTestWithViewport until objectsFromHitTestAsTree; it switches
        /// setupOpenGL to a pick matrix, makes addToScene draw named descriptions at once, and
        /// stops finish from flushing or stepping the texture cache.
        /// </summary>
        protected BOOL __hitTest;
        /// <summary>
        /// Its centre and size feed gluPickMatrix, and its centre is the window point unprojected
        /// by hitPointForZNear.
        /// </summary>
        protected NSRect __viewportHit;
        /// <summary>
        /// Selection buffer that OpenGL fills in GL_SELECT mode and that objectsFromHitTestAsTree
        /// parses record by record.
        /// </summary>
        public uint[] __hits;
        /// <summary>
        /// Mask of client arrays currently enabled, so __setupOpenGLArraysForMask can skip GL calls
        /// when nothing changes; setupOpenGL resets it to the vertex bit.
        /// </summary>
        protected uint __enabledArrays;
        /// <summary>
        /// This renderer is the cache's delegate, so textures it gives up come back through
        /// designerCache to be deleted.
        /// </summary>
        protected DesignerCache __textureCache;
        /// <summary>
        /// Reused NSImage that text is rasterised into; it is grown as needed and dropped after
        /// each power-of-two texture.
        /// </summary>
        protected NSImage __textureScratch;
        /// <summary>
        /// Projection captured by setupOpenGL, including the pick matrix during a hit test;
        /// hitPointForZNear unprojects through it.
        /// </summary>
        protected double[] __hitTestProjMatrix = new double[16];
        protected float[] _hitRayOrigin = new float[3];
        protected float[] _hitRayDirection = new float[3];
        /// <summary>
        /// Index 0 enables the texture target and index 1 disables it, which is why
        /// setTextureMappingEnabled indexes with !enable.
        /// </summary>
        protected uint[] __enableTexturingLists = new uint[2];
        /// <summary>
        /// Display lists called before each bucket in draw; a zero entry means no list, and
        /// prepareOpenGL fills only entries 0 and 5.
        /// </summary>
        protected uint[] __preRenderingPassLists = new uint[6];
        /// <summary>
        /// Display lists called after each bucket; prepareOpenGL fills only entries 1 and 5, so the
        /// rest stay zero and are skipped.
        /// </summary>
        protected uint[] __postRenderingPassLists = new uint[6];
        protected NSMutableArray __transformedDescs;
        protected NSMutableArray __transformedLineDescs;
        /// <summary>
        /// Viewport read at the end of setupOpenGL, used by gluProject, gluUnProject and the sprite
        /// glOrtho so they match the frame being drawn.
        /// </summary>
        protected int[] __cachedViewport = new int[4];

        /// <summary>
        /// Always throws; drawing goes through the one-argument describe, and queueing goes through
        /// addToScene.
        /// </summary>
        public void describe(Designer3DDescription desc, bool transformed) {
            throw new Exception("the describe (desc,transformed) method cannot be called on Designer3dOpenGlRender.  see comment in this method");
            // describe is called from addToScene, and the transformed flag applied to the description there
            // doesn't get to the description during the break-up process (e.g.) lines are never described as
            // transformed objects
        }
        /// <summary>
        /// Sorts in descending distance, so farther descriptions come first and the buckets draw
        /// back to front; with distances 5 and 2 it returns -1, putting the 5 first, and equal
        /// distances return 0.
        /// </summary>
        public static int compareDistancesToEye(NSObject obj1, NSObject obj2, Object context) {
            Designer3DDescription first = (Designer3DDescription)obj1;
            Designer3DDescription second = (Designer3DDescription)obj2;
            double firstDist = first.distanceFromEye();
            double secondDist = second.distanceFromEye();
            if (firstDist == secondDist) return 0;
            if (firstDist > secondDist) return -1;
            return 1;
        }
        /// <summary>
        /// Creates the six buckets and a 16384-slot selection buffer. The texture cache is given 25
        /// as its steps value and is stepped once per drawn frame in finish. Registering as
        /// delegate lets the cache hand textures back to designerCache.
        /// </summary>
        public virtual NSObject initWithView(Designer3DOrientationView view) {
            base.init();
            _view = view;
            _doingHitTest = false;
            __transparentDescs = (NSMutableArray)new NSMutableArray().init();
            __lineDescs = (NSMutableArray)new NSMutableArray().init();
            __transformedLineDescs = (NSMutableArray)new NSMutableArray().init();
            __textDescs = (NSMutableArray)new NSMutableArray().init();
            __otherDescs = (NSMutableArray)new NSMutableArray().init();
            __transformedDescs = (NSMutableArray)new NSMutableArray().init();
            __hits = new uint[kSelectionBufferSize / sizeof(uint)];
            __textureCache = (DesignerCache)new DesignerCache().initWithStepsToCacheOut(25);
            __textureCache.setDelegate(this);
            return this;
        }
        /// <summary>
        /// prepareOpenGL calls this so a fresh context starts with no cached text textures.
        /// </summary>
        public virtual void clearTextTextureCache() {
            __textureCache.clearCache();
        }
        /// <summary>
        /// Releases the buckets and the texture cache before the base class tears down.
        /// </summary>
        public override void dealloc() {
            __lineDescs.release();
            __otherDescs.release();
            __textDescs.release();
            __transparentDescs.release();
            __transformedDescs.release();
            __transformedLineDescs.release();
            this.__hits = null;
            __textureCache.release();
            base.dealloc();
        }

        /// <summary>
        /// Every type except compound is drawn directly; addToScene splits compounds into
        /// primitives first.
        /// </summary>
        public static bool canRenderDescription(Designer3DDescription description) {
            // compound descriptions are broken up into their primitives before rendering
            return description.type() != DesignerDescriptionType.DescriptionCompound;
        }
        /// <summary>
        /// Routing: lines go to __transformedLineDescs when transformed is false and __lineDescs
        /// when true. Text always goes to __textDescs. Other types are tested on alpha, using
        /// featureColor for feature descriptions and fillColor otherwise. Below 1.0 they go to
        /// __transparentDescs if untransformed, otherwise to __otherDescs. Opaque ones go to
        /// __transformedDescs if untransformed, otherwise to __otherDescs. For example, an
        /// untransformed non-feature triangle with fill alpha 0.5 lands in __transparentDescs.
        /// </summary>
        public virtual void addDescriptionSorted(Designer3DDescription description, bool transformed) {
            RenderSettings render = description.renderSettings();
            bool feature = description.feature();
            if (description.type() == DesignerDescriptionType.DescriptionLine) {
                if (!transformed) __transformedLineDescs.addObject(description);
                else __lineDescs.addObject(description);
            } else if (description.type() == DesignerDescriptionType.DescriptionText) __textDescs.addObject(description);
            else if ((feature && render.featureColor[3] < 1.0f) ||
                       (!feature && render.fillColor[3] < 1.0f)) {
                if (!transformed) __transparentDescs.addObject(description);
                else __otherDescs.addObject(description);
            } else if (!transformed) __transformedDescs.addObject(description);
            else __otherDescs.addObject(description);
            // Any new entry invalidates the last sort.
            __didSortDescriptions = false;
        }
        /// <summary>
        /// Pieces inherit the parent's render settings. During a ray hit test each piece's source
        /// is set to the parent's source, or the parent itself if it has none, so a hit on a piece
        /// reports the top-level description. Each piece re-enters addToScene, so a piece that is
        /// itself compound is split again. A null piece list adds nothing.
        /// </summary>
        public virtual void addPiecesToScene(NSArray pieces, Designer3DDescription description, bool transformed) {
            int i;
            // The source is only read when _doingHitTest is set, and it is assigned in that same
            // case.
            Designer3DDescription source = null; // just to block uninitialized variable warning
            // Resolved once before the loop so every piece gets the same source.
            if (this._doingHitTest) {
                source = description.source();
                if (source == null) source = description;
            }
            if (pieces == null) return;
            for (i = 0; i != pieces.count(); i++) {
                Designer3DDescription desc = (Designer3DDescription)pieces.objectAtIndex(i);
                if (this._doingHitTest) desc.setSource(source);
                desc.setRenderSettings(description.renderSettings());
                this.addToScene(desc, transformed);
            }
        }
        /// <summary>
        /// Untransformed descriptions are drawn through the view's eye matrix, which is read at
        /// draw time. Transformed ones get identity, so their coordinates are used as given.
        /// </summary>
        public virtual void loadTransform(bool transformed) {
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
            if (!transformed) {
                float[] mat = _view.eyeTransform().matrix();
                GLMonitor.Gl.glLoadMatrixf(mat);
            } else GLMonitor.Gl.glLoadIdentity();
        }
        /// <summary>
        /// In normal drawing, renderable descriptions are queued into buckets for draw. In
        /// selection mode, only descriptions with a name tag are drawn, immediately, under the
        /// correct modelview. Compound descriptions are split into primitives in view space and fed
        /// back through addPiecesToScene.
        /// </summary>
        public virtual void addToScene(Designer3DDescription description, bool transformed) {
            NSArray ary;
            // Applies the view's current transform to descriptions that arrive untransformed,
            // before they are sorted or drawn.
            if (!transformed) description.transformed(_view.currentTransform());
            if (canRenderDescription(description)) {
                _view.fixupTextDescription(description);
                if (!this.__hitTest) this.addDescriptionSorted(description, transformed);
                else if ((NSObject)description.nameTag() != null) {
                    // Selection mode draws immediately, so the modelview must be set here rather
                    // than per bucket in draw.
                    loadTransform(transformed);
                    description.describeTo(this);
                }
            } else {
                // compound descriptions get pulled out and added separately
                // the primitives are pulled out of the description and added directly
                // others that are drawn from lines or triangles get split into
                // descriptions that can be drawn
                ary = description.asPrimitiveArrayInView(_view);
                addPiecesToScene(ary, description, transformed);
            }
        }
        /// <summary>
        /// Callers that omit the flag are treated as already transformed, so the description is
        /// drawn with identity modelview.
        /// </summary>
        public virtual void addToScene(Designer3DDescription description) {
            addToScene(description, true);
        }
        /// <summary>
        /// Per-pass setup. It resets client arrays and the mask cache, clears colour, and builds
        /// the projection: identity, then an optional pick matrix, then the view's projection. It
        /// captures that matrix and the viewport, and leaves identity modelview with depth testing
        /// off until pre-pass list 0 turns it on.
        /// </summary>
        public virtual void setupOpenGL() {
            // In a hit test, setupHitTestWithViewport has already made the context current, so
            // that is skipped here.
            if (!this.__hitTest) _view.openGLContext().makeCurrentContext();
            GLMonitor.Gl.glEnableClientState(GLMonitor.GL_VERTEX_ARRAY);
            GLMonitor.Gl.glDisableClientState(GLMonitor.GL_EDGE_FLAG_ARRAY);
            GLMonitor.Gl.glDisableClientState(GLMonitor.GL_TEXTURE_COORD_ARRAY);
            // Keeps the mask cache consistent with the client-state calls just made.
            __enabledArrays = kOpenGLVertexArrayBit;
            // clear color buffer
            GLMonitor.Gl.glClear(GLMonitor.GL_COLOR_BUFFER_BIT);
            // start the projection from identity
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_PROJECTION);
            // Starting from identity means the pick matrix, when used, is applied before the view
            // projection.
            GLMonitor.Gl.glLoadIdentity();
            // if in hitTest mode, initialize projection to a 'pick matrix'
            if (this.__hitTest) {
                // The pick region is centred on __viewportHit and sized to its width and height in
                // the live viewport.
                int[] _tempViewport = new int[4];
                GLMonitor.Gl.glGetIntegerv(GLMonitor.GL_VIEWPORT, _tempViewport);
                GLMonitor.Glu.gluPickMatrix(Methods_NS.NSMidX(__viewportHit), Methods_NS.NSMidY(__viewportHit),
                                       Methods_NS.NSWidth(__viewportHit), Methods_NS.NSHeight(__viewportHit),
                                       _tempViewport);
                // Clears the name stack and pushes a base entry, so pushObjectForHitTest and
                // popObjectForHitTest operate above it.
                GLMonitor.Gl.glInitNames();
                GLMonitor.Gl.glPushName(0);
            }
            // load in projection
            // this is the projection matrix - it is always loaded transposed
            GLMonitor.Gl.glMultTransposeMatrixf(_view.projection());
            // Read after the pick matrix, so during a hit test the saved matrix includes it, which
            // hitPointForZNear relies on.
            GLMonitor.Gl.glGetDoublev(GLMonitor.GL_PROJECTION_MATRIX, __hitTestProjMatrix);
            // in any event, set current matrix mode to modelview and load it with identity
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
            GLMonitor.Gl.glLoadIdentity();
            GLMonitor.Gl.glDisable(GLMonitor.GL_DEPTH_TEST);
            // Cached at the end so later projections in the frame use the same viewport.
            GLMonitor.Gl.glGetIntegerv(GLMonitor.GL_VIEWPORT, __cachedViewport);
        }
        /// <summary>
        /// Must run before setupOpenGL for a hit test, because setupOpenGL tests __hitTest to add
        /// the pick matrix. The buffer is registered before entering GL_SELECT, as OpenGL requires.
        /// </summary>
        public virtual void setupHitTestWithViewport(NSRect viewport) {
            this.__hitTest = true;
            this.__viewportHit = viewport;
            _view.openGLContext().makeCurrentContext();
            GLMonitor.Gl.glSelectBuffer(kSelectionBufferSize / sizeof(uint), this.__hits);
            GLMonitor.Gl.glRenderMode(GLMonitor.GL_SELECT);
        }
        /// <summary>
        /// Unprojects the centre of the hit rectangle at depth zNear, with identity modelview and
        /// the saved projection, writing x, y, z into hitPoint, which needs at least three
        /// elements.
        /// </summary>
        public virtual void hitPointForZNear(float zNear, double[] hitPoint) {
            float[] localPt, screenPt;
            double[] wack;
            int i, j;
            float[] x = new float[3];
            localPt = x;
            _view.eyeTransform().applyTo(localPt);
            // Projects the zero vector through the eye transform so its depth can stand in when
            // there was no hit.
            _view.projectPoint(localPt, localPt);
            // objectsFromHitTestAsTree passes infinity cast to float when no record lowered its
            // minimum, so this detects an empty hit.
            if (zNear == float.PositiveInfinity)
            // return a point using the z of the projected point we can at least get a handle on z
            // this is also not really true as the point is near by definition...
                zNear = localPt[2];
            screenPt = new float[3];
            wack = new double[16];
            // Builds a 4×4 identity as the modelview, so the unprojected point is in the space the
            // projection maps from rather than object space.
            for (i = 0; i < 4; i++) {
                for (j = 0; j < 4; j++) wack[4 * i + j] = i == j ? 1.0 : 0.0;
            }
            
            
            GLMonitor.Glu.gluUnProject(Methods_NS.NSMidX(__viewportHit), Methods_NS.NSMidY(__viewportHit), zNear, wack, __hitTestProjMatrix,
                                  __cachedViewport, out hitPoint[0], out hitPoint[1], out hitPoint[2]);
        }
        /// <summary>
        /// Leaves selection mode and parses the hit records. Records with an empty name stack, or a
        /// name stack already seen, are dropped. The rest are sorted by
        /// compareZWithOpenGLHitRecord:. Either a tree rooted at the view's root object or a flat
        /// list of selectable graphics is returned. The smallest zNear across all records becomes
        /// hitPoint. With no records the result is null; if every record is dropped, an empty tree
        /// or array comes back.
        /// </summary>
        public virtual NSObject objectsFromHitTestAsTree(bool returnTree, double[] hitPoint) {
            NSObject hits = null;
            double zNear = double.PositiveInfinity;
            // Switching back to GL_RENDER returns the number of records written during selection.
            uint count = (uint)GLMonitor.Gl.glRenderMode(GLMonitor.GL_RENDER);
            // Detaches the buffer and clears the flag so later frames draw normally.
            GLMonitor.Gl.glSelectBuffer(0, null);
            this.__hitTest = false;
            // rationalize pick records, select nearest, get move up hits
            // return resulting list
            if (count > 0) {
                int ind;
                NSMutableArray records = NSMutableArray.array();
                NSMutableSet nAry = NSMutableSet.set();
                ind = 0;
                for (uint i = 0; i < count; i++) {
                    // Stops parsing once the read index reaches the 16384-slot end of the buffer.
                    if (ind >= kSelectionBufferSize / sizeof(uint)) {
                        Methods_NS.NSLog("selection buffer too small\r\n");
                        break;
                    }
                    DesignerOpenGLHitRecord rec = (DesignerOpenGLHitRecord)new DesignerOpenGLHitRecord().init();
                    // Reads one record starting at ind and returns the index where the next one
                    // begins.
                    ind = rec.nextRecordPointerByInternalizingOpenGLHitRecord(ind, __hits);
                    if (rec.names.count() > 0 && !nAry.member(rec.names)) {
                        records.addObject(rec);
                        nAry.addObject(rec.names);
                    }
                    // The minimum is taken over every record, including those dropped as empty or
                    // duplicate.
                    if (rec.zNear < zNear) zNear = rec.zNear;
                    // Balances the init above.
                    rec.release();
                }
                records.sortUsingSelector(new SEL("compareZWithOpenGLHitRecord:"));
                if (returnTree) {
                    // The root entry is given float.MaxValue as its value.
                    DesignerHitList tree = (DesignerHitList)new DesignerHitList().initWithObjectValue(_view.rootObject(), float.MaxValue);
                    for (uint i = 0; i < records.count(); i++) {
                        tree.addToChildrenUsingStack(((DesignerOpenGLHitRecord)records.objectAtIndex((int)i)).namesAsDesignerGraphicsWithZNear());
                    }
                    tree.children(); // sorts the resulting tree by parent order and index order
                    hits = tree;
                } else {
                    hits = new NSMutableArray().init();
                    for (uint i = 0; i < records.count(); i++) {
                        NSObject info;
                        // we allow objects that can't be used to choose themselves as selections, just not as hit tests for
                        // graphics with a new semantic (chooseSelf).  clicking on an already selected object does something,
                        // it just doesn't pass anything interesting up.
                        info = (DesignerOpenGLHitRecord)records.objectAtIndex((int)i);
                        // Only records that yield a graphic for selection contribute; null results
                        // are skipped.
                        DesignerNode obj = ((DesignerOpenGLHitRecord)info).bestDesignerGraphicForSelection();
                        if ((NSObject)obj != null) ((NSMutableArray)hits).addObject(obj);
                    }
                }
            }
            this.hitPointForZNear((float)zNear, hitPoint);
            if ((NSObject)hits != null) return hits; else return null;
        }
        /// <summary>
        /// Flat-list form that also reports the hit point.
        /// </summary>
        public virtual NSArray hitPointFromHitTest(double[] hitPoint) {
            return (NSArray)objectsFromHitTestAsTree(false, hitPoint);
        }
        /// <summary>
        /// Discards the hit point into a local three-element array.
        /// </summary>
        public virtual NSObject objectsFromHitTestAsTree(bool returnTree) {
            double[] dummy = new double[3];
            return objectsFromHitTestAsTree(returnTree, dummy);
        }
        /// <summary>
        /// No-op outside selection mode, so drawing code can call it unconditionally; the object's
        /// uint conversion becomes the GL name read back from the hit records.
        /// </summary>
        public virtual void pushObjectForHitTest(NSObject obj) {
            if (this.__hitTest) GLMonitor.Gl.glPushName((uint)obj);
        }
        public virtual void popObjectForHitTest() {
            if (this.__hitTest) GLMonitor.Gl.glPopName();
        }
        /// <summary>
        /// Replaces the projection with the view's, without any pick matrix, and leaves modelview
        /// current for the drawing calls that follow.
        /// </summary>
        public virtual void reproject() {
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_PROJECTION);
            GLMonitor.Gl.glLoadTransposeMatrixf(_view.projection());
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
        }
        /// <summary>
        /// Outside selection it presents the frame and advances the texture cache by one step. In
        /// both modes it logs any pending GL error and empties the buckets.
        /// </summary>
        public virtual void finish() { // convenient utility, really, that closes out our drawing in the view
            if (!this.__hitTest) _view.openGLContext().flushBuffer();
            int error = GLMonitor.Gl.glGetError();
            if (error != 0) Methods_NS.NSLog("glError code:{0}\r\n", error);
            if (!this.__hitTest) __textureCache.step();
            clear();
        }
        /// <summary>
        /// Depends on the lists prepareOpenGL builds: true calls list 0 (enable) and false calls
        /// list 1 (disable).
        /// </summary>
        public virtual void setTextureMappingEnabled(bool enable) {
            GLMonitor.Gl.glCallList(__enableTexturingLists[!enable ? 1 : 0]);
        }
        /// <summary>
        /// Loads the matrix once for the whole bucket, then hands each entry to describe.
        /// </summary>
        public virtual void drawDescriptionsInArray(NSArray array, bool transformed) {
            loadTransform(transformed);
            int count = array.count();
            for (int i = 0; i < count; i++) this.describe((Designer3DDescription)array.objectAtIndex(i));
        }
        /// <summary>
        /// Draw order is __otherDescs, __transformedDescs, __transparentDescs, __lineDescs,
        /// __transformedLineDescs, then __textDescs. Outside selection mode buckets 2, 3 and 5 get
        /// distance caches and are sorted far to near; bucket 0 and the skipped buckets 1 and 4
        /// keep insertion order. Pre- and post-pass lists wrap each bucket. The buckets are cleared
        /// in both modes.
        /// </summary>
        public virtual void draw() {
            NSMutableArray[] set = new NSMutableArray[6];
            set[0] = __otherDescs;
            set[1] = __transformedDescs;
            set[2] = __transparentDescs;
            set[3] = __lineDescs;
            set[4] = __transformedLineDescs;
            set[5] = __textDescs;
            if (!this.__hitTest) {
                // sort descriptions from the rear to the front
                for (uint i = 1; i < kNumDescriptionArrays; i++) {
                    // **OA** vector math
                    float[] tmpVector3F;
                    // A zero vector is passed as the reference point for the cached distance.
                    tmpVector3F = new float[3];
                    float[] pos = tmpVector3F;
                    NSMutableArray now = set[i];
                    int count = now.count();
                    // Only the transparent bucket holds untransformed entries that are sorted, so
                    // only it measures distance through the eye transform.
                    if (i == 2) {
                        Designer3DTransform eye = _view.eyeTransform();
                        while (count-- > 0) ((Designer3DDescription)now.objectAtIndex(count)).cacheDistanceFromEye(pos, eye);
                    } else {
                        // transformed descriptions are peripherally transformed, untransformed
                        // are not - so we use a different transform point in the distance
                        if (i == 1 || i == 4)
                            continue; // just so we don't get surprised; now both groups are cached back in...
                        while (count-- > 0) ((Designer3DDescription)now.objectAtIndex(count)).cacheDistanceFromEye(pos);
                    }
                    // Uses compareDistancesToEye, so each sorted bucket ends up farthest first.
                    now.sortUsingFunction(new SortFunctionEvent(compareDistancesToEye), null);
                }
                this.__didSortDescriptions = true;
                for (uint i = 0; i < kNumDescriptionArrays; i++) {
                    if (this.__preRenderingPassLists[i] != 0) GLMonitor.Gl.glCallList(__preRenderingPassLists[i]);
                    // Buckets 1, 2 and 4 hold descriptions added untransformed, so they are drawn
                    // with the eye matrix; the others get identity.
                    this.drawDescriptionsInArray(set[i], !(i == 1 || i == 2 || i == 4));
                    if (this.__postRenderingPassLists[i] != 0) GLMonitor.Gl.glCallList(__postRenderingPassLists[i]);
                }
            }
            clear();
            // Post-pass list 1 turns depth writes off for transparent, line and text buckets; this
            // restores them for the next frame's depth clear.
            GLMonitor.Gl.glDepthMask(true); // force depth buffer writes back on - text rendering turns them off
        }
        public virtual void setSceneAntiAliasingIsAvailable(bool avail) {
            this.__sceneAntialiasingAvailable = avail;
        }
        /// <summary>
        /// One-time setup for the view's context. It sets a white clear colour, smooth lines, and
        /// polygon offset so filled faces sit behind edges drawn on them. Depth test uses less-than
        /// and blending uses standard source-alpha. It also compiles the texturing pair and the
        /// pre- and post-pass lists, empties the text cache, and runs setupOpenGL.
        /// </summary>
        public virtual void prepareOpenGL() {
            // Rectangle textures are used when the view supports them; otherwise text uses
            // power-of-two 2D textures.
            int typeOfRect = _view.canTextureRectangle() ? (int)GLMonitor.GL_TEXTURE_RECTANGLE_EXT : (int)GLMonitor.GL_TEXTURE_2D;
            _view.openGLContext().makeCurrentContext();
            GLMonitor.Gl.glClearColor(1.0f, 1.0f, 1.0f, 1.0f);
            GLMonitor.Gl.glEnable(GLMonitor.GL_LINE_SMOOTH);
            GLMonitor.Gl.glHint(GLMonitor.GL_LINE_SMOOTH_HINT, GLMonitor.GL_DONT_CARE);
            GLMonitor.Gl.glEnable(GLMonitor.GL_POLYGON_OFFSET_FILL);
            GLMonitor.Gl.glPolygonOffset(0.8f, 1.0f);
            GLMonitor.Gl.glDepthFunc(GLMonitor.GL_LESS);
            GLMonitor.Gl.glEnable(GLMonitor.GL_BLEND);
            GLMonitor.Gl.glBlendFunc(GLMonitor.GL_SRC_ALPHA, GLMonitor.GL_ONE_MINUS_SRC_ALPHA);
            // Twelve consecutive names are reserved; the first six are for pre-pass and the last
            // six for post-pass. If glGenLists returns 10, pre[0]=10, pre[5]=15, antiList=16,
            // post[1]=17 and post[5]=21.
            uint list = (uint)GLMonitor.Gl.glGenLists((int)kNumDescriptionArrays * 2);
            uint antiList = (uint)(list + kNumDescriptionArrays);
            this.__enableTexturingLists[0] = (uint)GLMonitor.Gl.glGenLists(2);
            this.__enableTexturingLists[1] = this.__enableTexturingLists[0] + 1;
            GLMonitor.Gl.glNewList(this.__enableTexturingLists[0], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glEnable(typeOfRect);
            GLMonitor.Gl.glEndList();
            GLMonitor.Gl.glNewList(this.__enableTexturingLists[1], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glDisable(typeOfRect);
            GLMonitor.Gl.glEndList();
            this.__preRenderingPassLists[0] = list;
            // Before the first bucket: clear depth, enable depth test and writes, keep polygon
            // offset, and disable blending for the opaque pass.
            GLMonitor.Gl.glNewList(this.__preRenderingPassLists[0], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glClear(GLMonitor.GL_DEPTH_BUFFER_BIT);
            GLMonitor.Gl.glEnable(GLMonitor.GL_DEPTH_TEST);
            GLMonitor.Gl.glDepthMask(true);
            GLMonitor.Gl.glEnable(GLMonitor.GL_POLYGON_OFFSET_FILL);
            GLMonitor.Gl.glDisable(GLMonitor.GL_BLEND);
            GLMonitor.Gl.glEndList();
            this.__postRenderingPassLists[1] = antiList + 1;
            // After bucket 1: stop depth writes and enable blending, so transparent, line and text
            // buckets test against opaque depth without occluding one another.
            GLMonitor.Gl.glNewList(this.__postRenderingPassLists[1], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glDepthMask(false);
            GLMonitor.Gl.glEnable(GLMonitor.GL_BLEND);
            GLMonitor.Gl.glEndList();
            this.__preRenderingPassLists[kNumDescriptionArrays - 1] = list + kNumDescriptionArrays - 1;
            // Before text: enable texturing, turn off line smoothing, set width 1, and set the
            // current colour to white.
            GLMonitor.Gl.glNewList(this.__preRenderingPassLists[kNumDescriptionArrays - 1], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glCallList(this.__enableTexturingLists[0]);
            GLMonitor.Gl.glEnable(GLMonitor.GL_POLYGON_OFFSET_FILL);
            GLMonitor.Gl.glDisable(GLMonitor.GL_LINE_SMOOTH);
            GLMonitor.Gl.glLineWidth(1.0f);
            GLMonitor.Gl.glColor3f(1.0f, 1.0f, 1.0f);
            GLMonitor.Gl.glEndList();
            this.__postRenderingPassLists[kNumDescriptionArrays - 1] = antiList + kNumDescriptionArrays - 1;
            // After text: disable texturing, unbind the texture, and restore line smoothing and
            // polygon offset.
            GLMonitor.Gl.glNewList(this.__postRenderingPassLists[kNumDescriptionArrays - 1], GLMonitor.GL_COMPILE);
            GLMonitor.Gl.glCallList(this.__enableTexturingLists[1]);
            GLMonitor.Gl.glBindTexture(typeOfRect, 0);
            GLMonitor.Gl.glEnable(GLMonitor.GL_LINE_SMOOTH);
            GLMonitor.Gl.glEnable(GLMonitor.GL_POLYGON_OFFSET_FILL);
            GLMonitor.Gl.glEndList();
            clearTextTextureCache();
            setupOpenGL(); // load in perspective matrix and make current
        }
        /// <summary>
        /// Lines, the transformed-true opaque and transparent entries in __otherDescs, and text are
        /// always emptied. With optimized gimbal enabled, the three buckets filled by untransformed
        /// adds are kept, and they are redrawn through the eye matrix current at the next draw.
        /// </summary>
        public virtual void clear() {
            if (!_view.isOptimizedGimbalEnabled()) {
                this.__transformedDescs.removeAllObjects();
                this.__transformedLineDescs.removeAllObjects();
                this.__transparentDescs.removeAllObjects();
            }
            this.__lineDescs.removeAllObjects();
            this.__otherDescs.removeAllObjects();
            this.__textDescs.removeAllObjects();
        }
        /// <summary>
        /// Double dispatch: the description calls back into the describe method for its own type on
        /// this renderer.
        /// </summary>
        public virtual void describe(Designer3DDescription desc) {
            // clients should call classes that understand the type of the descriptions they produce and pick off
            // the drawing assignment easily from the correct class - remain declared in the abstract class for
            // utility purposes, though...
            desc.describeTo(this);
        }
        /// <summary>
        /// XOR finds the bits that differ from the current state, and only those client arrays are
        /// switched. For example, with enabled 1 and mask 17 the toggle is 16, so texture
        /// coordinates are enabled. A later mask of 1 toggles 16 again and disables them. The
        /// vertex bit is recorded but never toggled here.
        /// </summary>
        public virtual void __setupOpenGLArraysForMask(uint mask) {
            if (__enabledArrays != mask) {
                uint toggle = mask ^ __enabledArrays;
                // toggle only the arrays whose state changes
                if ((toggle & kOpenGLEdgeFlagArrayBit) > 0)
                    if ((__enabledArrays & kOpenGLEdgeFlagArrayBit) > 0) GLMonitor.Gl.glDisableClientState(GLMonitor.GL_EDGE_FLAG_ARRAY);
                    else GLMonitor.Gl.glEnableClientState(GLMonitor.GL_EDGE_FLAG_ARRAY);
                if ((toggle & kOpenGLTextureCoordArrayBit) > 0)
                    if ((__enabledArrays & kOpenGLTextureCoordArrayBit) > 0) GLMonitor.Gl.glDisableClientState(GLMonitor.GL_TEXTURE_COORD_ARRAY);
                    else GLMonitor.Gl.glEnableClientState(GLMonitor.GL_TEXTURE_COORD_ARRAY);
                __enabledArrays = mask;
            }
        }
        /// <summary>
        /// Feature rendering is set up before glBegin, since most state changes are not allowed
        /// inside a begin/end pair.
        /// </summary>
        public virtual void describePoint(Designer3DPointDescription point) {
            point.setupFeatureRenderingInView(_view);
            GLMonitor.Gl.glBegin(GLMonitor.GL_POINTS);
            GLMonitor.Gl.glVertex3fv(point.point());
            GLMonitor.Gl.glEnd();
        }
        /// <summary>
        /// The value returned in stride is used as the glDrawArrays primitive mode. KeepAlive keeps
        /// the vertex array reachable until the draw has read it.
        /// </summary>
        public virtual void describeLine(Designer3DLineDescription line) {
            __setupOpenGLArraysForMask(kOpenGLVertexArrayBit);
            float[][] verticesAry;
            int verticesCount, stride;
            line.getVerticesFloatArrayPointer(out verticesAry, out verticesCount, out stride);
            GLMonitor.Gl.glVertexPointer(3, GLMonitor.GL_FLOAT, 0, verticesAry);
            line.setupFeatureRenderingInView(_view);
            GLMonitor.Gl.glDrawArrays(stride, 0, verticesCount);
            GC.KeepAlive(verticesAry);
        }
        /// <summary>
        /// Projects the point to window coordinates and clamps it into the view frame. For an
        /// 800-wide frame, x = -5 becomes 0 and x = 900 becomes 800. It then reads one depth value
        /// at that pixel.
        /// </summary>
        public virtual float readDepthBufferAt(float[] point) {
            NSRect  bounds = ((NSView)_view).frame();
            float[] z = new float[1];
            float[] mirror = new float[3];
            float[] viewPoint = new float[3];
            _view.projectPoint(point, mirror);
            float x, y;
            x = (float)Math.Max(0, Math.Min(bounds.size.width, mirror[0]));
            y = (float)Math.Max(0, Math.Min(bounds.size.height, mirror[1]));
            GLMonitor.Gl.glReadPixels((int)x, (int)y, 1, 1,
                GLMonitor.GL_DEPTH_COMPONENT,
                                GLMonitor.GL_FLOAT, z);
            return z[0];
        }
        /// <summary>
        /// Draws text that sits in a quad, either textured on the quad itself or as a pixel-aligned
        /// sprite at the projected corner A, with an optional border. It records the window
        /// location for a name-tag graphic. Nothing is drawn for other placements, or when the text
        /// must be resized and has no name tag. During selection, texturing is off and only the
        /// name stack matters.
        /// </summary>
        public virtual void describeText(Designer3DTextDescription text) {
            NSRect viewSize = text.fitBounds();
            NSSize textSize = text.frameSize();
            DesignerOpenGLTextureObject textureObject = null;
            Object key = null;
            DesignerGraphic nameTagObject = null;
            bool uncachedObject = false;
            // Resize is needed when the fit bounds are non-zero in either dimension and the text
            // frame exceeds them in either. For example, fit 100×20 with text 120×18 gives true,
            // and fit 0×0 always gives false.
            BOOL resizeText = (BOOL)((Methods_NS.NSWidth(viewSize) != 0 || Methods_NS.NSHeight(viewSize) != 0) && (textSize.width > Methods_NS.NSWidth(viewSize) || textSize.height > Methods_NS.NSHeight(viewSize)));
            // Selection counts fragments, not colours, so texturing is switched off.
            if (this.__hitTest) GLMonitor.Gl.glCallList(__enableTexturingLists[1]); // disable texture rendering for selection
            _view.fixupTextDescription(text);
            // Outside selection the text may name a graphic whose label position must be recorded,
            // or report itself as uncached, which forces the resize path.
            if (!this.__hitTest) text.getGraphicToRecordPositionFor(out nameTagObject, ref uncachedObject);
            resizeText = (BOOL)(uncachedObject || resizeText);
            // Resize-needing text is still processed when it has a name tag, but without a
            // texture, so only the position is recorded.
            if (nameTagObject != null || resizeText == false) {
                if (text.placement() == DescriptionTextPlacement.InQuad) {
                    Designer3DQuadDescription quad = text.quad();
                    // A texture is drawn only when the text fits.
                    BOOL needsTexture = (BOOL)!resizeText;
                    BOOL drawsAsSprite = (BOOL)(text.drawsAsSprite() && !this.__hitTest);
                    float[] center = new float[3];
                    float[] eyeCenter = new float[3];
                    double tx = 0;
                    double ty = 0;
                    double tz = 0;
                    float z = 0;
                    float[] ac;
                    quad.center(ref center);
                    // Sprites are depth-tested by hand at the quad centre because they are drawn
                    // in window space.
                    if (drawsAsSprite) z = readDepthBufferAt(center);
                    _view.projectPoint(center, eyeCenter);
                    // The stored depth lying more than 0.0001 in front of the centre's projected
                    // depth means something covers the text, so return before any state is pushed.
                    if (drawsAsSprite && z - eyeCenter[2] <= -0.0001)
                        // text is obscured, don't draw
                        return;
                    // A sprite needs a texture; without one the quad path is used.
                    drawsAsSprite = (BOOL)(drawsAsSprite && needsTexture);
                    GLMonitor.Gl.glPushAttrib(GLMonitor.GL_TEXTURE_BIT | GLMonitor.GL_COLOR_BUFFER_BIT | GLMonitor.GL_CURRENT_BIT);
                    // Premultiplied-style blending for the rasterised text; the standard function
                    // is restored after the quad.
                    GLMonitor.Gl.glBlendFunc(GLMonitor.GL_ONE, GLMonitor.GL_ONE_MINUS_SRC_ALPHA);
                    if (needsTexture) {
                        key = text.objectForCacheKey();
                        // Looks up the texture by the text's cache key; on a miss one is
                        // rasterised and stored under that key.
                        textureObject = (DesignerOpenGLTextureObject)__textureCache.useValueForKey((NSObject)key);
                        if (textureObject == null) {
                            textureObject = __makeTextureObjectForText(text);
                            __textureCache.setValue(textureObject, (NSObject)key);
                        }
                    }
                    ac = quad.vertexA();
                    if (drawsAsSprite || nameTagObject != null) {
                        double[] modelview = new double[16];
                        double[] projection = new double[16];
                        double[] depths = new double[2];
                        GLMonitor.Gl.glGetDoublev(GLMonitor.GL_MODELVIEW_MATRIX, modelview);
                        GLMonitor.Gl.glGetDoublev(GLMonitor.GL_PROJECTION_MATRIX, projection);
                        // Corner A in window coordinates, floored to whole pixels so sprites land
                        // on pixel boundaries.
                        GLMonitor.Glu.gluProject(ac[0], ac[1], ac[2], modelview, projection, __cachedViewport, out tx, out ty, out tz);
                        tx = Math.Floor(tx);
                        ty = Math.Floor(ty);
                        tz = Math.Floor(tz);
                        if (drawsAsSprite) {
                            // transform into window cooordinates
                            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_PROJECTION);
                            GLMonitor.Gl.glPushMatrix();
                            GLMonitor.Gl.glLoadIdentity();
                            GLMonitor.Gl.glGetDoublev(GLMonitor.GL_DEPTH_RANGE, depths);
                            // The orthographic projection maps window pixels directly, so sprite
                            // corners can be given in pixel coordinates.
                            GLMonitor.Gl.glOrtho(__cachedViewport[0], __cachedViewport[2] - __cachedViewport[0], __cachedViewport[1],
                                            __cachedViewport[3] - __cachedViewport[1], depths[0], depths[1]);
                        }
                    }
                    if (needsTexture && __hitTest == false) GLMonitor.Gl.glBindTexture(textureObject.mode, textureObject.textureName);
                    float[] vertex;
                    // The four corners are filled in order A, B, C, D, with texture coordinates
                    // (0,0), (w,0), (w,h), (0,h). Here w and h are pixel sizes for rectangle
                    // textures and fractions for 2D ones.
                    float[][] varray = ExtraMethods.Create2DJaggedFloat(4, 3); // three elts per vertex
                    float[][] tcarray = ExtraMethods.Create2DJaggedFloat(4, 2); // two elts per texcoord
                    int curcoord;
                    curcoord = -1;
                    curcoord++;
                    Vector2Set__(tcarray[curcoord], 0, 0);
                    if (!drawsAsSprite) {
                        vertex = quad.vertexForIndex(curcoord);
                        Vector3Copy__(varray[curcoord], vertex);
                    } else Vector3Set__(varray[curcoord], tx, ty, tz);
                    curcoord++;
                    if (needsTexture) Vector2Set__(tcarray[curcoord], textureObject.textureSize.width, 0);
                    if (!drawsAsSprite) {
                        vertex = quad.vertexForIndex(curcoord);
                        Vector3Copy__(varray[curcoord], vertex);
                    } else Vector3Set__(varray[curcoord], tx + textureObject.imageSize.width, ty + 0, tz);
                    curcoord++;
                    if (needsTexture) Vector2Set__(tcarray[curcoord], textureObject.textureSize.width, textureObject.textureSize.height);
                    if (!drawsAsSprite) {
                        vertex = quad.vertexForIndex(curcoord);
                        Vector3Copy__(varray[curcoord], vertex);
                    } else Vector3Set__(varray[curcoord], tx + textureObject.imageSize.width, ty - textureObject.imageSize.height, tz);
                    curcoord++;
                    if (needsTexture) Vector2Set__(tcarray[curcoord], 0, textureObject.textureSize.height);
                    if (!drawsAsSprite) {
                        vertex = quad.vertexForIndex(curcoord);
                        Vector3Copy__(varray[curcoord], vertex);
                    } else Vector3Set__(varray[curcoord], tx + 0, ty - textureObject.imageSize.height, tz);
                    // Nothing is drawn without a texture, though the corner positions were still
                    // computed.
                    if (needsTexture) {
                        __setupOpenGLArraysForMask((uint)(kOpenGLVertexArrayBit | kOpenGLTextureCoordArrayBit));
                        GLMonitor.Gl.glVertexPointer(3, GLMonitor.GL_FLOAT, 0, varray);
                        GLMonitor.Gl.glTexCoordPointer(2, GLMonitor.GL_FLOAT, 0, tcarray);
                        GLMonitor.Gl.glDrawArrays(GLMonitor.GL_QUADS, 0, 4);
                        GC.KeepAlive(varray);
                    }
                    GLMonitor.Gl.glBlendFunc(GLMonitor.GL_SRC_ALPHA, GLMonitor.GL_ONE_MINUS_SRC_ALPHA);
                    if (needsTexture) {
                        NSColor borderColor = text.borderColor();
                        // Borders are skipped in selection and when the colour is effectively
                        // transparent; the colour is converted to device RGB before its components
                        // are read.
                        if (!this.__hitTest && borderColor != null && borderColor.alphaComponent() > float.Epsilon) {
                            borderColor = borderColor.colorUsingColorSpaceName(Constants_NS.NSDeviceRGBColorSpace);
                            if (borderColor != null) {
                                float[] comps = new float[4];
                                borderColor.getRed(out comps[0], out comps[1], out comps[2], out comps[3]);
                                __setupOpenGLArraysForMask(kOpenGLVertexArrayBit);
                                GLMonitor.Gl.glCallList(__enableTexturingLists[1]);
                                GLMonitor.Gl.glColor4fv(comps);
                                // Reuses the vertex array just drawn as an outline, with texturing
                                // switched off around it and back on afterwards.
                                GLMonitor.Gl.glDrawArrays(GLMonitor.GL_LINE_LOOP, 0, 4);
                                GLMonitor.Gl.glCallList(__enableTexturingLists[0]);
                                GC.KeepAlive(__enableTexturingLists);
                            }
                        }
                    }
                    // Restores the texture, colour-buffer and current-colour state pushed before
                    // drawing.
                    GLMonitor.Gl.glPopAttrib();
                    if (drawsAsSprite) {
                        GLMonitor.Gl.glPopMatrix();
                        GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
                    }
                    // tx and ty were set by gluProject, because that branch ran whenever
                    // nameTagObject is non-null.
                    if (nameTagObject != null) {
                        DesignerDataCache cache = nameTagObject.cacheForView(_view);
                        cache.setLastRecordedNameLocation(Methods_NS.NSMakePoint(tx, ty));
                    }
                }
            }
        }


        private void Vector3Copy__(float[] dest, float[] source) {
            dest[0] = source[0];
            dest[1] = source[1];
            dest[2] = source[2];
        }

        /// <summary>
        /// Narrows doubles to floats for the GL arrays.
        /// </summary>
        private void Vector2Set__(float[] dest, double a, double b) {
            dest[0] = (float)a;
            dest[1] = (float)b;
        }
        private void Vector3Set__(float[] dest, double a, double b, double c) {
            dest[0] = (float)a;
            dest[1] = (float)b;
            dest[2] = (float)c;
        }
        /// <summary>
        /// Edge flags let triangles mark which edges are drawn when polygons render as lines. The
        /// enable bits are pushed so state changed by the fill setup is undone after the draw.
        /// </summary>
        public virtual void describeTriangle(Designer3DTriangleDescription triangle) {
            __setupOpenGLArraysForMask((uint)(kOpenGLVertexArrayBit | kOpenGLEdgeFlagArrayBit));
            float[][] verticesAryp;
            bool[] edgeFlags;
            int verticesCount, stride;
            triangle.getVerticiesFloatArrayPointer(out verticesAryp, out verticesCount, out stride);
            triangle.getEdgeFlagArrayPointer(out edgeFlags);
            GLMonitor.Gl.glVertexPointer(3, GLMonitor.GL_FLOAT, 0, verticesAryp);
            GLMonitor.Gl.glEdgeFlagPointer(0, edgeFlags);
            GLMonitor.Gl.glPushAttrib(GLMonitor.GL_ENABLE_BIT);
            triangle.setupFillRenderingInView(_view);
            GLMonitor.Gl.glDrawArrays(stride, 0, verticesCount);
            GLMonitor.Gl.glPopAttrib();
            GC.KeepAlive(verticesAryp);
        }
        /// <summary>
        /// Same pattern as triangles but without edge flags; the enable bits are pushed before the
        /// fill setup changes them.
        /// </summary>
        public virtual void describeQuad(Designer3DQuadDescription quad) {
            __setupOpenGLArraysForMask(kOpenGLVertexArrayBit);
            GLMonitor.Gl.glPushAttrib(GLMonitor.GL_ENABLE_BIT);
            quad.setupFillRenderingInView(_view);
            float[][] verticesAryp;
            int verticesCount, stride;
            quad.getVerticesFloatArrayPointer(out verticesAryp, out verticesCount, out stride);
            GLMonitor.Gl.glVertexPointer(3, GLMonitor.GL_FLOAT, 0, verticesAryp);
            GLMonitor.Gl.glDrawArrays(stride, 0, verticesCount);
            GLMonitor.Gl.glPopAttrib();
            GC.KeepAlive(verticesAryp);
        }
        /// <summary>
        /// Compound descriptions are split in addToScene before they reach describe, so this draws
        /// nothing.
        /// </summary>
        public virtual void describeCompound(Designer3DDescription compound) { }

        /// <summary>
        /// Starts a ray hit test. The origin and direction are copied. _doingHitTest is set, so
        /// addPiecesToScene tags pieces with their source, and the result is cleared. This is
        /// separate from the selection-mode flag __hitTest.
        /// </summary>
        public virtual void startHitTestWithRayOrigin(float[] origin, float[] direction) {
            FloatMath.ofLength_copyVec_into(3, origin, _hitRayOrigin);
            FloatMath.ofLength_copyVec_into(3, direction, _hitRayDirection);
            _doingHitTest = true;
            _hitMade = false;
        }
        /// <summary>
        /// Also returns the description recorded as hit.
        /// </summary>
        public virtual bool endHitTest(ref float depthResult, ref Designer3DDescription desc) {
            desc = _hitDescription;
            return endHitTest(ref depthResult);
        }
        /// <summary>
        /// Ends the ray hit test and reports whether a hit was made; depthResult is meaningful only
        /// when it returns true.
        /// </summary>
        public virtual bool endHitTest(ref float depthResult) {
            _doingHitTest = false;
            depthResult = _hitTestResult;
            return _hitMade;
        }
        /// <summary>
        /// Forwards to the view.
        /// </summary>
        public virtual double imageScaleAtPoint(float[] point) {
            return _view.imageScaleAtPoint(point);
        }
        /// <summary>
        /// Rasterises the text into the scratch image and uploads it as a GL texture. The result
        /// records the content size in pixels, the target, and the texture-coordinate extent: pixel
        /// size for rectangle textures, or the fraction of the square used for 2D ones.
        /// </summary>
        public virtual DesignerOpenGLTextureObject __makeTextureObjectForText(Designer3DTextDescription textDescription) {
            NSDictionary attributes;
            NSSize contentSize;
            NSString @string;
            uint length;
            NSSize powsize, oldsize;
            bool isTextureRectangle = _view.canTextureRectangle();
            int textureTarget = isTextureRectangle ? (int)GLMonitor.GL_TEXTURE_RECTANGLE_EXT : (int)GLMonitor.GL_TEXTURE_2D;
            DesignerOpenGLTextureObject result = null;
            // The font size is scaled by the view's print factor; text without a font gets size 0.
            attributes = textDescription.textAttributesWithFontSize((float)(textDescription.font() != null ? textDescription.font().pointSize() * _view.printFactor() : 0));
            @string = textDescription.text();
            contentSize = textDescription.frameSize();
            // Rounded up so the whole glyph area fits in whole pixels.
            contentSize.width = (float)Math.Ceiling(contentSize.width);
            contentSize.height = (float)Math.Ceiling(contentSize.height);
            NSRect tmpRect;
            if (isTextureRectangle) tmpRect = Methods_NS.NSMakeRect(0, 0, contentSize.width, contentSize.height);
            else {
                /* power * 2 compatibility - calculate minimum size here */
                uint max = (uint)Math.Max(contentSize.height, contentSize.width);
                uint bits;
                int shifter, curpower;
                int size;
                bits = 0;
                shifter = 0;
                curpower = 1;
                size = (int)max;
                // Doubles curpower once per bit of max, giving 2 to the power of max's bit length.
                // For example, 100 gives 128, 64 gives 128, and 0 gives 1.
                while (size >= 1) {
                    bits += (uint)(size & 0x1);
                    size >>= 1;
                    shifter++;
                    curpower *= 2;
                }
                tmpRect = Methods_NS.NSMakeRect(0, 0, curpower, curpower);
            }
            length = (uint)(tmpRect.size.width * tmpRect.size.height * 4);
            // The scratch image is created at the needed size the first time and otherwise reused.
            if (this.__textureScratch == null) {
                oldsize = tmpRect.size;
                this.__textureScratch = (NSImage)new NSImage().initWithSize(oldsize);
            } else {
                oldsize = this.__textureScratch.size();
                if (oldsize.width < tmpRect.size.width || oldsize.height < tmpRect.size.height) {
                    /* texture rep to smaller than needed */
                    oldsize.width = oldsize.height = (float)Math.Max(tmpRect.size.width, tmpRect.size.height);
                    this.__textureScratch.setSize(oldsize);
                }
            }
            this.__textureScratch.lockFocus();
            NSRect textRect;
            if (textureTarget == (int)GLMonitor.GL_TEXTURE_RECTANGLE_EXT)
                textRect = Methods_NS.NSMakeRect(0, 0, tmpRect.size.width, tmpRect.size.height);
            else textRect = Methods_NS.NSMakeRect(0, oldsize.height - contentSize.height, contentSize.width, contentSize.height);
            // Clearing first leaves a transparent background where no box colour is painted.
            NSColor.clearColor().set(); // this is to handle twiddling order surfaced by the filled colors...
            Methods_NS.NSRectFill(textRect);
            NSColor boxColor = textDescription.boxColor();
            if (boxColor != null && boxColor.alphaComponent() > float.Epsilon) {
                boxColor.set();
                Methods_NS.NSRectFill(textRect);
            }
            // Text is inset 2 pixels from the rectangle's minimum corner.
            @string.drawAtPoint(Methods_NS.NSMakePoint(Methods_NS.NSMinX(textRect) + 2, Methods_NS.NSMinY(textRect) + 2), attributes);
            // Captures the whole texture-sized area from the focused image, including any unused
            // transparent part.
            NSBitmapImageRep imageRep = (NSBitmapImageRep)new NSBitmapImageRep().initWithFocusedViewRect(Methods_NS.NSMakeRect(0, 0, tmpRect.size.width, tmpRect.size.height));
            this.__textureScratch.unlockFocus();
            result = (DesignerOpenGLTextureObject)new DesignerOpenGLTextureObject();
            GLMonitor.Gl.glGenTextures(1, out result.textureName);
            GLMonitor.Gl.glBindTexture(textureTarget, result.textureName);
            GLMonitor.Gl.glTexParameteri(textureTarget, GLMonitor.GL_TEXTURE_MIN_FILTER, GLMonitor.GL_LINEAR);
            GLMonitor.Gl.glTexParameteri(textureTarget, GLMonitor.GL_TEXTURE_MAG_FILTER, GLMonitor.GL_LINEAR);
            // Four samples per pixel are uploaded as BGRA; other layouts are treated as packed
            // RGB.
            if (imageRep.samplesPerPixel() == 4) GLMonitor.Gl.glTexImage2D(textureTarget, 0, (int)GLMonitor.GL_RGBA, (int)tmpRect.size.width, (int)tmpRect.size.height, 0, GLMonitor.GL_BGRA, GLMonitor.GL_UNSIGNED_BYTE, imageRep.winBitmap);
            else {
                GLMonitor.Gl.glPushClientAttrib(GLMonitor.GL_CLIENT_PIXEL_STORE_BIT);
                // Three-byte pixels may leave rows not divisible by four, so unpack alignment is
                // set to 1 and restored afterwards.
                GLMonitor.Gl.glPixelStorei(GLMonitor.GL_UNPACK_ALIGNMENT, 1);
                GLMonitor.Gl.glTexImage2D(textureTarget, 0, (int)GLMonitor.GL_RGB, (int)tmpRect.size.width, (int)tmpRect.size.height, 0, GLMonitor.GL_RGB, GLMonitor.GL_UNSIGNED_BYTE, imageRep.winBitmap);
                GLMonitor.Gl.glPopClientAttrib();
            }
            result.imageSize = contentSize;
            result.mode = textureTarget;
            if (textureTarget == (int)GLMonitor.GL_TEXTURE_RECTANGLE_EXT) result.textureSize = tmpRect.size;
            else result.textureSize = Methods_NS.NSMakeSize(contentSize.width / tmpRect.size.width, contentSize.height / tmpRect.size.height);
            imageRep.release();
            // After a power-of-two texture the scratch image is discarded, so the next one is
            // created at its own size.
            if (textureTarget == (int)GLMonitor.GL_TEXTURE_2D) this.__textureScratch = null;
            return result;
        }
        /// <summary>
        /// Receives a texture object that the texture cache gives back to its delegate, and deletes
        /// its GL texture name.
        /// </summary>
        public virtual void designerCache(DesignerCache cache, NSObject obj) {
            DesignerOpenGLTextureObject textureObject = (DesignerOpenGLTextureObject)obj;
            GLMonitor.Gl.glDeleteTextures(1, ref textureObject.textureName);
        }
    }
}
