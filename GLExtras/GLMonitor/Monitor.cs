/*
 * Records timestamped GL call entries and free-text notes in one shared static list, and pins
 * managed arrays with GCHandles so the garbage collector cannot move them until they are released.
 * Wrappers call LogEntry and PinObject. Pinning only works between StartPinning and EndPinning,
 * which nest through a counter, and the first StartPinning reads the per-call flags from the
 * registry. The recorded list can be turned into text, written to a file or discarded.
 */
using System;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Collections;
using System.IO;
using System.Text;

namespace GLExtras.GLMonitor
{
	public class Monitor
	{
		/// <summary>
		/// Keys are the pinned objects and values their GCHandles; arrays match by reference, so an
		/// array passed by several calls is pinned once.
		/// </summary>
		public static Hashtable pins = new Hashtable();	//	hash of pinned objects

		public static ArrayList data = new ArrayList();
		private static bool _loadedDebugOptions = false;

		public static bool _gluUnProject = false;
		public static bool _gluPickMatrix = false;
		public static bool _gluProject = false;
		public static bool _gluLoadMatrix = false;
		public static bool _glGetIntegerV = false;
		public static bool _glSelectBuffer = false;
		public static bool _glVertext3fv = false;
		public static bool _glReadPixels = false;
		public static bool _glGetDouble = false;
		public static bool _glColor4fv = false;
		public static bool _glEdgeFlagPointer = false;
		public static bool _glDeleteTextures = false;
		public static bool _glVertexPointer = false;
		public static bool _glTextCoordPointer = false;
		public static bool _glMultTransposeMatrixf = false;
		public static bool _glLoadTransposeMatrixd = false;
		public static bool _glLoadTransposeMatrixf = false;

		private static void CreateDebugOptions()
		{
			// Creates the key if it is absent and writes every flag as "true", plus a "test"
			// marker that LoadDebugOptions checks to see whether the defaults were already
			// written.
			RegistryKey subkey = Registry.LocalMachine.CreateSubKey(@"Software\RalnoZo\Debug");
			subkey.SetValue("_gluUnProject", "true");
			subkey.SetValue("_gluPickMatrix", "true");
			subkey.SetValue("_gluProject", "true");
			subkey.SetValue("_gluLoadMatrix", "true");
			subkey.SetValue("_glGetIntegerV", "true");
			subkey.SetValue("_glSelectBuffer", "true");
			subkey.SetValue("_glVertext3fv", "true");
			subkey.SetValue("_glReadPixels", "true");
			subkey.SetValue("_glGetDouble", "true");
			subkey.SetValue("_glColor4fv", "true");
			subkey.SetValue("_glEdgeFlagPointer", "true");
			subkey.SetValue("_glDeleteTextures", "true");
			subkey.SetValue("_glVertexPointer", "true");
			subkey.SetValue("_glTextCoordPointer", "true");
			subkey.SetValue("_glMultTransposeMatrixf", "true");
			subkey.SetValue("_glLoadTransposeMatrixd", "true");
			subkey.SetValue("_glLoadTransposeMatrixf", "true");
			subkey.SetValue("_gluPickMatrix", "true");
			subkey.SetValue("_gluProject", "true");
			subkey.SetValue("test", "true");
		}


		public static void LoadDebugOptions()
		{
			_loadedDebugOptions = true;


			RegistryKey subkey = Registry.LocalMachine.CreateSubKey(@"Software\RalnoZo\Debug");

			// A missing "test" marker means the defaults have not been written yet, so they are
			// written before the flags are read.
			if(subkey.GetValue("test") == null)
			{		
				CreateDebugOptions();
			}


			// A flag is on only if its stored string is exactly "true"; a missing value defaults
			// to "true", and any other text, such as "false" or "True", turns it off.
			_gluUnProject 				= ((string) subkey.GetValue("_gluUnProject", "true")  == "true");
			_gluPickMatrix				= ((string) subkey.GetValue("_gluPickMatrix", "true")  == "true");
			_gluProject					= ((string) subkey.GetValue("_gluProject", "true")  == "true");
			_gluLoadMatrix				= ((string) subkey.GetValue("_gluLoadMatrix", "true")  == "true");
			_glGetIntegerV				= ((string) subkey.GetValue("_glGetIntegerV", "true")  == "true");
			_glSelectBuffer				= ((string) subkey.GetValue("_glSelectBuffer", "true")  == "true");
			_glVertext3fv				= ((string) subkey.GetValue("_glVertext3fv", "true")  == "true");
			_glReadPixels				= ((string) subkey.GetValue("_glReadPixels", "true")  == "true");
			_glGetDouble				= ((string) subkey.GetValue("_glGetDouble", "true")  == "true");
			_glColor4fv					= ((string) subkey.GetValue("_glColor4fv", "true")  == "true");
			_glEdgeFlagPointer			= ((string) subkey.GetValue("_glEdgeFlagPointer", "true")  == "true");
			_glDeleteTextures			= ((string) subkey.GetValue("_glDeleteTextures", "true")  == "true");
			_glVertexPointer			= ((string) subkey.GetValue("_glVertexPointer", "true")  == "true");
			_glTextCoordPointer			= ((string) subkey.GetValue("_glTextCoordPointer", "true")  == "true");
			_glMultTransposeMatrixf		= ((string) subkey.GetValue("_glMultTransposeMatrixf", "true")  == "true");
			_glLoadTransposeMatrixd     = ((string) subkey.GetValue("_glLoadTransposeMatrixd", "true")  == "true");
			_glLoadTransposeMatrixf     = ((string) subkey.GetValue("_glLoadTransposeMatrixf", "true")  == "true");
		}


