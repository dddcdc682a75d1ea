/*
 * Holds a mailbox's forwarding addresses, whether to delete a message after forwarding, and a spam
 * forward option.
 */
using System;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.Remoting
{
	[Serializable()]
	public class MailboxForwardList
	{
		public string spamForwardOption = "medium";

		private string[] _ForwardList = new string[0];
		protected bool _DeleteOnForward = true;

		public MailboxForwardList(string[] forwardList, bool DeleteOnForward, string spamForwardOption)
		{
			// The array is stored, not copied, so later changes to the caller's array show through
			// ForwardList.
			this._ForwardList = forwardList;
			this.DeleteOnForward = DeleteOnForward;
			this.spamForwardOption = spamForwardOption;
		}
		
		
		
		/// <summary>
		/// Leaves DeleteOnForward true and spamForwardOption "medium", the field defaults.
		/// </summary>
		public MailboxForwardList(string[] forwardList)
		{
			this._ForwardList = forwardList;
		}

		public string[] ForwardList
		{
			set
			{
				_ForwardList = value;
			} // end set
			get
			{
				return _ForwardList;
			} // end get
		} // end property

		public bool DeleteOnForward
		{
			set
			{
				_DeleteOnForward = value;
			} // end set
			get
			{
				return _DeleteOnForward;
			} // end get
		} // end property
	} // end MailboxForwardList
}
