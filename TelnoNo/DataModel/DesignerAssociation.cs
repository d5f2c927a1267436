/*
 * Pairs a master and a slave graphic on inherited block geometry; initWithMaster runs init first,
 * so the block's lines and points exist before both references are stored.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel {
    public class DesignerAssociation : DesignerBlock {
        DesignerGraphic _master;
        DesignerGraphic _slave;

        public DesignerAssociation() {
        }

        public virtual NSObject initWithMaster(DesignerGraphic master, DesignerGraphic slave) {
            init();
            _master = master;
            _slave = slave;
            return this;
        }

        public virtual void drawInView(NSObject view, RenderingFlags renderWith) {
        }
    }
}
