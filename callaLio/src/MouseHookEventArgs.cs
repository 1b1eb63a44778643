using System.Windows.Forms;

namespace callaLio
{
	/// <summary>
	/// A mouse message of the bar's window, handed to CommandBar.MouseHook before it is dispatched.
	/// </summary>
	public class MouseHookEventArgs
	{
		/// <summary>
		/// The message; a handler may change it.
		/// </summary>
		public Message msg;
		/// <summary>
		/// True when the message was already handled elsewhere.
		/// </summary>
		public bool captured;
		/// <summary>
		/// Set true by the handler to swallow the message.
		/// </summary>
		public bool hooked;

		public MouseHookEventArgs(Message msg)
		{
			this.msg = msg;
		}
	}
}
