namespace Brabenia.TimeCard.TerminalServer.Models.Terminal.Data
{
	/// <summary>
	/// Different types of available device
	/// </summary>
	public enum DeviceType
	{
		/// <summary>
		/// T3
		/// </summary>
		T3,
		/// <summary>
		/// T3-Light
		/// </summary>
		T3_LIGHT,
		/// <summary>
		/// T3 Accessbox
		/// </summary>
		T3Accessbox,
		/// <summary>
		/// TerminalApp
		/// </summary>
		TerminalApp,
	}
}
