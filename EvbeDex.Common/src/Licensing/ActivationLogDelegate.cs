namespace EvbeDex.Licensing
{
	/// <summary>
	/// Receives the text of each licensing operation for the activation log.
	/// </summary>
	public delegate void ActivationLogDelegate(string operationLog);
}
