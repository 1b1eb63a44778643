/*
 * Wraps a browser window, its location and its document so that scripts on a page can call them as
 * plain objects. unsafeObjects builds one location wrapper first and hands it to window, so both
 * expose the same wrapper instead of the raw COM location. Most window members forward straight to
 * IHTMLWindow2, and the members in its IHTMLWindow3 section forward to a cast of that same COM
 * object. window.external returns a fresh externalEx rather than the host's own external object.
 * ElementsRect pairs an HTML element with a rectangle and holds both as given.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace fub {
    /// <summary>
    /// Holds an element and a rectangle side by side in public fields, with no check that the
    /// rectangle belongs to the element.
    /// </summary>
    public class ElementsRect {
        public fubhtml.IHTMLElement element;
        public fubhtml.IHTMLRect rect;

        public ElementsRect(fubhtml.IHTMLElement element, fubhtml.IHTMLRect rect) {
            this.element = element;
            this.rect = rect;
        }
    }

    // ページ上のスクリプトから呼びだすために必要なオブジェクト群
    public class unsafeObjects {
        /// <summary>
        /// Wrapper built in the constructor; its location property returns the same instance stored
        /// in the location field below.
        /// </summary>
        public window window;
        /// <summary>
        /// Kept as a plain object and not wrapped, so scripts reach the document's members
        /// directly.
        /// </summary>
        public object document;
        public location location;
        /// <summary>
        /// The location wrapper must exist before window is constructed, because window stores that
        /// instance and returns it from its own location property; reordering these two lines would
        /// pass null to window.
        /// </summary>
        public unsafeObjects(fubhtml.IHTMLWindow2 window, object document, fubhtml.IHTMLLocation location) {
            this.document = document;
            this.location = new location(location);
            this.window = new window(window, this.location);
        }
    }

    // IHTMLWindow2と互換
    public class window {
        /// <summary>
        /// COM window that nearly every member below forwards to; it is never replaced after
        /// construction.
        /// </summary>
        private fubhtml.IHTMLWindow2  _window       = null;
        /// <summary>
        /// Set with "as", so it is null when the COM object does not expose IHTMLWindow3; the
        /// IHTMLWindow3 members dereference it without a check and therefore need that interface.
        /// </summary>
        private fubhtml.IHTMLWindow3  _window3      = null;
        /// <summary>
        /// Shared with the owning unsafeObjects, so a script sees one location object from either
        /// path.
        /// </summary>
        private location              _location     = null;
        private externalEx            _externalObject = null;

        public window(fubhtml.IHTMLWindow2 window, location location) {
            _window = window;
            _window3 = _window as fubhtml.IHTMLWindow3;
            _location = location;
            // Each window gets its own externalEx, created once here and returned by every read of
            // external.
            _externalObject = new externalEx();
        }

        public fubhtml.HTMLImageElementFactory Image           { get                 { return _window.Image;              } }
        public fubhtml.HTMLOptionElementFactory Option         { get                 { return _window.Option;             } }
        public Object _newEnum                                 { get                 { return _window._newEnum;           } }
        public void alert(String message)                      { _window.alert(message);                                  }
        public void blur()                                     { _window.blur();                                          }
        public void clearInterval(int timerID)                 { _window.clearInterval(timerID);                          }
        public void clearTimeout(int timerID)                  { _window.clearTimeout(timerID);                           }
        public fubhtml.HTMLNavigator clientInformation         { get                 { return _window.clientInformation;  } }
        public void close()                                    { _window.close();                                         }
        public Boolean closed                                  { get                 { return _window.closed;             } }
        public Boolean confirm(String message)                 { return _window.confirm(message);                         }
        public String defaultStatus                            { get                 { return _window.defaultStatus;      } 
                                                                             set     {                  _window.defaultStatus = value; }}
		public fubhtml.IHTMLDocument2 document                 { get                 { return _window.document;           } }
		public fubhtml.IHTMLEventObj _event                    { get                 { return _window.@event;             } }
		public Object execScript(String code, String language) { return _window.execScript(code, language);              }
		/// <summary>
		/// Returns the externalEx built in the constructor, not _window.external, so scripts see
		/// the replacement object.
		/// </summary>
		public Object external                                 { get                 { return _externalObject;            } }
		public void focus()                                    { _window.focus();                                         }
		public fubhtml.FramesCollection frames                 { get                 { return _window.frames;             } }
		public fubhtml.HTMLHistory history                     { get                 { return _window.history;            } }
		/// <summary>
		/// The index is passed by reference, so any change the COM call makes to it is written back
		/// to the caller's variable.
		/// </summary>
		public Object item(ref Object pvarIndex)               { return _window.item(ref pvarIndex);                      }
		public int length                                      { get                 { return _window.length;             } }
		/// <summary>
		/// Returns the shared wrapper rather than _window.location, so location calls go through
		/// the location class.
		/// </summary>
		public location                  location              { get                 { return _location;                  } }
        public void moveBy(int x, int y) {}
        public void moveTo(int x, int y) {}
        public String name                                     { get                 { return _window.name;               } 
                                                                             set     {                  _window.name = value;     }}
		public void navigate(String url)                       { _window.navigate(url);                                   }
		public fubhtml.HTMLNavigator navigator                 { get                 { return _window.navigator;          } }
		public Object offscreenBuffering                       { get                 { return _window.offscreenBuffering; } 
                                                                             set     {                  _window.offscreenBuffering = value; } }
		public Object onbeforeunload                           { get                 { return _window.onbeforeunload;     } 
                                                                             set     {                  _window.onbeforeunload = value; } }
		public Object onblur                                   { get                 { return _window.onblur;             } 
                                                                             set     {                  _window.onblur = value; } }
		public Object onerror                                  { get                 { return _window.onerror;            } 
                                                                             set     {                  _window.onerror = value; } }
		public Object onfocus                                  { get                 { return _window.onfocus;            } 
                                                                             set     {                  _window.onfocus = value; } }
		public Object onhelp                                   { get                 { return _window.onhelp;             } 
                                                                             set     {                  _window.onhelp = value; } }
		public Object onload                                   { get                 { return _window.onload;             } 
                                                                             set     {                  _window.onload = value; } }
		public Object onresize                                 { get                 { return _window.onresize;           } 
                                                                             set     {                  _window.onresize = value; } }
		public Object onscroll                                 { get                 { return _window.onscroll;           } 
                                                                             set     {                  _window.onscroll = value; } }
		public Object onunload                                 { get                 { return _window.onunload;           } 
                                                                             set     {                  _window.onunload = value; } }
		/// <summary>
		/// Only a URL is taken from the caller; name and features are passed as null and the
		/// replace flag as true.
		/// </summary>
		public fubhtml.IHTMLWindow2 open(String url) {
            return _window.open(url, null, null, true);
		}
		public Object opener                                   { get                 { return _window.opener;             } 
                                                                            set      {                  _window.opener = value; } }
		public fubhtml.IHTMLWindow2 parent                     { get                 { return _window.parent;             } }
        /// <summary>
        /// Returns whatever the COM prompt gives back, typed as object, so the caller must handle a
        /// non-string result.
        /// </summary>
        public Object prompt(String message, String defstr)   { return _window.prompt(message, defstr);                   }
        public void resizeBy(int x, int y) {}
        public void resizeTo(int x, int y) {}
        public fubhtml.IHTMLScreen screen                      { get                 { return _window.screen;             } }
        public void scroll(int x, int y)                       { _window.scroll(x, y);                                    }
        public void scrollBy(int x, int y)                     { _window.scrollBy(x, y);                                  }
        public void scrollTo(int x, int y)                     { _window.scrollTo(x, y);                                  }
        public fubhtml.IHTMLWindow2 self                       { get                 { return _window.self;               } }
        /// <summary>
        /// The caller supplies no script language; a new empty object is passed as the third
        /// by-reference argument, and the timer id from the COM call is returned for use with
        /// clearInterval.
        /// </summary>
        public int setInterval(String expression, int msec)    { object a = new object(); return _window.setInterval(expression, msec, ref a); }
        /// <summary>
        /// Same shape as setInterval above; the returned id is the one clearTimeout expects.
        /// </summary>
        public int setTimeout(String expression, int msec)     { object a = new object(); return _window.setTimeout (expression, msec, ref a); }
        /// <summary>
        /// Features are always passed as null, so a caller can only supply the URL and the
        /// argument.
        /// </summary>
        public void showHelp(String helpURL, object helpArg)   { _window.showHelp(helpURL, helpArg, null); }
        /// <summary>
        /// Both arguments are by reference, so values the dialog call writes back reach the caller.
        /// </summary>
        public Object showModalDialog(String dialog, ref Object varArgIn, ref Object varOptions) { return _window.showModalDialog(dialog, ref varArgIn, ref varOptions); }
        public String status                                   { get                 { return _window.status;             } 
                                                                             set     {                  _window.status = value; }}
        /// <summary>
        /// Named in lower case to match the script-facing name; it forwards to the COM toString,
        /// not to Object.ToString.
        /// </summary>
        public String toString()                               { return _window.toString();                               }
        public fubhtml.IHTMLWindow2 top                        { get                 { return _window.top;                } }

		// IHTMLWindow3
		public Boolean attachEvent(String @event, Object pdisp)       { return _window3.attachEvent(@event, pdisp);    }
		public fubhtml.IHTMLDataTransfer clipboardData                { get { return _window3.clipboardData;           } }
		public void detachEvent(String @event, Object pdisp)          { _window3.detachEvent (@event, pdisp);          }
		public Object onafterprint                                    { get { return _window3.onafterprint;            } 
		                                                                       set { _window3.onafterprint = value;       } }
		public Object onbeforeprint                                   { get { return _window3.onbeforeprint;           } 
		                                                                       set { _window3.onbeforeprint = value;      } }
		public void print()                                           { _window3.print();                              }
		public int screenLeft                                         { get { return _window3.screenLeft;              } }
		public int screenTop                                          { get { return _window3.screenTop;               } }
		/// <summary>
		/// Overload chosen when the expression is passed by reference as an object rather than a
		/// string; it goes to IHTMLWindow3 instead of IHTMLWindow2, again with a new empty object
		/// as the third argument.
		/// </summary>
		public int setInterval(ref Object expression, int msec)       { object a = new object(); return _window3.setInterval (ref expression, msec, ref a);        }
		public int setTimeout(ref Object expression, int msec)        { object a = new object(); return _window3.setTimeout  (ref expression, msec, ref a);        }
		/// <summary>
		/// Returns the raw IHTMLWindow2 of the new dialog, not a window wrapper, so members such as
		/// external and location on it are the COM ones.
		/// </summary>
		public fubhtml.IHTMLWindow2 showModelessDialog(String url, ref Object varArgIn, ref Object options) { 
			return _window3.showModelessDialog(url, ref varArgIn, ref options);           
		}

        /// <summary>
        /// Hands out the unwrapped COM window, so calls made through it skip this class, including
        /// the externalEx and location replacements.
        /// </summary>
        public object unsafeWindow                                    { get { return _window;                          } }
    }
}
