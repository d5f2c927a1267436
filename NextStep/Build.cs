namespace NextStep
{
	/// <summary>
	/// The build number of this release. It is the last part of the document version
	/// ("1.5.0." + Version) that is written into every saved file and sent to the license server.
	/// </summary>
	public static class Build
	{
		public const string Version = "1";
	}
}
