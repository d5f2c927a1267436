namespace TelnoNo.DataModel
{
	/// <summary>
	/// Identifier codes passed as ints to the model's initializers.
	/// </summary>
	public static class Enums
	{
		/// <summary>
		/// Which point of a block a ThreeDPoint stands for, as its identifier: the block keeps its
		/// origin as point 1, its extent as 2 and its center as 3.
		/// </summary>
		public static class ePointFrom
		{
			public const int ePointCenter = 3;
		}
	}
}
