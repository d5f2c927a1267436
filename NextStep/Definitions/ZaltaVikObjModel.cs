/*
 * Holds shared value types for rendering and geometry, plus a transaction wrapper that can hold
 * back query outcomes from its delegate. DelayedTransaction receives queryAborted,
 * queryFailedWithReason: or queryCompletedWithBody:. While a delay is required it records the
 * outcome in _queryState and the pending fields; otherwise it forwards the outcome straight to the
 * delegate. Turning the delay off through setDelayRequired replays the recorded outcome and
 * returns to idle. initWithDelegate must run first, since it sets the delay flag and stores the
 * delegate that every forward uses.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace NextStep.Definitions
{
	public class IgnoreSpecialException : Exception
	{
		public IgnoreSpecialException(string reason) : base(reason)
		{
		}
	}

	public struct RenderSettings
	{
		public float featureSize;
		public float[] featureColor;
		public float[] fillColor;
		
		/// <summary>
		/// The argument is ignored. Any value allocates both four-element color arrays so that copy
		/// and callers can index them; the default struct leaves them null.
		/// </summary>
		public RenderSettings(bool passAnythingHereToAutoInitValues)
		{
			featureSize  = 0;
			featureColor = new float[4];
			fillColor    = new float[4];
		}
		
		/// <summary>
		/// Clones both arrays so the returned settings can change without altering this instance.
		/// The arrays must be non-null, as they are after the bool constructor.
		/// </summary>
		public RenderSettings copy()
		{
			RenderSettings temp;
			
			temp.featureSize  = this.featureSize;
			temp.featureColor = (float[])this.featureColor.Clone();
			temp.fillColor    = (float[])this.fillColor.Clone();
			
			return temp;
		}
	}

	public struct __openGLData
	{
		public float[] projection;
		public float[] eyeDirection;
		public float[] eyeUp;
		public float[] eyeLocation;
		
		/// <summary>
		/// The argument is ignored. It allocates sixteen entries for the projection and three for
		/// each eye vector.
		/// </summary>
		public __openGLData(bool passAnythingHereToInitValues)
		{
			projection  = new float[16];
			eyeDirection= new float[3];
			eyeUp       = new float[3];
			eyeLocation = new float[3];
		}
	}
	
	public struct RenderingFlags
	{
		public float alpha;
		public bool onlyRotationInvariant;
		public bool onlyResizeHandles;
		public bool onlyOpaque;
		public bool dimensions;
		public bool selected;
		public bool visible;
		public bool hitTest;
		public bool names;
		
		public RenderingFlags(float xalpha,
						bool xonlyRotationInvariant,
						bool xonlyResizeHandles,
		                bool xonlyOpaque,
						bool xdimensions,
						bool xselected,
						bool xvisible,
						bool xhitTest,
						bool xnames)
		{
			alpha                = xalpha;
			onlyRotationInvariant= xonlyRotationInvariant;
			onlyResizeHandles    = xonlyResizeHandles;
			onlyOpaque           = xonlyOpaque;
			dimensions           = xdimensions;
			selected             = xselected;
			visible              = xvisible;
			hitTest              = xhitTest;
			names                = xnames;
		}
	}
	
	public struct PropagatingFlags
	{
		public bool authoredAttributes; // propogating authored headsdowns
		public bool recursively;        // propogating down to all subclasses
		public bool followers;          // propogating down to all follower elements (of elements), does not affect groups
		public bool groups;             // propogating down to groups (where appropriate, eg elements of groups)
		
		public PropagatingFlags(bool bauthoredAttributes,
						  bool brecursively,
						  bool bfollowers,
						  bool bgroups)
		{
			authoredAttributes = bauthoredAttributes;
			recursively        = brecursively;
			followers          = bfollowers;
			groups             = bgroups;
		}
	}
	
	public class ContextPointer
	{
		public TelnoNo.DataModel.IDesignerRenderingProtocol view;
		public NextStep.NSObject                                    thing;
 
		public ContextPointer(TelnoNo.DataModel.IDesignerRenderingProtocol view_, NextStep.NSObject thing_)
		{
			view  = view_;
			thing = thing_;
		}
	}
	
	public struct DPPoint
	{
		public double x;
		public double y;
		
		public override string ToString()
		{
			return string.Format("[x: {0}, y: {1}]", x, y);
		}
	}

	public struct DPSize
	{
		public double width;
		public double height;
		
		public override string ToString()
		{
			return string.Format("[width: {0}, height: {1}]", width, height);
		}
	}
	
	public struct DPRect
	{
		public DPPoint origin;
		public DPSize size;
		
		public override string ToString()
		{
			return string.Format("[origin: {0} size: {1}]", origin, size);
		}
	}
}



namespace TelnoNo.DataModel
{
	public class DelayedTransaction : NSObject
	{
		/// <summary>
		/// While true, incoming outcomes are stored rather than delivered.
		/// </summary>
		protected bool _delayRequired;
		protected NSString _pendingString;
		protected NSData    _pendingData;
		protected NSObject  _delegate;
		/// <summary>
		/// Names the outcome waiting for delivery, if any. Only one state is kept, so a later
		/// stored outcome overwrites it.
		/// </summary>
		protected queryState _queryState;
		
		/// <summary>
		/// Starts with the delay required and nothing pending, so outcomes that arrive before
		/// setDelayRequired(false) are held.
		/// </summary>
		public virtual NSObject initWithDelegate(NSObject delegate_)
		{
			if (this.init() != null)
			{
				_delayRequired = true;
				_queryState    = queryState.DT_Idle;
				_pendingData   = null;
				_pendingString = null;
				_delegate      = delegate_.retain();
			}
			
			return this;
		}
		
		public override void dealloc ()
		{
			base.dealloc ();
		}
		
		public void setIdle()
		{
			_queryState = queryState.DT_Idle;
		}
		
		public void setDelayRequired(bool delay)
		{
			// Replay happens only on a change from true to false; setting it to false again, or
			// setting it to true, delivers nothing. For example, with the delay on,
			// queryFailedWithReason(r) stores r. setDelayRequired(false) then calls
			// queryFailedWithReason: on the delegate with r, autoreleases r and goes idle.
			if (_delayRequired && (!delay))
				switch (_queryState)
			{
					case queryState.DT_Idle : 
						break;
					case queryState.DT_PendingQueryAborted : 
						_delegate.call(new NextStep.SEL("queryAborted"));
						_queryState = queryState.DT_Idle;
						setIdle();
						break;
					case queryState.DT_PendingFailedWithReason : 
						_delegate.call(new NextStep.SEL ("queryFailedWithReason:"), _pendingString);
						((NSObject)_pendingString).autorelease();
						_pendingString = null;
						setIdle();
						break;
					case queryState.DT_PendingCompleted : 
						_delegate.call(new NextStep.SEL("queryCompletedWithBody:"), _pendingData);
						((NSObject)_pendingData).autorelease();
						_pendingData = null;
						setIdle();
						break;
			}
			
			_delayRequired = delay;
		}
		
		public bool delayRequired()
		{
			return _delayRequired;
		}
		
		public void queryAborted()
		{
			if (_delayRequired)
				_queryState = queryState.DT_PendingQueryAborted;
			else
			{
				_delegate.call(new NextStep.SEL("queryAborted"));
				setIdle();
			}
		}
		
		public void queryFailedWithReason(NSString reason)
		{
			if (_delayRequired)
			{
				_queryState    = queryState.DT_PendingFailedWithReason;
				// The reason is retained so it lasts until replay, where the matching autorelease
				// balances it.
				_pendingString = (NSString)((NSObject)reason).retain();
			}
			else
			{
				_delegate.call(new NextStep.SEL("queryFailedWithReason:"), reason);
				setIdle();
			}
		}
		
		public void queryCompletedWithBody(NSData body)
		{
			if (_delayRequired)
			{
				_queryState  = queryState.DT_PendingCompleted;
				_pendingData = (NSData)((NSObject)body).retain();
			}
			else
			{
				_delegate.call(new NextStep.SEL("queryCompletedWithBody:"), body);
				setIdle();
			}
		}
	}
}
