namespace EvbeDex.Licensing
{
	/// <summary>
	/// The functionality levels a licence grants, as the numbers the settings keep.
	/// </summary>
	public class FunctionalityType
	{
		public const int Free = 0;
		public const int Pro = 1;
		public const int Enterprise = 2;
	}
}
