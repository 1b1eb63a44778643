namespace fub
{
    /// <summary>
    /// Represents what type of user specfied icon will be attached to a Tab.
    /// </summary>
    public enum TabIconType
    {
        /// <summary>
        /// Standard document icon.
        /// </summary>
        Normal,

        /// <summary>
        /// Web site's favorite icon, or the standard document icon
        /// if the website has none.
        /// </summary>
        Favicon,

        /// <summary>
        /// Thumbnail of a website's content.
        /// </summary>
        Thumbnail
    }
}
