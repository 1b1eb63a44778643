// Stand-in for the plug-ins' MSHTML interop (namespace mshtml): the DOM interfaces and members plug-ins LinkSearchbar and LinkGrepbar use.
using System.Collections;

namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLElementCollection all { get; }
        IHTMLElement body { get; }
        IHTMLElementCollection links { get; }
    }

    public interface IHTMLElementCollection : IEnumerable
    {
        int length { get; }
        object item(object name, object index);
    }

    public interface IHTMLElement
    {
        string tagName { get; }
    }

    public interface HTMLAnchorElement
    {
        string href { get; }
        string innerHTML { get; set; }
        string innerText { get; }
    }

    public interface IHTMLBodyElement
    {
        IHTMLTxtRange createTextRange();
    }

    public interface IHTMLTxtRange
    {
        void moveToElementText(IHTMLElement element);
    }
}
