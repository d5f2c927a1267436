/*
 * Declares what a 3D designer view offers: it joins the rendering and description protocols and
 * adds access to the current orientation and object. It also declares push and pop stacks for
 * objects, transforms and render settings, colour and alpha state, and hit testing and plane
 * plotting from window points. The rest covers projection between model and window coordinates,
 * zoom and print factors, and the eye location, direction, up vector and transform. Points and
 * vectors are passed as float arrays, so callers and implementations must agree on their lengths.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public interface IDesigner3DRenderingProtocol : IDesignerRenderingProtocol, IDesignerDescriptionProtocol
	{
		// Accessing the rendering context
        NSString orientationString();
        NSObject currentObject();
		
		// Object stack manipulation
		void pushClearTransform();
		void pushObject(NSObject obj, RenderingFlags renderWith);
		void saveRenderSettings();
		void restoreRenderSettings();
		
		// Drag and Selections
        NSArray objectsUnderPoint(NSPoint pointInWindow);
        void plotSelectedPlanePosition(NSPoint position, float shift, float[] point);
        void plotSelectedPlanePosition(NSPoint position, float[] point);
		double printFactor();
		void scrollToRect(NSRect rect);
		
		/// <summary>
		/// These pops take no arguments; they are the counterparts of pushObject and pushTransform.
		/// </summary>
		void popObject();
		void popTransform();
		void pushTransform();
		void setAlpha(float alpha);
		void scale(float[] scale);
		void translate(float[] offset);
		void rotate(float[] rotation);
		void setFeatureSize(float size);
		void setFeatureAlpha(float alpha);
		void setFeatureColor(NSColor color);
		void setColor(NSColor color);
		void pushObject(NSObject obj);
		void describeImmediately(Designer3DDescription description);
		void describeImmediately(Designer3DDescription description, RenderSettings renderSettings);
		double distanceForPixels(double pixels, float[] origin, float[] direction);
		void getRayOrigin(float[] origin, float[] direction, NSPoint point);
		bool getPoint(float[] point, float[] plane, NSPoint cursor);
		void projectPoint(float[] point, float[] windowCoordinate);
		void projectPoint(float[] point, float[] windowCoordinate, float perspectiveDivide);
		void projectWindowCoordinates(float[] coord, float[] point);
		void expandScrollBoundsWith(ThreeDBlock block);
		double zoomFactor();
		Designer3DTransform currentTransform();
		float[] projection();
		float[] eyeDirection();
		float[] eyeUp();
		float[] eyeLocation();
		
		/// <summary>
		/// A face is given as a single char; these relate it to an axis index, a sign and a normal
		/// vector.
		/// </summary>
		int axisForFace(char face);
		int signForFace(char face);
		void getNormal(float[] normal, char face);

        Designer3DTransform eyeTransform();
        void setEyeTransform(Designer3DTransform eyeTransform);
    }
}
