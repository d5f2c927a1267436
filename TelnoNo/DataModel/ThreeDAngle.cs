namespace TelnoNo.DataModel {
	using System;
	using NextStep;

	public class ThreeDAngle : DesignerNode {

		// INSTANCE VARIABLES

		// these don't have to be instance variables, but they are nice to know later
		// these are all in degrees
		private float THRESHOLD = 1.0f;
		private float FULL_CIRCLE = 360.0f;
		private float HALF_CIRCLE = 180.0f;

		private float _angle;
		private int _axis;
		private bool _angleIsLocked;

		// CLASS METHODS


		public static NSObject newForAxisOfRotation(int axis) {
			return new ThreeDAngle().initForAxisOfRotation(axis);
		}

		public NSObject initForAxisOfRotation(int axis) {
			if((bool)base.init()) {
				_angleIsLocked = false;
				_angle = 0.0f;
				_axis = axis;
			}
			return this;
		}
		public float snapToSpecialAngle(float angle) {
		    return angle;
		}


		// rotation in degrees
		public void setAngle(float angle) {
			// While locked, new angles are dropped silently and the last stored value stays.
			if(!_angleIsLocked) {
				// Folds the angle into (-180, 180] for inputs within one turn: -90 becomes 270 and
				// then -90, 270 becomes -90; inputs beyond one turn, such as 600, are only shifted
				// once.
				if(angle < 0.0f) {
					angle+=360.0f;
				}
				if(angle > 180.0f) {
					angle-=360.0f;
				}
				_angle=snapToSpecialAngle(angle);
			}
		}

		public void setAngleLock(bool angleIsLocked) {
			_angleIsLocked=angleIsLocked;
		}
		public bool angleIsLocked() {
			return _angleIsLocked;
		}

		// don't free
		public float angle() {
			return _angle;
		}

		public int axis() {
			return _axis;
		}

		public void applyRotationToQuaternion(float[] quaternion) {

			// turn indexed axis into a three dimensional vector
			int v1=((_axis==0)?1:0);
			int v2=((_axis==1)?1:0);
			int v3=((_axis==2)?1:0);

			// calculate quaternion for this axis
			float sinus, cosin;
			// The half angle is used because a unit quaternion for a turn of theta holds
			// cos(theta/2) and sin(theta/2); theta*PI/360 is theta/2 in radians, so 90 degrees
			// gives 0.785 radians and w = cos = 0.707.
			float radians=(float) (_angle*Math.PI/360.0);
			sinus=(float)Math.Sin(radians);
			cosin=(float)Math.Cos(radians);
			// Order is (w, x, y, z); an axis outside 0..2 leaves x, y and z all zero, giving a
			// zero rotation for 0 degrees and a pure scale for any other angle.
			float[] buffer={cosin, sinus*v1, sinus*v2, sinus*v3};

			// apply current rotation (quaternion) with new rotation (buffer) to net rotation (quaternion)
			Designer3DTransform.multiplyQuat(buffer, quaternion, quaternion);
		}
	}
}
