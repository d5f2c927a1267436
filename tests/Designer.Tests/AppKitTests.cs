/*
 * Checks one path from a Windows Forms click to an NSStepper's target and action. The stepper
 * wraps an UpDown, and the Target records the value it reads from the sender, so the test sees
 * what the action received as well as the stepper's own value.
 */
using System.Reflection;
using System.Windows.Forms;
using NextStep;
using NextStep.Controls;
using Xunit;

namespace Designer.Tests {
    public class AppKitTests {
        class Target : NSObject {
            /// <summary>
            /// -1 means the action was never called.
            /// </summary>
            public double received = -1;
            public IBAction stepperAction(NSObject sender) { received = ((NSStepper)sender).doubleValue(); return null; }
        }

        [Fact]
        public void StepperClickReachesItsTargetsActionWithTheNewValue() {
            TestApp.Launch();
            NSStepper stepper = new NSStepper(new UpDown(), null);
            Target target = new Target();
            stepper.setTarget(target);
            stepper.setAction(new SEL("stepperAction:"));
            stepper.setIncrement(2);
            using (Form form = new Form()) {
                form.Controls.Add(stepper.winControl);
                form.Show();
                Button up = (Button)stepper.winControl.Controls[0];
                // OnClick is protected on Button, so it is called through reflection to raise the
                // up button's click without real mouse input.
                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(up, new object[] { System.EventArgs.Empty });
            }
            // One click with an increment of 2 must leave the stepper at 2, and the action must
            // have read that value from its sender.
            Assert.Equal(2, stepper.doubleValue());
            Assert.Equal(2, target.received);
        }
    }
}
