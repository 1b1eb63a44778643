namespace callaLio
{
	/// <summary>
	/// Item style enum.
	/// </summary>
	public enum CommandBarItemStyle
	{
		/// <summary>
		/// Numbering starts at 1, so a default (zero) value matches no named style.
		/// </summary>
		Command = 1, Separator, DropDown, DropDownButton, SplitButton,
	};
}
