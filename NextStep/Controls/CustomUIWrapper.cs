namespace NextStep.Controls
{
    /// <summary>
    /// Summary description for CustomUIWrapper.
    /// this class is used to wrap user controls via a reflective approach without 
    /// reentrance of modification to the controls of the related class objects
    /// </summary>
    public class CustomUIWrapper : System.Windows.Forms.Control
    {
        /// <summary>
        /// The visible flag lives only in this wrapper and is never applied to the wrapped controls
        /// or to this control's own Visible.
        /// </summary>
        UIControlWrapper _uiControl;
        public CustomUIWrapper(params System.Windows.Forms.Control[] controls)
        {
            _uiControl = new UIControlWrapper(controls);
        }
        /// <summary>
        /// Lower-case name, so this is a separate member from Control.Visible and does not hide or
        /// show anything on screen.
        /// </summary>
        public bool visible
        {
            get
            {
                return _uiControl.visible;
            }
            set
            {
                _uiControl.visible = value;
            }
        }
    }
}
