namespace GLExtras
{
	/// <summary>
	/// Empty holder class; it declares no members beyond the default constructor.
	/// </summary>
	public class Extras
	{
		public Extras()
		{}

	}// end class Extras

}	// end namespace
