/*
 * Compares dotted version strings number by number, for the program's current document version and
 * for a stored one.
 */
using NextStep;
using NextStep.Definitions;
using TelnoNo;

namespace TelnoNo.DataModel {
	public class DesignerVersion : NSObject {
		protected NSString _version;

		/// <summary>
		/// Reads the first two parts as major + minor / 100, so 2.5 gives 2.05 and 2.50 gives 2.5;
		/// equality also returns true, and at least two parts are required.
		/// </summary>
		public static bool currentVersionGreaterThan(float expirationVersion) {
			NSArray comps = Constants_DI.DesignerCurrentDocumentVersion.componentsSeparatedByString(".");
			float feet = ((NSString)comps.objectAtIndex(1)).floatValue() / 100.0f;
			float tens = ((NSString)comps.objectAtIndex(0)).floatValue() + feet;
			
			return tens >= expirationVersion;
		}

		/// <summary>
		/// Compares parts as integers up to the shorter length; equal leading parts give false, so
		/// 1.2 against 1.2.1 is false.
		/// </summary>
		public static bool currentVersionIsLessThan(NSString availableVersion) { 
			NSArray currentComponents = Constants_DI.DesignerCurrentDocumentVersion.componentsSeparatedByString(".");
			NSArray availableComponents = availableVersion.componentsSeparatedByString(".");	
			int currentCount = currentComponents.count();
			int availableCount = availableComponents.count();

			for(int i = 0; i < currentCount && i < availableCount; i++) {
				int current = ((NSString)currentComponents.objectAtIndex(i)).intValue();
				int available = ((NSString)availableComponents.objectAtIndex(i)).intValue();
				if (current < available) return true;
				if (current > available) return false;
			}

			return false;
		}

		public DesignerVersion initWithVersion(NSString version) {
			if (base.init() != null)
				_version = version;
			return this;
		}

		/// <summary>
		/// Same integer comparison of the stored version against the first version with expression
		/// forms; equal leading parts give false.
		/// </summary>
		public bool predatesExpressionForms() {
			NSArray comps = Constants_DI.DesignerFirstVersionWithExpressionForms.componentsSeparatedByString(".");
			NSArray comps2 = _version.componentsSeparatedByString(".");

			int count = comps2.count();
			for (int i = 0; i < count && i < comps.count(); i++) {
				NSString str = (NSString)comps2.objectAtIndex(i);
				/* I'm assuming that if the number of parts included in the version are 
                 * fewer than the number in the expiration, that there was a consistent 
                 * stripping of trailing zeroes */
				int expiration = ((NSString)comps.objectAtIndex(i)).intValue();
				if (str.intValue() < expiration) return true;
				if (str.intValue() > expiration) return false;
			}
			
			return false;
		}
	}
}
