using NextStep;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// How attributes read from a file or another document are prepared for parsing; passed to
	/// prepareToParse as its state character. Older files have no stored expression forms, so their
	/// forms are analyzed (relaxed); newer files keep the stored forms (strict); the bounds of an
	/// object placed into a document take their default forms there.
	/// </summary>
	public struct DefinitionForParserScope
	{
		public static readonly DefinitionForParserScope RELAXED_PARSING = new DefinitionForParserScope(Constants_DI.UseAnalyzedExpressionForm);
		public static readonly DefinitionForParserScope STRICT_PARSING = new DefinitionForParserScope(Constants_DI.ForceExpressionForm);
		public static readonly DefinitionForParserScope BOUNDS_PARSING = new DefinitionForParserScope(Constants_DI.UseDefaultExpressionForm);
		private readonly char _state;

		private DefinitionForParserScope(char state) { _state = state; }

		public static implicit operator int(DefinitionForParserScope scope) { return scope._state; }
	}
}
