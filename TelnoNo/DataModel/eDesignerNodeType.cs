namespace TelnoNo.DataModel
{
	/// <summary>
	/// Types of the helper nodes a graphic hangs under itself (initAsType). The graphic's own
	/// children use 0 to 2 and the negative codes -2 to -4; the text node that carries the graphic's
	/// name in 3D views takes the next free negative code.
	/// </summary>
	public enum eDesignerNodeType
	{
		DIDesignerTextType = -5
	}
}
