/*
 * Provides comparison functions for sorting graphics, each taking a ContextPointer whose view
 * field supplies the view and whose thing field supplies a second argument. Both order by a
 * distance measured through a dynamically called selector, smaller distance first.
 */
namespace TelnoNo.DataModel {
using NextStep;
using NextStep.Definitions;
using System;

public class DesignerOrderer {
    public static int orderGraphicsFrontFirstBackLast(NSObject graphic1,NSObject graphic2,Object context) {
        IDesignerRenderingProtocol view = ((ContextPointer)context).view;
        NSArray graphics = (NSArray)((ContextPointer)context).thing;
        double dist1, dist2 = dist1 = (double)graphic1.call(new SEL("distanceInDirectionOfView:"),view);
        dist2 = (double)graphic2.call(new SEL("distanceInDirectionOfView:"),view);
        int result = 0;
        // Equal distances fall back to each graphic's position in the graphics array, found by
        // identity, so graphics at indexes 2 and 5 with equal distance compare as -1.
        if(dist1 == dist2) {
            dist1 = graphics.indexOfObjectIdenticalTo(graphic1);
            dist2 = graphics.indexOfObjectIdenticalTo(graphic2);
            if(dist1 == dist2)
                result = 0;
            else if(dist1 < dist2)
                result = -1;
            else
                result = 1;
        }
        else if(dist1 < dist2)
            result = -1;
        else
            result = 1;
        return result;
    }
    public static int orderGraphicsRelativeToReferenceGraphic(NSObject graphic1,NSObject graphic2,Object context) {
        IDesignerRenderingProtocol view = ((ContextPointer)context).view;
        DesignerGraphic refGraphic = (DesignerGraphic)((ContextPointer)context).thing;
        double dist1 = (double)graphic1.call(new SEL("distanceToCenterOfGraphic:inView:"),refGraphic,view);
        double dist2 = (double)graphic2.call(new SEL("distanceToCenterOfGraphic:inView:"),refGraphic,view);
        // Equal distances give 0, with no tie-break.
        if(dist1 < dist2)
            return -1;
        else if(dist1 > dist2)
            return 1;
        else
            return 0;
    }
}

}
