/*
 * Declares one event handler delegate type.
 */
namespace AxSHDocVw
{
    #region Delegates
    using System;
    using System.Runtime.Versioning;
    /// <summary>
    /// Handlers receive the raising object and a plain EventArgs.
    /// </summary>
    public delegate void DWebBrowserEvents2_WindowSetXXXEventHandler(object sender, System.EventArgs e);
    #endregion New Delegates
}
