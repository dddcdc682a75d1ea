using System;

namespace EvbeDex.ZallaLio.MailStore
{
	/// <summary>
	/// Importance of a log line. A Log writes a line whose level is at least the log's own level:
	/// 1000 writes exceptions only, 100 normal traffic, -1000 everything (the settings' three choices).
	/// </summary>
	public enum LogLevels
	{
		// exceptions and errors
		None = 1000,
		Exceptions = 1000,
		exceptions = 1000,
		Exception = 1000,
		Error = 1000,
		error = 1000,
		Critical = 1000,
		CriticalError = 1000,
		Fatal = 1000,
		Severe = 1000,
		LowLevelError = 1000,
		Basic = 1000,
		SoftwareOperation = 1000,

		// normal traffic
		Normal = 100,
		normal = 100,
		Standard = 100,
		Information = 100,
		Login = 100,
		forensic = 100,
		All = 100,
		IMAPPOP3_Connections = 100,
		remoteDelivery = 100,
		Support = 100,
		Spam = 100,

		// detailed
		Verbose = 0,
		verbose = 0,
		Optional = 0,
		Unspecified = 0,
		logTransactions = 0,
		noRedLineUpdate = 0,
		Sensitive = 0,
		Debug = -100,
		Debug1 = -100,
		Debug2 = -200,
		DebugMore = -200,
		DetailedDebug = -200,
	}
}
