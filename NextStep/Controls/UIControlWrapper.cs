using System.Windows.Forms;

namespace NextStep.Controls
{
    /// <summary>
    /// summary:   
    ///    the class can do simple wrapping to a UI object, and export it as a simple UI control  
    /// </summary>
    public class UIControlWrapper
    {
        /// <summary>
        /// The array is the one passed in, not a copy.
        /// </summary>
        Control [] _controls;
        /// <summary>
        /// Starts true; the flag is only stored and has no effect on the controls.
        /// </summary>
        bool _visible;
        public UIControlWrapper(params Control[] controls)
        {
            _visible = true;
            _controls = controls;
        }
        public Control[] controls{ get{return _controls;} }
        public bool visible
        {
            get{ return _visible; }
            set{ _visible = value;}
        }
    }
}
