/*
 * Names four comparison modes numbered 0 to 3; because of the member Equals,
 * KillListCompareType.Equals names that value rather than a method.
 */
namespace EvbeDex.ZallaLio.Remoting
{
	public enum KillListCompareType{BeginsWith, EndsWith, Equals, WildCard}
}
