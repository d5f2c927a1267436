/*
 * Static helpers build, convert, compare and combine the DP point, size and rect value types,
 * converting to and from the NS types through Methods_NS. The rect operations that can shrink a
 * rectangle (inset, expand, intersection, integral) return Constants_DI.DPZeroRect rather than a
 * negative or zero-sized rect, and union skips empty inputs, so callers can test results with
 * DPIsEmptyRect. Degree-based trig and a depth comparator for Designer3DDescription objects sit
 * alongside the geometry. In the second namespace, SecureTransaction wraps a ServerTransaction,
 * forwards failure and abort callbacks to a delegate it then lets go of, and wipes its session key
 * buffer on dealloc.
 */
using System;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
namespace NextStep {
    public class Methods_di : object
    {
        public static Limits MakeLimits(float start, float end) {
            Limits lims;
            lims.start = start; lims.end = end;
            return lims;
        }
        public static DPPoint DPMakePoint(double x, double y) {
            DPPoint p;
            p.x = x;
            p.y = y;
            return p;
        }
        public static ContextPointer DesignerOrdererMakeContextPointer(IDesignerRenderingProtocol view, NSObject thing) {
            ContextPointer p;
            p=new ContextPointer(view,thing);
            return p;
        }
        public static DPSize DPMakeSize(double w, double h) {
            DPSize s;
            s.width = w;
            s.height = h;
            return s;
        }
        public static DPRect DPMakeRect(double x, double y, double w, double h) {
            DPRect r=new DPRect();            
            r.origin.x=x;
            r.origin.y=y;
            r.size.width=w;
            r.size.height=h;
            return r;
        }
        public static DPRect DPConvertNSToDPRect(NSRect rect) => DPMakeRect(Methods_NS.NSMinX(rect), Methods_NS.NSMinY(rect), Methods_NS.NSWidth(rect), Methods_NS.NSHeight(rect));
        public static double DPMaxX(DPRect rect) => rect.origin.x + rect.size.width;
        public static double DPMaxY(DPRect rect) => rect.origin.y + rect.size.height;
        public static double DPMidX(DPRect rect) => rect.origin.x + rect.size.width / 2.0;
        public static double DPMidY(DPRect rect) => rect.origin.y + rect.size.height / 2.0;
        public static double DPMinX(DPRect rect) => rect.origin.x;
        public static double DPMinY(DPRect rect) => rect.origin.y;
        public static double DPWidth(DPRect rect) => rect.size.width;
        public static double DPHeight(DPRect rect) => rect.size.height;
        public static DPPoint DPConvertNSToDPPoint(NSPoint point) => DPMakePoint(point.x, point.y);
        public static NSPoint DPConvertDPToNSPoint(DPPoint point) => Methods_NS.NSMakePoint(point.x, point.y);
        public static DPSize DPConvertNSToDPSize(NSSize size) => DPMakeSize(size.width, size.height);
        public static NSSize DPConvertDPToNSSize(DPSize size) => Methods_NS.NSMakeSize(size.width, size.height);
        public static NSRect DPConvertDPToNSRect(DPRect rect) => Methods_NS.NSMakeRect(DPMinX(rect), DPMinY(rect), DPWidth(rect), DPHeight(rect));
        /// <summary>
        /// Builds a rect from two opposite corners given in any order: the smaller coordinates
        /// become the origin and the absolute differences become the size, e.g. a=(5,1), b=(2,4)
        /// gives origin (2,1) and size (3,3).
        /// </summary>
        public static DPRect DPMakeDPRectFromDPPoints(DPPoint a, DPPoint b) => DPMakeRect((a.x <= b.x) ? a.x : b.x, (a.y <= b.y) ? a.y : b.y, (a.x <= b.x) ? b.x - a.x : a.x - b.x, (a.y <= b.y) ? b.y - a.y : a.y - b.y);
        public static NSRect DPMakeNSRectFromDPPoints(DPPoint a, DPPoint b) => Methods_NS.NSMakeRect((a.x <= b.x) ? a.x : b.x, (a.y <= b.y) ? a.y : b.y, (a.x <= b.x) ? b.x - a.x : a.x - b.x, (a.y <= b.y) ? b.y - a.y : a.y - b.y);
        public static bool DPEqualPoints(DPPoint point, DPPoint other) => (point.x == other.x) && (point.y == other.y);
        public static bool DPIsPointAtZero(DPPoint point) => (point.x == 0.0) && (point.y == 0.0);
        public static bool DPEqualSizes(DPSize size, DPSize other) => (size.width == other.width) && (size.height == other.height);
        /// <summary>
        /// Negative dimensions count as zero, so a size with width 5 and height -1 is reported as
        /// zero.
        /// </summary>
        public static bool DPIsZeroSize(DPSize size) => (size.width <= 0.0) || (size.height <= 0.0);
        public static bool DPEqualRects(DPRect rect, DPRect other) => (DPMinX(rect) == DPMinX(other)) && (DPMinY(rect) == DPMinY(other)) && (DPWidth(rect) == DPWidth(other)) && (DPHeight(rect) == DPHeight(other));
        public static bool DPIsEmptyRect(DPRect rect) => (DPWidth(rect) <= 0.0) || (DPHeight(rect) <= 0.0);
        /// <summary>
        /// A positive inset moves the origin in and removes the same amount from both opposite
        /// sides, so width shrinks by 2*insetX; e.g. (0,0,10,4) inset by (1,3) leaves height -2 and
        /// collapses to DPZeroRect.
        /// </summary>
        public static DPRect DPInsetRect(DPRect rect, double insetX, double insetY) {
            DPRect r = rect; 
            r.origin.x += insetX;
            r.origin.y += insetY;
            r.size.width = r.size.width - (insetX + insetX);
            r.size.height = r.size.height - (insetY + insetY);
            if(DPIsEmptyRect(r)) r = Constants_DI.DPZeroRect;
            return r;
        }
        /// <summary>
        /// Each side grows independently: minX and minY push the origin back, and width grows by
        /// minX+maxX, height by minY+maxY; negative values shrink the rect, and an empty result
        /// becomes DPZeroRect.
        /// </summary>
        public static DPRect DPExpandRect(DPRect rect, double minX, double minY, double maxX, double maxY) {
            DPRect r = rect; 
            r.origin.x -= minX;
            r.origin.y -= minY;
            r.size.width = r.size.width + (minX + maxX);
            r.size.height = r.size.height + (minY + maxY);
            if(DPIsEmptyRect(r)) r = Constants_DI.DPZeroRect;
            return r;
        }
        /// <summary>
        /// Rounds each edge to the nearest integer with floor(v+0.5) and derives the size from the
        /// rounded far edge, so the far edge is rounded too rather than just the width; e.g. x=1.4,
        /// width=2.3 gives left 1, right floor(4.2)=4, width 3.
        /// </summary>
        public static DPRect DPIntegralRect(DPRect rect) {
            DPRect res = Constants_DI.DPZeroRect;
            if(!DPIsEmptyRect(rect)) {
                double right = Math.Floor(DPMaxX(rect) + 0.5);
                double bottom = Math.Floor(DPMaxY(rect) + 0.5);
                res.origin.x = Math.Floor(DPMinX(rect) + 0.5);
                res.origin.y = Math.Floor(DPMinY(rect) + 0.5);
                res.size.width = right - DPMinX(res);
                res.size.height = bottom - DPMinY(res);
            }
            return res;
        }
        /// <summary>
        /// Empty rects are ignored, so the union of an empty rect and R is exactly R; only two
        /// non-empty rects produce the bounding box of both.
        /// </summary>
        public static DPRect DPUnionRect(DPRect rect, DPRect other) {
            DPRect result = new DPRect();
            bool lr = DPIsEmptyRect(rect); bool ro = DPIsEmptyRect(other);
            if(lr && ro) result = Constants_DI.DPZeroRect;
            else if(lr) result = other;
            else if(ro) result = rect;
            else {
                result.origin.x = Math.Min(DPMinX(rect), DPMinX(other));
                result.origin.y = Math.Min(DPMinY(rect), DPMinY(other));
                result.size.width = Math.Max(DPMaxX(rect), DPMaxX(other)) - DPMinX(result);
                result.size.height = Math.Max(DPMaxY(rect), DPMaxY(other)) - DPMinY(result);
            }
            return result;
        }
        public static DPRect DPOffsetRect(DPRect rect, double dX, double dY) {
            DPRect r = rect; 
            r.origin.x += dX;
            r.origin.y += dY;
            return r;
        }
        /// <summary>
        /// The comparisons are strict, so a point lying exactly on any edge counts as outside.
        /// </summary>
        public static bool DPPointInRect(DPPoint point, DPRect rect) => (DPMinX(rect) < point.x) && (DPMinY(rect) < point.y) && (DPMaxX(rect) > point.x) && (DPMaxY(rect) > point.y);
        public static bool DPMouseInRect(DPPoint point, DPRect rect, bool flipped) {
            // In a flipped view the y coordinate is negated before the ordinary containment test.
            if(flipped) point.y = -point.y;
            return DPPointInRect(point,rect);
        }
        /// <summary>
        /// Overlap spans from the larger of the two minimums to the smaller of the two maximums;
        /// e.g. (0,0,4,4) and (2,1,5,5) give (2,1,2,3), while rects that only touch or are apart
        /// yield DPZeroRect.
        /// </summary>
        public static DPRect DPIntersectionRect(DPRect rect, DPRect other) {
            DPRect result = Constants_DI.DPZeroRect;
            if(!DPIsEmptyRect(rect) && !DPIsEmptyRect(other)) {
                result.origin.x = Math.Max(DPMinX(rect), DPMinX(other));
                result.origin.y = Math.Max(DPMinY(rect), DPMinY(other));
                result.size.width = Math.Min(DPMaxX(rect), DPMaxX(other)) - DPMinX(result);
                result.size.height = Math.Min(DPMaxY(rect), DPMaxY(other)) - DPMinY(result);
                if(DPIsEmptyRect(result)) result = Constants_DI.DPZeroRect;
            }
            return result;
        }
        public static bool DPIntersectsRect(DPRect rect, DPRect other) => !(DPIsEmptyRect(DPIntersectionRect(rect,other)));
        /// <summary>
        /// Maps each point (x,y) relative to the pivot to (y,-x), swapping width and height; e.g.
        /// (2,0,4,1) around (0,0) has corners (2,0) and (6,1) moving to (0,-2) and (1,-6), giving
        /// (0,-6,1,4).
        /// </summary>
        public static DPRect DPRotateRectClockwiseNinetyDegreesAroundPoint(DPRect rect, DPPoint point) {
            double old = DPHeight(rect);
            // The offsets are taken before the size and origin fields are overwritten below, since
            // the new origin depends on the old far x edge.
            double oldx = DPMaxX(rect) - point.x;
            double oldy = DPMinY(rect) - point.y;
            rect.size.height = DPWidth(rect);
            rect.size.width = old;
            rect.origin.x = point.x + oldy;
            rect.origin.y = point.y - oldx;
            return rect;
        }
        /// <summary>
        /// Inverse of the clockwise rotation: each point (x,y) relative to the pivot maps to
        /// (-y,x), so the new origin is (pivot.x - oldMaxY, pivot.y + oldMinX).
        /// </summary>
        public static DPRect DPRotateRectCounterClockwiseNinetyDegreesAroundPoint(DPRect rect, DPPoint point) {
            double old = DPHeight(rect);
            double oldx = DPMinX(rect) - point.x;
            double oldy = DPMaxY(rect) - point.y;
            rect.size.height = DPWidth(rect);
            rect.size.width = old;
            rect.origin.x = point.x - oldy;
            rect.origin.y = point.y + oldx;
            return rect;
        }
        /// <summary>
        /// Takes the angle in whole degrees; icos uses cos(a) = sin(90-a) so both share this
        /// conversion.
        /// </summary>
        public static float isin(int angle) => (float)Math.Sin(angle*Math.PI/180);
        public static float icos(int angle) => isin(90-angle);
        /// <summary>
        /// Comparator that orders descriptions by decreasing distance from the eye: a farther obj1
        /// returns -1 and so sorts first. A NaN distance is treated as 0, i.e. as near as the eye
        /// itself, so such objects sort after all positive distances.
        /// </summary>
        public static int compareDistancesToEye(NSObject obj1, NSObject obj2, object context) {
            try {
                Designer3DDescription desc1=(Designer3DDescription)obj1,
                                        desc2=(Designer3DDescription)obj2;
                double dist1 = desc1.distanceFromEye(), dist2 = desc2.distanceFromEye();
                if(Double.IsNaN(dist1)) dist1 = 0.0;
                if(Double.IsNaN(dist2)) dist2 = 0.0;
                if(dist1 == dist2) return 0;
                return (dist1 > dist2) ? -1 : 1;
            } catch(Exception e) { throw e; }
        }
        public static void StreamCallback(CFReadStreamRef stream, CFStreamEventType type, NSObject info) {}
    }
}
namespace TelnoNo.DataModel {
    public partial class SecureTransaction : NSObject
    {
        /// <summary>
        /// Creates its own ServerTransaction for the same URL and keeps the key; the returned
        /// object is this instance.
        /// </summary>
        public virtual NextStep.NSObject initWithURL(NSURL _url, NSData key) {
            base.init();
            ptrans=(ServerTransaction)(new ServerTransaction().initWithURL(_url));
            publicKey=key;
            return this;
        }
        protected byte[] sessionKey=new byte[32];
        public override void dealloc() {
            // Zeroes the session key bytes before the object goes away so the key material is not
            // left in the array.
            Array.Clear(sessionKey,0,sessionKey.Length);
            base.dealloc();
        }
        public virtual void abortQuery() => ptrans.abortQuery();
        /// <summary>
        /// Passes the reason to the delayed delegate first, then autoreleases it and clears the
        /// field; the delegate must be set, and after this call the transaction no longer refers to
        /// it.
        /// </summary>
        public virtual void queryFailedWithReason(NSString reason) {
            delegateDelayed.queryFailedWithReason(reason);
            delegateDelayed.autorelease();
            delegateDelayed=null;
        }
        protected ServerTransaction ptrans;
        /// <summary>
        /// Same pattern as the failure path: notify the delayed delegate, then autorelease and drop
        /// it.
        /// </summary>
        public virtual void queryAborted() {
            delegateDelayed.queryAborted();
            delegateDelayed.autorelease();
            delegateDelayed=null;
        }
        protected DelayedTransaction delegateDelayed;
        protected NSData publicKey;
    }
}
