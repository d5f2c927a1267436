/*
 * Presents a toolbar button through a Button-typed object: Tag, pushed state, tooltip, image index
 * and enabled flag read and write straight through to the wrapped ToolBarButton, and toolbar
 * clicks on that button are re-raised as toolButtonClick.
 */
using System;
using System.Windows.Forms;
using System.Runtime .InteropServices;

namespace NextStep.Controls
{	
	/// <summary>
	/// Summary description for MWToolBarButton.
	/// </summary>
	
	public class MWToolBarButton : Button
	{	
		public delegate void ToolBarButtonClickEventHandler(object sender, System.EventArgs e);
		public event ToolBarButtonClickEventHandler toolButtonClick;

		protected ToolBarButton _toolBarButton;
		
		public MWToolBarButton(ToolBarButton toolBarButton)
		{
			_toolBarButton = toolBarButton;

			// Parent must already be set here, since the handler goes on the owning toolbar, which
			// raises one ButtonClick for all its buttons.
			_toolBarButton.Parent.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.Parent_ButtonClick);

		}
		
		public ToolBarButton toolBarButton{get{return _toolBarButton;}}

		public object Tag  
		{
			get {return _toolBarButton.Tag;}
			set{ _toolBarButton.Tag = value;}
		}
		public bool isPressed {get{return _toolBarButton.Pushed;} set{_toolBarButton.Pushed = value;}}
		public string ToolTipText
		{
			get{return _toolBarButton.ToolTipText;}			
			set{_toolBarButton.ToolTipText = value;}
		}
		public int ImageIndex
		{
			get{return _toolBarButton.ImageIndex;}
			set{_toolBarButton.ImageIndex = value;}
		}
		public bool Enabled
		{get{return _toolBarButton.Enabled;}
			set{_toolBarButton.Enabled = value;}
		}
		private void Parent_ButtonClick(System.Object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e )
		{
			// Forward only clicks on this wrapped button, passing the toolbar's event args through
			// unchanged.
			if(e.Button == (this._toolBarButton))
				if(toolButtonClick !=null)
				{
					toolButtonClick(this, e);	
				}
		}
		
	}

}
