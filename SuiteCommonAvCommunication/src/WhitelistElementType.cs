namespace Suite.Common.Av.Communication
{
	/// <summary>
	/// Used by whitelist to determine type of item in it.
	/// </summary>
	public enum WhitelistElementType
	{
		/// <summary>
		/// Item in whitelist is a folder.
		/// </summary>
		Folder = 0,
		/// <summary>
		/// Item in whitelist is a file.
		/// </summary>
		File = 1,
		/// <summary>
		/// Item in whitelist is a file extension.
		/// </summary>
		Extension = 2,
		/// <summary>
		/// Item in whitelist is a web link.
		/// </summary>
		Weblink = 3
	}
}
