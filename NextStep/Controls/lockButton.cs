/*
 * A small user control wrapping one flat image button that shows image 0 while unlocked and image
 * 1 while locked; each click flips the image and the _lock flag together, then raises
 * LockButtonClick, while lockStatus sets both without raising it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NextStep.Controls
{
	/// <summary>
	/// Summary description for LockButton.
	/// </summary>
	public class LockButton : System.Windows.Forms.UserControl
	{
		public System.Windows.Forms.Button btnLock;
		private System.Windows.Forms.ImageList imgLstUnlock;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public LockButton()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LockButton));
			this.btnLock = new System.Windows.Forms.Button();
			this.imgLstUnlock = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// btnLock
			// 
			this.btnLock.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnLock.ForeColor = System.Drawing.SystemColors.Control;
			this.btnLock.ImageIndex = 0;
			this.btnLock.ImageList = this.imgLstUnlock;
			this.btnLock.Location = new System.Drawing.Point(0, 0);
			this.btnLock.Name = "btnLock";
			this.btnLock.Size = new System.Drawing.Size(20, 20);
			this.btnLock.TabIndex = 0;
			this.btnLock.Click += new System.EventHandler(this.btnLock_Click);
			// 
			// imgLstUnlock
			// 
			this.imgLstUnlock.ImageSize = new System.Drawing.Size(16, 16);
			this.imgLstUnlock.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgLstUnlock.ImageStream")));
			this.imgLstUnlock.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// LockButton
			// 
			this.Controls.Add(this.btnLock);
			this.Name = "LockButton";
			this.Size = new System.Drawing.Size(24, 24);
			this.ResumeLayout(false);

		}
		#endregion

        
		public event System.EventHandler LockButtonClick;

		bool _lock=false;

		public void btnLock_Click(Object sender, System.EventArgs e)
		{
			// The shown image index, not _lock, decides the new state, so the two must stay
			// matched.
			if(btnLock.ImageIndex ==0)
			{
				btnLock.ImageIndex =1;
				_lock = true;

			}
			else
			{
				btnLock.ImageIndex=0;
				_lock=false;
			}
			// Sender is passed through from the button's Click, so subscribers see the inner
			// button rather than this control.
			if(LockButtonClick != null)
				LockButtonClick(sender,e);
		}

		public Button innerButton{get{return btnLock;}}
		public Image lockImage{get{return imgLstUnlock.Images[1];}}		
		public bool lockStatus{get{return _lock;}set{_lock=value; if (_lock)btnLock.ImageIndex =1; else btnLock.ImageIndex =0;}}
		public object Tag {get{return btnLock.Tag;} set{btnLock.Tag = value;}}
	}
}
