// work around shdocvw.shellfavoritesnamespace to not crush vshost.

namespace AxSHDocVw {
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	
	
	/// <summary>
	///The AxShellFavoritesNameSpace class wraps ShellFavoritesNameSpace ActiveX category.
	///                This category contains COM objects that implement the IShellFavoritesNameSpace interface.
	/// </summary>
	[DesignTimeVisible(true), DefaultProperty("Name"),
		System.Windows.Forms.AxHost.ClsidAttribute("{55136805-B2DE-11D1-B9F2-00A0C98BC547}")]
	public class AxShellFavoritesNameSpace : System.Windows.Forms.AxHost {
		/// <summary>
		/// COM interface of the hosted control, set by AttachInterfaces; CreateSink hands it to the
		/// connection point, so it depends on this having been set first.
		/// </summary>
		private SHDocVw.IShellFavoritesNameSpace ocx;
		
		/// <summary>
		/// Sink that receives the control's COM event callbacks and forwards the selection change
		/// to this wrapper.
		/// </summary>
		private ShellFavoritesNameSpaceEventMulticaster eventMulticaster;
		
		/// <summary>
		/// Holds the connection made in CreateSink between the control and the sink.
		/// </summary>
		private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
		
		/// <summary>
		/// Backing delegate for FavoritesSelectionChange; null while nobody is subscribed.
		/// </summary>
		event DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEventHandler onFavoritesSelectionChange;
		
		/// <summary>
		/// AxHost creates the ActiveX control from this CLSID, the same one given in the
		/// ClsidAttribute.
		/// </summary>
		public AxShellFavoritesNameSpace() : 
				base("55136805-B2DE-11D1-B9F2-00A0C98BC547") {
		}

		/// <summary>
		///Creates the sink used to listen for events from the ActiveX
		/// control
		/// </summary>
		protected override void CreateSink() {
			// Any exception here is dropped, so the control still loads but no selection changes
			// reach FavoritesSelectionChange.
			try {
				eventMulticaster = new ShellFavoritesNameSpaceEventMulticaster(this);
				// Connects the sink to the control's DShellNameSpaceEvents source interface, which
				// the sink class implements.
				cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(ocx, eventMulticaster, typeof(SHDocVw.DShellNameSpaceEvents));
			} catch (System.Exception) {
				/* elide */
			}
		}

		/// <summary>
		///Attaches this control to the ActiveX control instance
		/// </summary>
		protected override void AttachInterfaces() {
			// If the control does not expose IShellFavoritesNameSpace, the cast throws and ocx
			// stays null.
			try {
				ocx = ((SHDocVw.IShellFavoritesNameSpace)(this.GetOcx()));
			} catch (System.Exception) {
				/* elide */
			}
		}

		public event DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEventHandler FavoritesSelectionChange {
			add {
				this.onFavoritesSelectionChange = (DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEventHandler)System.Delegate.Combine(this.onFavoritesSelectionChange, value);
			}
			remove {
				this.onFavoritesSelectionChange = (DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEventHandler)System.Delegate.Remove(this.onFavoritesSelectionChange, value);
			}
		}
		
		/// <summary>
		/// Called by the sink for each selection change; with no subscribers the notification is
		/// dropped.
		/// </summary>
		internal void RaiseOnFavoritesSelectionChange(object sender, DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent e) {
			if ((this.onFavoritesSelectionChange != null)) {
				this.onFavoritesSelectionChange(sender, e);
			}
		}
	}
	
	
	/// <summary>
	///Handles logic for listening to events for the AxShellFavoritesNameSpace
	///
	///control. You should not call the methods in this class directly.
	/// </summary>
	public class ShellFavoritesNameSpaceEventMulticaster : SHDocVw.DShellNameSpaceEvents {
		
		/// <summary>
		/// The wrapper whose FavoritesSelectionChange event this sink raises.
		/// </summary>
		private AxShellFavoritesNameSpace parent;
		
		public ShellFavoritesNameSpaceEventMulticaster(AxShellFavoritesNameSpace parent) {
			this.parent = parent;
		}
		
		/// <summary>
		/// The remaining callbacks are required by DShellNameSpaceEvents and do nothing.
		/// </summary>
		public virtual void DoubleClick() {
		}

		/// <summary>
		/// Packs the seven COM arguments unchanged into one event object and raises it with the
		/// wrapper control, not this sink, as sender.
		/// </summary>
		public virtual void FavoritesSelectionChange(int cItems, int hItem, string strName, string strUrl, int cVisits, 
				string strDate, int fAvailableOffline) {
			DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent e = new DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent(cItems, hItem, strName, strUrl, cVisits, strDate, fAvailableOffline);
			this.parent.RaiseOnFavoritesSelectionChange(this.parent, e);
		}

		public virtual void Initialized() {
		}

		public virtual void SelectionChange() {
		}
	}
	
	public delegate void DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEventHandler(object sender, DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent e);

	/// <summary>
	/// Plain holder for the arguments of one selection change, stored exactly as the sink received
	/// them.
	/// </summary>
	public class DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent {
		
		public int cItems;
		
		public int hItem;
		
		public string strName;
		
		public string strUrl;
		
		public int cVisits;
		
		public string strDate;

		public int fAvailableOffline;
		
		public DShellFavoritesNameSpaceEvents_FavoritesSelectionChangeEvent(int cItems, int hItem, string strName, 
				string strUrl, int cVisits, string strDate, int fAvailableOffline) {
			this.cItems = cItems;
			this.hItem = hItem;
			this.strName = strName;
			this.strUrl = strUrl;
			this.cVisits = cVisits;
			this.strDate = strDate;
			this.fAvailableOffline = fAvailableOffline;
		}
	}
}
