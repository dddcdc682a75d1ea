/*
 * Has one kind, Text, valued 0, so an unset NoteType field equals Text.
 */
namespace EvbeDex.ZallaLio.Remoting
{
	public enum NoteType 
	{
		Text
	}
}