		/// <summary>
		/// Nesting depth of StartPinning calls; two starts need two ends before any handle is
		/// released.
		/// </summary>
		public static int pinningState = 0;

		public static void StartPinning()
		{
			if(!_loadedDebugOptions)
			{
				LoadDebugOptions();
			}

			pinningState++;
		}


		public static void PinObject (object o)
		{
			// Outside a pinning span the call is ignored, so nothing is pinned and nothing needs
			// freeing later.
			if(pinningState <= 0) return ;
			if(o != null && !pins.ContainsKey(o))
			{
				GCHandle gch = GCHandle.Alloc(o, GCHandleType.Pinned);
				pins.Add(o, gch);
			}
		}
	
		public static void EndPinning()
		{
			pinningState--;
				
			// Only the outermost EndPinning frees handles, and a count that drops below zero is
			// reset to 0. Example: Start, Start, End leaves 1 and keeps the pins; the next End
			// reaches 0, frees every handle and clears the table.
			if(pinningState<=0)
			{
				foreach(GCHandle g in pins.Values)
				{
					g.Free();
				}			
			
				pinningState = 0;
				pins.Clear();
			}
		}

		private static bool _turnedOn = false;
		public static bool turnedOn
		{
			set
			{
				_turnedOn = value;
			}
			get
			{
				return _turnedOn;
			}
		}
	

		public static void  SaveData_ToCDrive ()
		{
			string monitorData = ConvertDataToString();

			// The file name carries the current time, and with append set to true a file of the
			// same name is added to rather than overwritten.
			StreamWriter sw = new StreamWriter("c:\\monitorData_" + DateTime.Now.ToString("MMM_dd_yyyy_hhmmss") + ".txt", true);
			sw.Write("\r\n\r\nOpenGl data: \r\n" + "tick time: " + DateTime.Now.Ticks.ToString());
			sw.Write("\r\nmonitor item count: " + Monitor.data.Count.ToString() + "\r\n");
			sw.Write(monitorData);
			sw.Close();
		}

		public static void  ClearData ()
		{
			// Replaces the list instead of emptying it, so any reference to the old list still
			// sees its items.
			data = new System.Collections.ArrayList();
		}

		public static void LogEntry(GLMethods method, params object[] args)
		{
			// Method entries are dropped while monitoring is off; the string overload below
			// records whatever the setting.
			if(!turnedOn) return ;

			MonitorItem mi = new MonitorItem(method, args);
			data.Add(mi);
		}
	
		public static void LogEntry (string comment)
		{
			MonitorItem mi = new MonitorItem(comment);
			data.Add(mi);
		}


		public static string ConvertDataToString()
		{
			StringBuilder sb = new StringBuilder("");
			foreach(MonitorItem mi in data)
			{
				if(mi.method == GLMethods.notAMethod)
				{
					sb.Append(mi.comment);
					sb.Append("\r\n");
				}
				else
				{	
					// Method entries write only the name and tick count, e.g. "gluProject:" then
					// three tabs then the ticks; the stored arguments are not written.
					sb.Append(mi.method.ToString());
					sb.Append(":");
					sb.Append("\t\t\t");
					sb.Append(mi.time.Ticks);
					sb.Append("\r\n");
				}
			}

			return sb.ToString();
		}
		



	}//	end class Monitor





}
