/*
 * Declares a line graphic whose members return fixed values: no fill, no fill capability, no
 * natural size, an empty knob mask and failed hit tests. Copies, paths and property lists come
 * back as null, and the flip and setter methods change nothing. Its constructor throws
 * System.Exception, so creating an instance, directly or through a subclass, ends in that
 * exception.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerLine : Designer2DGraphic
    {
        /// <summary>
        /// No member reads or writes this flag, and startsAtLowerLeft always returns false.
        /// </summary>
        private bool _startsAtLowerLeft;

        public DesignerLine()
        {
            throw new System.Exception("Class DesignerLine is not implemented. K.M");
        }

        public override NSObject copyWithZone(NSZone zone)
        {
            return null;
        }

        public void setStartsAtLowerLeft(bool flag)
        {
        }

        public bool startsAtLowerLeft()
        {
            return false;
        }

        public override void flipHorizontally()
        {
        }

        public override void flipVertically()
        {
        }

        public override bool drawsFill()
        {
            return false;
        }

        public override bool canDrawFill()
        {
            return false;
        }

        public override bool hasNaturalSize()
        {
            return false;
        }

        public NSBezierPath bezierPathInView(NSObject view, RenderingFlags renderWith)
        {
            return null;
        }

        public override int knobMask()
        {
            return 0;
        }

        public bool hitTest(DPPoint point, NSObject view, RenderingFlags renderWith)
        {
            return false;
        }

        public override NSMutableDictionary propertyListRepresentation()
        {
            return null;
        }

        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            return null;
        }
    }
}
