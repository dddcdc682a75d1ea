namespace EvbeDex.Common
{
	/// <summary>
	/// A pool of worker threads of a fixed largest size.
	/// </summary>
	public class ThreadPool
	{
		private readonly int maxThreads;

		public ThreadPool(int maxThreads)
		{
			this.maxThreads = maxThreads;
		}
	}
}
