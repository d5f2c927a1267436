/*
 * Application subclass whose sendEvent receives events and does nothing.
 */
using System.Windows.Forms;

using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerApplication : NSApplication
	{
        public void sendEvent(NSEvent event_)
        {
        }
	}
}
