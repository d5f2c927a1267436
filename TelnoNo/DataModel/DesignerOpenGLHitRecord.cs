/*
 * Holds one hit record read from an integer selection buffer: near and far depth, plus a list of
 * names. `nextRecordPointerByInternalizingOpenGLHitRecord` parses the record at a given index and
 * returns where the next one starts, so a caller can walk the buffer. Records can be ordered by
 * `zNear`. The stored names are converted back to `DesignerNode` objects to choose a selection
 * target or to list graphics.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerOpenGLHitRecord : NSObject
    {
        public float zNear;
        public float zFar;
        public NSArray names;
        
        public override NSObject init()
        {
            return this;
        }

        public override void dealloc()
        {
            names.release();
            base.dealloc();
        }

        public virtual int nextRecordPointerByInternalizingOpenGLHitRecord(int record, uint[] buffer)
        {
            uint i;
            // Record layout: name count, near depth, far depth, then that many names. A record at
            // index 0 with count 2 covers indices 0–4, and the method returns 5.
            uint namesCount = buffer[record];
            record++;
            // Dividing by 4294967295 (2^32−1) maps the stored unsigned depth into the range 0..1.
            zNear = (float)buffer[record] / 4294967295f;
            record++;
            zFar = (float)buffer[record] / 4294967295f;
            record++;
            names = (NSMutableArray)new NSMutableArray().initWithCapacity(namesCount);
            for (i = 0; i < namesCount; i++)
            {
                // Zero names are skipped, so `names` can hold fewer than `namesCount` entries, but
                // `record` still advances past every slot.
                if (buffer[record] != 0)
                {
                    uint name = buffer[record];
                    if (name != 0)
                        names.addObject(NSNumber.numberWithUnsignedInt(name));
                }
                record++;
            }
            return record;
        }

        public virtual NSComparisonResult compareZWithOpenGLHitRecord(DesignerOpenGLHitRecord other)
        {           
            NSComparisonResult result = NSComparisonResult.NSOrderedSame;
            // Only `zNear` is compared; depths within `FLT_EPSILON` of each other count as equal.
            if (Math.Abs(other.zNear - zNear) < Constants_NS.FLT_EPSILON)
                result = NSComparisonResult.NSOrderedSame;
            else if (zNear > other.zNear)
                result = NSComparisonResult.NSOrderedDescending;
            else
                result = NSComparisonResult.NSOrderedAscending;
            return result;
        }

        public override bool isEqual(NSObject other)
        {
            bool result = other == this;
            // Two records are equal when both depths match within `FLT_EPSILON` and their name
            // arrays are equal.
            if (!result && other.isKindOfClass(class_))
            {
                var hitRecord = (DesignerOpenGLHitRecord)other;
                result = Math.Abs(hitRecord.zFar - zFar) < Constants_NS.FLT_EPSILON
                    && Math.Abs(hitRecord.zNear - zNear) < Constants_NS.FLT_EPSILON
                    && hitRecord.names.isEqual(names);
            }
            return result;
        }

        public virtual DesignerNode bestDesignerGraphicForSelection()
        {
            // If the last name is a resize handle or dimension, it wins. Otherwise the first
            // selectable `DesignerGraphic`, scanning from the start, is chosen. The result is null
            // when `names` is empty or nothing matches.
            var lastObject = (NSNumber)names.lastObject();
            DesignerNode result = null;
            DesignerNode test;
            if (lastObject != null)
            {
                test = (DesignerNode)lastObject.unsignedIntValue();
                if (test.isResizeHandle() || test.isDimension())
                    result = test;
                else
                {
                    uint i;
                    uint namesCount;
                    for (i = 0, namesCount = (uint)names.count(); result == null && i < namesCount; i++)
                    {
                        test = (DesignerNode)((NSNumber)names.objectAtIndex((int)i)).unsignedIntValue();
                        if (test is DesignerGraphic && ((DesignerGraphic)test).isSelectable())
                            result = test;
                    }
                }
            }
            return result;
        }

        public virtual NSArray namesAsDesignerGraphics()
        {
            uint i;
            uint count;
            NSMutableArray result = NSMutableArray.array();
            for (i = 0, count = (uint)names.count(); i < count; i++)
                result.addObject((NSObject)((NSNumber)names.objectAtIndex((int)i)).unsignedIntValue());
            return result;
        }

        public virtual NSArray namesAsDesignerGraphicsWithZNear()
        {
            uint i;
            uint count;
            NSMutableArray result = NSMutableArray.array();
            for (i = 0, count = (uint)names.count(); i < count; i++)
                result.addObject(NSDictionary.dictionaryWithObjectsAndKeys(new NSObject[5] {
		                (NSObject)((NSNumber)names.objectAtIndex((int)i)).unsignedIntValue(),
		                Constants_DI.kDesignerOpenGLHitRecord_designerGraphicKey,
		                NSNumber.numberWithFloat(zNear),
                        Constants_DI.kDesignerOpenGLHitRecord_zNearKey,
                        null }));
            return result;
        }

        public override NSString description()
        {
            return "not implemented";
        }
    }
}
