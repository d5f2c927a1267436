/*
 * One log entry: either a GL method with its arguments or a comment tagged notAMethod, each
 * stamped with the local time it was created.
 */
using System;
using Microsoft.Win32;

namespace GLExtras.GLMonitor
{
	public class MonitorItem
	{
		public GLMethods method;
		public DateTime time;
		public object[] args;
		public string comment;


		public MonitorItem(GLMethods method, object[] args)
		{
			this.method = method;
			this.time = DateTime.Now;
			this.args = args;
		}

		public MonitorItem(string comment)
		{
			this.method = GLMethods.notAMethod;
			this.time = DateTime.Now;
			this.comment = comment;
		}

	}

}
