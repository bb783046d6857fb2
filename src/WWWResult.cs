namespace SRPG
{
	/// <summary>
	/// Wraps a response text that cannot be replaced after construction.
	/// </summary>
	public class WWWResult
	{
		public readonly string text;

		public WWWResult(string text)
		{
			this.text = text;
		}
	}
}
