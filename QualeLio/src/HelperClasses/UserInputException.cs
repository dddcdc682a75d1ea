/*
 * An Exception subclass that carries a message and, through its second constructor, also keeps a
 * web UI Control.
 */
using System;
using System.Web;
using System.Web.UI;

namespace QualeLio.HelperClasses
{
	public class UserInputException : Exception
	{
		private Control m_control;

		public UserInputException(string message) : base(message)
		{
		}

		public UserInputException(Control control, string message) : base(message)
		{
			m_control = control;
		}
	}
}
