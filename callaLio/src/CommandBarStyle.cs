namespace callaLio
{
	/// <summary>
	/// What a CommandBar is used for. ToolBar: buttons with images; the main tool bar also
	/// watches the keyboard and the mouse of its window. LinkBar: favorites, takes dropped files.
	/// FilterBar: one checked button among several.
	/// </summary>
	public enum CommandBarStyle
	{
		ToolBar, LinkBar, FilterBar,
	};
}
