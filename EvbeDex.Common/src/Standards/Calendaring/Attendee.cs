using System;

namespace EvbeDex.Standards.Calendaring
{
	/// <summary>
	/// An ATTENDEE or ORGANIZER: the MAILTO address with its name, role and reply.
	/// </summary>
	[Serializable]
	public class Attendee
	{
		public string CommonName = "";
		public RoleTypes Role = RoleTypes.RequiredParticipant;
		/// <summary>
		/// The address as written, usually "MAILTO:someone@example.com".
		/// </summary>
		public string Address = "";
		public string ParticipationStatus = "NEEDS-ACTION";
		public bool RSVP = false;

		public Attendee()
		{
		}

		public Attendee(string commonName, RoleTypes role, string address)
		{
			CommonName = commonName;
			Role = role;
			Address = address;
		}

		internal static string RoleName(RoleTypes r)
		{
			switch (r)
			{
				case RoleTypes.OptionalParticipant: return "OPT-PARTICIPANT";
				case RoleTypes.NonParticipant: return "NON-PARTICIPANT";
				case RoleTypes.Chair: return "CHAIR";
				default: return "REQ-PARTICIPANT";
			}
		}

		internal static RoleTypes ParseRole(string s)
		{
			switch ((s ?? "").ToUpperInvariant())
			{
				case "OPT-PARTICIPANT": return RoleTypes.OptionalParticipant;
				case "NON-PARTICIPANT": return RoleTypes.NonParticipant;
				case "CHAIR": return RoleTypes.Chair;
				default: return RoleTypes.RequiredParticipant;
			}
		}
	}
}
