namespace TcpServerLib.IMAP
{
	/// <summary>
	/// How STORE applies its flags: FLAGS replaces, +FLAGS adds, -FLAGS removes
	/// </summary>
	public enum FlagStoreType
	{
		Replace,
		Add,
		Remove
	}
}
