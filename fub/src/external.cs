using System;
using System.Windows.Forms;
using System.Reflection;

namespace fub
{
    public class external : IExternalObject
    {
        private CWebBrowser wb;

        public event Common.fubRequestDataEventHandler AddSearchProviderEvent;

        public external(CWebBrowser wb)
        {
            this.wb = wb;
        } 

        public object menuArguments
        {
            get
            {
                try
                {
                    // A document that is not an IHTMLDocument2 gives null here, and the resulting
                    // exception makes the property return null.
                    fubhtml.IHTMLDocument2  doc = wb.Document as fubhtml.IHTMLDocument2;
                    return doc.parentWindow;
                }
                catch
                {
                    return null;
                }
            }
        }

        public void AddChannel(string sURLToCDF)
        {
            try
            {
                // Every forwarder creates a new helper per call and swallows all failures, so the
                // caller gets no error signal.
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.AddChannel(sURLToCDF);
            }
            catch{}
        }

        public void AddDesktopComponent(string sURL, string sType, ref object iLeft, ref object iTop, ref object iWidth, ref object iHeight)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.AddDesktopComponent(sURL, sType, ref iLeft, ref iTop, ref iWidth, ref iHeight);
            }
            catch{}
        }

        public void AddFavorite(string sURL, ref object sTitle)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.AddFavorite(sURL, ref sTitle);
            }
            catch{}
        }

        public void AutoCompleteSaveForm(ref object oForm)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.AutoCompleteSaveForm(ref oForm);
            }
            catch{}
        }

        public void AutoScan(string strSearch, string strFailureUrl, ref object pvarTargetFrame)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.AutoScan(strSearch, strFailureUrl, ref pvarTargetFrame);
            }
            catch{}
        }

        public void ImportExportFavorites(bool fImport, string strImpExpPath)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.ImportExportFavorites(fImport, strImpExpPath);
            }
            catch{}
        }

        public bool IsSubscribed(string URL)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                return exec.IsSubscribed(URL);
            }
            catch{}
            // Any failure reports "not subscribed".
            return false;
        }

        public void NavigateAndFind(string URL, string strQuery, ref object varTargetFrame)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.NavigateAndFind(URL, strQuery, ref varTargetFrame);
            }
            catch{}
        }

        public void ShowBrowserUI(string bStrName, ref object pvarIn)
        {
            try
            {
                SHDocVw.ShellUIHelper exec = new SHDocVw.ShellUIHelperClass();
                exec.ShowBrowserUI(bStrName, ref pvarIn);
            }
            catch{}
        }
        
        //機能拡張
        public void AddSearchProvider(string sUrl)
        {
            // Without a subscriber the description is never downloaded or parsed.
            if(this.AddSearchProviderEvent == null) { return; }

            string Name = null;
            string Url = null;
            string Host = null;
            // Kept as utf-8 when the description has no InputEncoding element.
            string InputEncoding = "utf-8";
                
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // Both resolvers are null and DTDs are ignored so that no external entity or DTD is
            // fetched while loading.
            xmlDoc.XmlResolver = null;
            System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
            settings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
            settings.XmlResolver = null;
            // The string is treated as a URI and fetched here; download or malformed-XML failures
            // are not caught in this method and reach the caller.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(sUrl, settings))
            {
                xmlDoc.Load(reader);
            }
            System.Xml.XmlNamespaceManager nsManager
                = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
            nsManager.AddNamespace("os", @"http://a9.com/-/spec/opensearch/1.1/");
                
            System.Xml.XmlNode node;
            node = xmlDoc.SelectSingleNode(@"/os:OpenSearchDescription/os:ShortName", nsManager);
            if (node != null) { Name = node.InnerText; }
            node = xmlDoc.SelectSingleNode(@"/os:OpenSearchDescription/os:Url[@type='text/html']/@template", nsManager);
            if (node != null) { Url = node.InnerText; }
            node = xmlDoc.SelectSingleNode(@"/os:OpenSearchDescription/os:Url[@type='text/html']/@template", nsManager);
            if (node != null) { Url = node.InnerText; }
            node = xmlDoc.SelectSingleNode(@"/os:OpenSearchDescription/os:InputEncoding", nsManager);
            if (node != null) { InputEncoding = node.InnerText; }
                
            // Both ShortName and a text/html template are required; otherwise nothing is raised
            // and the call ends silently.
            if (Name != null && Url != null)
            {
                // Falls back to the raw template when it cannot be parsed as an absolute URI.
                Host = Url;
                try
                {
                    System.Uri xUrl = new System.Uri(Url);
                    Host = xUrl.DnsSafeHost;
                }
                catch {}
                // Receivers read the array by position: name, template, host, encoding. The sender
                // is always null.
                this.AddSearchProviderEvent(null,
                    new Common.fubRequestDataEvent(new string[] { Name, Url, Host, InputEncoding }));
            }
        }
        #region array add #
        /// <summary>
        /// Handlers are discarded, so subscribing through the interface never leads to a call.
        /// </summary>
        event Common.fubRequestDataEventHandler IExternalObject.GetUnsafeObjectsEvent
        {
            add 
            {
                //何もしない
            }
            remove
            {
                //何もしない
            }
        }

        /// <summary>
        /// custom.js用console.log
        /// </summary>
        /// <param name="msg"></param>
        public void consolelog(object msg)
        {
            string str = null;
            // DBNull is logged the same as null.
            if (msg == null || Convert.IsDBNull(msg))
            {
                str = "<null>";
            }
            else
            {
                str = msg.ToString();
                // Script objects arrive as COM wrappers whose ToString gives only the type name,
                // so the script's own toString is invoked; a non-string result leaves null, and a
                // failed call keeps the type name.
                if (str == "System.__ComObject")
                {
                    try
                    {
                        str = msg.GetType().InvokeMember("toString", BindingFlags.InvokeMethod, null, msg, null) as string;
                    }
                    catch { }
                }
            }
            DebugConsoleForm.ConsoleLog(str);
        }
        #endregion
    }
}
