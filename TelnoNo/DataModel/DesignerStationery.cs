/*
 * Creates a new document by loading the fixed path /stationery.hof as an HOF document.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerStationery : NSObject
	{
		public static DesignerDocument openNewFile() {
			DesignerDocument stationery = new DesignerDocument();
				return stationery.initWithContentsOfFile((NSString)"/stationery.hof", Constants_DI.HOFDocumentType) as DesignerDocument;
		}
		
	}
}
