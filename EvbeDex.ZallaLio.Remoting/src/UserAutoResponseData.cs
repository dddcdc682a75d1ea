using System;

namespace EvbeDex.ZallaLio.Remoting
{
	/// <summary>
	/// Represents a user's auto response settings.
	/// </summary>
	[Serializable]
	public class UserAutoResponseData
	{
		/// <summary>
		/// Determines whether or not the auto response is enabled.
		/// </summary>
		protected bool _Enabled = false;
		/// <summary>
		/// Determines whether or not to only send an auto responsed when a message is sent directly to this email address.
		/// </summary>
		public bool autoRespondOnDirectMailOnly = false;
		/// <summary>
		/// Determines whether or not the auto response body is html, or plain text.
		/// </summary>
		protected bool _IsHTML = true;
		/// <summary>
		/// The subject to use when forming an auto respond message back.
		/// </summary>
		protected string _Subject = string.Empty;
		/// <summary>
		/// The body to use when forming an auto respond message back.
		/// </summary>
		protected string _Body = string.Empty;
		/// <summary>
		/// This determines how strict to follow when replying. While direct mail the message must be addressed directly to this user. Conditional means that the addressee can be To, Cc, or within a message header when established mailing lists.
		/// </summary>
		protected AutoResponseRestrictionType _Restriction = AutoResponseRestrictionType.OncePerDayPerSender;

		/// <summary>
		/// Constructor with enabled, subject, body, and ishtml.
		/// </summary>
		/// <param name="enabled">Determines whether or not the auto response is enabled.</param>
		/// <param name="subject">The subject to use when forming an auto respond message back.</param>
		/// <param name="body">The body to use when forming an auto respond message back.</param>
		/// <param name="ishtml">Determines whether or not the auto response body is html, or plain text.</param>
		public UserAutoResponseData(bool enabled, string subject, string body, bool ishtml)
		{
			// This overload always sets OncePerDayPerSender; use the other overload to choose a
			// different restriction.
			_Restriction = AutoResponseRestrictionType.OncePerDayPerSender;
			_Enabled = enabled;
			_Subject = subject;
			_Body = body;
			_IsHTML = ishtml;
		}

		/// <summary>
		/// Constructor with enabled, subject, body, ishtml, and restriction.
		/// </summary>
		/// <param name="enabled">Determines whether or not the auto response is enabled.</param>
		/// <param name="subject">The subject to use when forming an auto respond message back.</param>
		/// <param name="body">The body to use when forming an auto respond message back.</param>
		/// <param name="ishtml">Determines whether or not the auto response body is html, or plain text.</param>
		/// <param name="restriciton">This determines how strict to follow when replying. While direct mail the message must be addressed directly to this user. Conditional means that the addressee can be To, Cc, or within a message header when established mailing lists.</param>
		public UserAutoResponseData(bool enabled, string subject, string body, bool ishtml, AutoResponseRestrictionType restriciton)
		{
			// The restriction is stored as given, and nothing checks subject or body for null.
			_Restriction = restriciton;
			_Enabled = enabled;
			_Subject = subject;
			_Body = body;
			_IsHTML = ishtml;
		}


		/// <summary>
		/// Determines whether or not the auto response body is html, or plain text.
		/// </summary>
		public bool IsHTML
		{
			get
			{
				return _IsHTML;
			}
			set
			{
				_IsHTML = value;
			}
		}

		/// <summary>
		/// Determines whether or not the auto response is enabled.
		/// </summary>
		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				_Enabled = value;
			}
		}

		/// <summary>
		/// The subject to use when forming an auto respond message back.
		/// </summary>
		public string Subject
		{
			get
			{
				return _Subject;
			}
			set
			{
				_Subject = value;
			}
		}

		/// <summary>
		/// The body to use when forming an auto respond message back.
		/// </summary>
		public string Body
		{
			get
			{
				return _Body;
			}
			set
			{
				_Body = value;
			}
		}

		/// <summary>
		/// This determines how strict to follow when replying. While direct mail the message must be addressed directly to this user. Conditional means that the addressee can be To, Cc, or within a message header when established mailing lists.
		/// </summary>
		public AutoResponseRestrictionType Restriction
		{
			get
			{
				return _Restriction;
			}
			set
			{
				_Restriction = value;
			}
		}
	}
}
