/*
 * Four list kinds with fixed integer values counted from zero.
 */
using System.Web;

namespace QualeLio.HelperClasses
{
	public enum ListTypes
	{
		ListSubscribers	= 0,
		DigestSubscribers	= 1,
		PosterList		= 2,
		KillList		= 3
	}
}
