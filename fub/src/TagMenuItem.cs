/*
 * Builds WinForms menu items whose text, string tag and event handlers are all set in the
 * constructor; the two constructors differ only in whether a Select handler is attached.
 */
using System;
using System.Windows.Forms;
using fub;
using System.Management;


namespace fub
{
    //メニューに文字列タグをつけて、クリックイベントで参照できる
    public class TagMenuItem : MenuItem
    {
        public TagMenuItem(string Text, string Tag, System.EventHandler clickHandler, System.EventHandler selectHandler)
        {
            this.Text = Text;
            this.Tag = Tag;
            this.Click += clickHandler;
            // Select fires when the item is highlighted, which can be before any Click.
            this.Select += selectHandler;
        }
        /// <summary>
        /// Same as above but with no Select handler.
        /// </summary>
        public TagMenuItem(string Text, string Tag, System.EventHandler clickHandler)
        {
            this.Text = Text;
            this.Tag = Tag;
            this.Click += clickHandler;
        }
    }
}
