/*
 * Wraps Tao GLU calls: each call is logged to Monitor when monitoring is on, may pin its array
 * arguments through Monitor.PinObject, and is then passed unchanged to Tao.OpenGl.Glu. Pinning for
 * each call depends on that call's Monitor flag, and those flags stay false until StartPinning
 * loads the options.
 */
namespace GLExtras.GLMonitor
{
	public class Glu
	{
		public static void gluOrtho2D(double left,double right,double bottom,double top)
		{
			// Checking turnedOn here avoids building the params argument array when monitoring is
			// off.
			if(Monitor.turnedOn) Monitor.LogEntry(GLMethods.gluOrtho2D, left, right, bottom, top);
			Tao.OpenGl.Glu.gluOrtho2D(left, right, bottom, top);
		}

		public static void gluUnProject(double winX, double winY, double winZ, double[] modelMatrix, double[] projectionMatrix, int[] viewport, out double objX, out double objY, out double objZ)
		{
			if(Monitor.turnedOn) Monitor.LogEntry(GLMethods.gluUnProject, winX, winY, winZ, modelMatrix, projectionMatrix, viewport);

			// Each array is pinned separately, and PinObject ignores null arrays, arrays already
			// pinned, and any call made outside a StartPinning/EndPinning span.
			if(Monitor._gluUnProject) Monitor.PinObject(modelMatrix);
			if(Monitor._gluUnProject) Monitor.PinObject(projectionMatrix);
			if(Monitor._gluUnProject) Monitor.PinObject(viewport);

			Tao.OpenGl.Glu.gluUnProject(winX, winY, winZ, modelMatrix, projectionMatrix, viewport, out objX, out objY, out objZ);
		}

		public static void gluPickMatrix (double x, double y,double width,double height, int [] viewport)
		{
			if(Monitor.turnedOn) Monitor.LogEntry(GLMethods.gluPickMatrix, x, y, width, height, viewport);
			if(Monitor._gluPickMatrix) Monitor.PinObject(viewport);

			Tao.OpenGl.Glu.gluPickMatrix (x, y, width, height, viewport);
		}

		public static string gluErrorString (int errorCode)
		{
			if(Monitor.turnedOn) Monitor.LogEntry(GLMethods.gluErrorString, errorCode);
			return Tao.OpenGl.Glu.gluErrorString (errorCode);
		}
	
		public static void gluProject (double objX, double objY, double objZ, double[] modelMatrix, double[] projectionMatrix, int[] viewport, out double winX, out double winY, out double winZ)
		{
			if(Monitor.turnedOn) Monitor.LogEntry(GLMethods.gluProject, objX, objY, objZ, modelMatrix, projectionMatrix, viewport);
			if(Monitor._gluProject) Monitor.PinObject(modelMatrix);
			if(Monitor._gluProject) Monitor.PinObject(projectionMatrix);
			if(Monitor._gluProject) Monitor.PinObject(viewport);

			Tao.OpenGl.Glu.gluProject (objX, objY, objZ, modelMatrix, projectionMatrix, viewport, out winX, out winY, out winZ);
		}


	}
}
