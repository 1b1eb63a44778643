/*
 * Holds the title, hosted control, image and selection flags of one tab page, and reports changes
 * to them through a single PropertyChanged event. Each setter compares the new value with the
 * stored one and raises the event only on a real change. The event carries the tab, an enum value
 * naming the property and, for Control alone, the replaced value; the other setters pass null.
 * Construction fills the fields directly, so no event fires until a property is assigned
 * afterwards.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace fub.Controls
{
    [DefaultProperty("Title"),DefaultEvent("PropertyChanged"), ToolboxItem(false)]
    public class Tab : Panel
    {
        /// <summary>
        /// The delegate carries only the old value, so subscribers must read the new value from the
        /// tab itself.
        /// </summary>
        public delegate void PropChangeHandler(Tab page, Tab.Property prop, object oldValue);
        public event PropChangeHandler PropertyChanged;

        /// <summary>
        /// Names the property a PropertyChanged call refers to; each of the eight notifying
        /// properties below has exactly one member here.
        /// </summary>
        public enum Property
        {
            Title, Control, ImageIndex, ImageList, Icon, Selected,
            MultiSelected, CheckMark
        }

        /// <summary>
        /// The placeholder title matches the DefaultValue declared on Title, and -1 matches the
        /// DefaultValue on ImageIndex.
        /// </summary>
        public Tab()
        {
            InternalConstruct("loading...", null, null, -1);
        }

        public Tab(string title)
        {
            InternalConstruct(title, null, null, -1);
        }

        public Tab(string title, Control control)
        {
            InternalConstruct(title, control, null, -1);
        }

        public Tab(string title, Control control, int imageIndex)
        {
            InternalConstruct(title, control, null, imageIndex);
        }

        public Tab(string title, Control control, ImageList imageList, int imageIndex)
        {
            InternalConstruct(title, control, imageList, imageIndex);
        }

        /// <summary>
        /// Assigns the fields directly rather than through the properties, so no PropertyChanged is
        /// raised while constructing; CheckMark keeps its default of false.
        /// </summary>
        protected void InternalConstruct(string title, Control control,
            ImageList imageList, int imageIndex)
        {
            _title = title;
            _control = control;
            _imageIndex = imageIndex;
            _imageList = imageList;
            _multiSelected = _selected = false;
        }


        [DefaultValue("loading..."), Localizable(true)]
        public string Title
        {
            get { return _title; }
            set {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(Property.Title, null);
                }
            }
        }

        [DefaultValue(null)]
        public Control Control
        {
            get { return _control; }
            set {
                // The comparison is by reference, so assigning the same control again raises
                // nothing. The old control goes to handlers because after the next line the tab no
                // longer refers to it.
                if(_control != value)
                {
                    Control old = _control;
                    _control = value;
                    OnPropertyChanged(Property.Control, old);
                }
            }
        }

        [DefaultValue(-1)]
        public int ImageIndex
        {
            get { return _imageIndex; }
            set {
                if(_imageIndex != value)
                {
                    // Example: with an icon set, changing the index from 0 to 1 raises nothing,
                    // while 1 to 2 or 3 to 5 raises ImageIndex; with no icon, every change raises
                    // it.
                    int old = _imageIndex;
                    _imageIndex = value;
                    
                    // in some case you don't need to call OnPropertyChanged.
                    if(_icon == null ||
                        2 == old || 2 == _imageIndex ||
                        3 == old || 3 == _imageIndex )
                        OnPropertyChanged(Property.ImageIndex, null);
                } 
            }
        }

        [DefaultValue(null)]
        public ImageList ImageList
        {
            get { return _imageList; }
            set {
                if(_imageList != value)
                {
                    _imageList = value;
                    OnPropertyChanged(Property.ImageList, null);
                }
            }
        }

        [DefaultValue(null)]
        public object Icon
        {
            get { return _icon; }
            set {
                // Assigning the same object again does nothing and does not dispose it. Otherwise
                // the previous icon is disposed here, so the tab owns any Icon or Image assigned
                // to it, and callers must not use the old object after replacing it. Setting null
                // disposes the current icon and stores null.
                if(_icon != value)
                {
                    if (_icon != null)
                    {
                        if(_icon is Icon)
                            (_icon as Icon).Dispose();
                        else
                            (_icon as Image).Dispose();
                    }
                    _icon = value;
                    OnPropertyChanged(Property.Icon, null);
                }
            }
        }

        [DefaultValue(true)]
        public bool Selected
        {
            get { return _selected; }
            set {
                if(_selected != value)
                {
                    _selected = value;
                    OnPropertyChanged(Property.Selected, null);
                }
            }
        }

        [DefaultValue(false)]
        public bool MultiSelected
        {
            get { return _multiSelected; }
            set {
                if(_multiSelected != value)
                {
                    _multiSelected = value;
                    OnPropertyChanged(Property.MultiSelected, null);
                }
            }
        }

        [DefaultValue(false)]
        public bool CheckMark
        {
            get { return _checkMark; }
            set {
                if(_checkMark != value)
                {
                    _checkMark = value;
                    OnPropertyChanged(Property.CheckMark, null);
                }
            }
        }

        /// <summary>
        /// The method is public, so code outside the tab can raise a notification itself; the null
        /// check skips the call when nobody has subscribed.
        /// </summary>
        public void OnPropertyChanged(Property prop, object oldValue)
        {
            if(PropertyChanged != null)
                PropertyChanged(this, prop, oldValue);
        }

        private string _title;
        private Control _control;
        
        private int _imageIndex;
        private ImageList _imageList;
        private object _icon;

        private bool _selected;
        private bool _multiSelected;

        private bool _checkMark;
    }
}
