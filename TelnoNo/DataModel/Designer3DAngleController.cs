/*
 * Controls the inspector panel for one 3D rotation axis: an angle slider and text fields, a lock
 * button and a rotate-by-ninety button. updateState pulls the current selection from the inspector
 * and resolves the ThreeDAngle of the selected graphic for this controller's axis. update calls it
 * and then pushes that state into the controls. The action methods work the other way: they write
 * the sender's value into the ThreeDAngle and then ask the inspector to refresh its rotation data.
 * _threeDAngle is shared by all of them and is only meaningful after updateState has run.
 */
using NextStep;
using TelnoNo;
using TelnoNo.DataModel;
using TelnoNo.LicensingDistribution;
using TelnoNoUnmanagedLicenses3;
using NextStep.Definitions;
using NextStep.eMethods;
using NextStep.eNSGraphics;
using NextStep.eNSHighLevel;
using NextStep.eNSLowLevel;
using NextStep.eNSScriptsData;
using NextStep.eOthers;
using System.Windows.Forms;

namespace TelnoNo.DataModel
{
    public class Designer3DAngleController : NSObject
    {
        public NSBox angleBox;
        public NSMatrix axisMatrix;
        public NSSlider angleSlider;
        public NSTextField runTextField;
        public NSTextField riseTextField;
        public NSTextField angleTextField;
        public NSTextField divisionsTextField;
        public NSButton rotateClockwiseByNinetyDegreesButton;
        public DesignerInspectorController inspector;
        public DesignerLockButton angleLock;
        public DesignerLockButton riseLock;
        public DesignerLockButton runLock;
        /// <summary>
        /// Derived from _order by axisForOrder on each updateState; setOrder alone does not change
        /// it.
        /// </summary>
        protected int _axis;
        protected int _order;
        protected Designer3DGraphic _object;
        protected ThreeDAngle _threeDAngle;
        protected Vector _selectedGraphics;


        public int axis()
        {
            return _axis;
        }
        public void setOrder(int order)
        {
            _order = order;
        }
        /// <summary>
        /// Order and axis are the same number here, so an order of 2 selects axis 2.
        /// </summary>
        public int axisForOrder(int order)
        {
            return order;
        }

        public void updateState()
        {
            // Caches the selection and the graphic used by update and the actions; the cast
            // requires the selected graphic to be a Designer3DGraphic.
            _selectedGraphics = this.inspector.selectedGraphics();
            _object = (Designer3DGraphic)this.inspector.selectedGraphic();

            _axis = axisForOrder(_order);
            // Left null when nothing is selected, so the actions need a prior updateState with a
            // selection.
            _threeDAngle = _object != null ? _object.threeDAngleForAxis(_axis) : null;
        }

        public void update()
        {
            DesignerViewingData viewingData = this.inspector.viewingData();
            double angle;
            bool locked;

            this.updateState();
            // Evaluated from the selection just refreshed by updateState.
            bool thereIsGraphic = _selectedGraphics.count() > 0;
            // The title colour comes from the viewing data's colour for this axis and is sent by
            // selector to the box's title cell.
            this.angleBox.titleCell().call(new SEL("setTextColor:"), viewingData.enhancedColorForAxis(this._axis));
            this.rotateClockwiseByNinetyDegreesButton.setEnabled(thereIsGraphic);
            this.divisionsTextField.setEnabled(thereIsGraphic);
            this.angleTextField.setEnabled(thereIsGraphic);
            this.riseTextField.setEnabled(thereIsGraphic);
            this.runTextField.setEnabled(thereIsGraphic);
            this.angleSlider.setEnabled(thereIsGraphic);

            // Model values are read only when a selection exists; otherwise the disabled controls
            // keep whatever they last showed.
            if (thereIsGraphic)
            {
                angle = _threeDAngle.angle();
                locked = _threeDAngle.angleIsLocked();

                this.angleSlider.setDoubleValue(angle);
                this.angleTextField.setDoubleValue(angle);
                this.angleLock.setState(locked);
            }
        }

        public void setAngle(float angle)
        {
            // A locked angle leaves both the model and the controls unchanged.
            if(!_threeDAngle.angleIsLocked())
            {
                _threeDAngle.setAngle(angle);
                angleSlider.setDoubleValue(angle);
                angleTextField.setDoubleValue(angle);
            }
        }

        public IBAction sliderAction(NSObject sender)
        {
            // The sender's doubleValue comes back as an object, and the unboxing cast needs it to
            // be a boxed double.
            double newValue = (double)sender.call(new SEL("doubleValue"));

            _threeDAngle.setAngle((float)newValue);
            // Lets the inspector propagate the new angle to the rest of its rotation display.
            inspector.updateRotateData(null);

            return null;
        }

        public IBAction textFieldAction(NSObject sender)
        {
            double newValue = (double)sender.call(new SEL("doubleValue"));

            // Tags identify which field fired. Only the angle tag (65) writes to the model, but
            // every tag reaches updateRotateData below.
            switch (((NSTextField)sender).tag())
            {
                case 68: //divs
                    {
                        break;
                    }
                case 65: //angle
                    {
                        _threeDAngle.setAngle((float)newValue);
                        break;
                    }
                case 86: //rise
                    {
                        break;
                    }
                case 72: //run
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            inspector.updateRotateData(null);

            return null;
        }

        public virtual IBAction rotateClockwiseByNinetyDegreesButtonAction(NSObject sender)
        {
            char ors;

            // The button tag picks the orientation letter passed to the view manager: 0 gives 'R',
            // 1 gives 'F', 2 gives 'T'. Any other tag passes '\0'.
            switch (((NSButton)sender).tag())
            {
                case 0: //right to left
                    {
                        ors = 'R';
                        break;
                    }
                case 1: //front to back
                    {
                        ors = 'F';
                        break;
                    }
                case 2: //bottom to top
                    {
                        ors = 'T';
                        break;
                    }
                default:
                    {
                        ors = '\0';
                        break;
                    }
            }
            inspector.relevantViewManager().rotateClockwiseForOrientation(ors);
            return null;
        }

        public IBAction lockAction(NSObject sender)
        {
            bool state;
            NSButton button = (NSButton)sender;

            // Maps the button's on state to true and every other state to false.
            if (button.state() == eButtonStates.NSOnState) state = true; else state = false;

            // The tags match those in textFieldAction; only 65 stores a lock on the ThreeDAngle.
            switch (((NSControl)button).tag())
            {
                case 65:
                    {
                        this._threeDAngle.setAngleLock(state);
                        break;
                    }
                case 86:
                    {
                        break;
                    }
                case 72:
                    {
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            inspector.updateRotateData(null);

            return null;
        }

        public IBAction axisMatrixAction(NSObject sender)
        {
            return null;
        }
    }
}
