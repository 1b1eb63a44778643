using System;
using System.Xml;
using System.Text;
using System.Collections;

namespace fub
{
 /// <summary>
 /// グループ設定。
 /// </summary>
 public struct GroupOption
 {
  // 起動時に開くもの
  public const int STARTUP_FOLDER = 0;
  public const int STARTUP_FILE = 1;
  public const int STARTUP_AUTOSAVE = 2;

  // キャプション
  public string Caption;
  // グループ固定
  public bool Fixed;
  public bool RequestOpen;
  public bool WebSearchOpen;
  public bool SaveHTML;
  public bool OpenStartup;
  public int StartupType;
  public string FolderPath;
  public string FilePath;
  public bool UseFilterBar;
  // 自動保存ファイル名
  public string AutoDataName;
  public string AutoHTMLName;
  // グループのフィルタ
  public FilterOption Filter;

  public override string ToString() {
   return this.Caption;
  }
 }

 /// <summary>
 /// グループ設定の読み書き。
 /// </summary>
 public class CGroupOption
 {
  // グループ設定ファイルのパス
  private string _FilePath;

  /// <summary>
  /// コンストラクタ。
  /// </summary>
  /// <param name="FilePath">グループ設定ファイルのパス。</param>
  public CGroupOption(string FilePath) {
   this._FilePath = FilePath;
  }

  /// <summary>
  /// グループ設定を読みこむ。
  /// </summary>
  /// <returns>グループ設定。ファイルが無いか読めなければ null。</returns>
  public GroupOption[] LoadGroupOption() {
   if(!System.IO.File.Exists(this._FilePath)) {
    return null;
   }
   XmlDocument xmlDoc = new XmlDocument();
   // With no resolver, loading never fetches external DTDs or entities.
   xmlDoc.XmlResolver = null;
   try {
    xmlDoc.Load(this._FilePath);
   } catch {
    return null;
   }

   // Only direct Group children of the root element are read.
   XmlNodeList nodeGroups = xmlDoc.DocumentElement.SelectNodes("Group");
   // A file with no groups gives null, the same as a missing file.
   if(0 == nodeGroups.Count) {
    return null;
   }
   GroupOption[] gos = new GroupOption[nodeGroups.Count];
   for(int i = 0; i < nodeGroups.Count; i++) {
    XmlElement node = (XmlElement)nodeGroups[i];
    GroupOption go = new GroupOption();
    go.Caption = node.GetAttribute("Caption");
    // A missing attribute reads as "", so path and name fields are never null after loading.
    if(Common.IsNull(go.Caption)) {
     go.Caption = "untitled";
    }
    go.Fixed = GetBool(node, "Fixed", false);
    go.RequestOpen = GetBool(node, "RequestOpen", false);
    go.WebSearchOpen = GetBool(node, "WebSearchOpen", false);
    go.SaveHTML = GetBool(node, "SaveHTML", false);
    go.OpenStartup = GetBool(node, "OpenStartup", false);
    // Without StartupType the folder is opened. A non-numeric value throws here, and this method
    // does not catch it.
    go.StartupType = node.HasAttribute("StartupType") ? Convert.ToInt32(node.GetAttribute("StartupType")) : GroupOption.STARTUP_FOLDER;
    go.FolderPath = node.GetAttribute("FolderPath");
    go.FilePath = node.GetAttribute("FilePath");
    go.UseFilterBar = GetBool(node, "UseFilterBar", false);
    go.AutoDataName = node.GetAttribute("AutoDataName");
    go.AutoHTMLName = node.GetAttribute("AutoHTMLName");

    // MetaRefresh and UseTarget default to true even with no Filter element. The other filter
    // fields keep the struct defaults (false, 0, null).
    go.Filter.MetaRefresh = true;
    go.Filter.UseTarget = true;
    XmlElement filter = node["Filter"];
    if(filter != null) {
     go.Filter.MetaRefresh = GetBool(filter, "MetaRefresh", true);
     go.Filter.UseTarget = GetBool(filter, "UseTarget", true);
     go.Filter.AlwaysLock = GetBool(filter, "AlwaysLock", false);
     if(filter.HasAttribute("DeterPopup")) {
      go.Filter.DeterPopup = Convert.ToInt32(filter.GetAttribute("DeterPopup"));
     }
     if(filter.HasAttribute("Download")) {
      // Download is unsigned, so a negative value throws here.
      go.Filter.Download = Convert.ToUInt32(filter.GetAttribute("Download"));
     }
     if(filter.HasAttribute("UserAgent")) {
      go.Filter.UserAgent = filter.GetAttribute("UserAgent");
     }
    }
    gos[i] = go;
   }
   return gos;
  }

  /// <summary>
  /// グループ設定を保存する。
  /// </summary>
  /// <param name="gos">グループ設定。</param>
  /// <param name="fixedOnly">固定グループだけを保存するか。</param>
  public void SaveGroupOption(GroupOption[] gos, bool fixedOnly) {
   if(fixedOnly) {
    gos = Array.FindAll(gos, delegate(GroupOption go) { return go.Fixed; });
   }
   // The file is overwritten. A failed write can leave it partly written.
   XmlTextWriter xmlwriter = new XmlTextWriter(this._FilePath, Encoding.UTF8);
   try {
    xmlwriter.Formatting = System.Xml.Formatting.Indented;
    xmlwriter.WriteStartElement("Groups");
    foreach(GroupOption go in gos) {
     xmlwriter.WriteStartElement("Group");
     xmlwriter.WriteAttributeString("Caption", go.Caption);
     // bool.ToString gives "True" or "False", which Convert.ToBoolean reads back on load.
     xmlwriter.WriteAttributeString("Fixed", go.Fixed.ToString());
     xmlwriter.WriteAttributeString("RequestOpen", go.RequestOpen.ToString());
     xmlwriter.WriteAttributeString("WebSearchOpen", go.WebSearchOpen.ToString());
     xmlwriter.WriteAttributeString("SaveHTML", go.SaveHTML.ToString());
     xmlwriter.WriteAttributeString("OpenStartup", go.OpenStartup.ToString());
     xmlwriter.WriteAttributeString("StartupType", go.StartupType.ToString());
     xmlwriter.WriteAttributeString("FolderPath", go.FolderPath);
     xmlwriter.WriteAttributeString("FilePath", go.FilePath);
     xmlwriter.WriteAttributeString("UseFilterBar", go.UseFilterBar.ToString());
     xmlwriter.WriteAttributeString("AutoDataName", go.AutoDataName);
     xmlwriter.WriteAttributeString("AutoHTMLName", go.AutoHTMLName);
     xmlwriter.WriteStartElement("Filter");
     xmlwriter.WriteAttributeString("MetaRefresh", go.Filter.MetaRefresh.ToString());
     xmlwriter.WriteAttributeString("UseTarget", go.Filter.UseTarget.ToString());
     xmlwriter.WriteAttributeString("AlwaysLock", go.Filter.AlwaysLock.ToString());
     xmlwriter.WriteAttributeString("DeterPopup", go.Filter.DeterPopup.ToString());
     xmlwriter.WriteAttributeString("Download", go.Filter.Download.ToString());
     // UserAgent is written only when set, so loading leaves it null (browser default) rather than
     // "".
     if(go.Filter.UserAgent != null) {
      xmlwriter.WriteAttributeString("UserAgent", go.Filter.UserAgent);
     }
     xmlwriter.WriteEndElement();
     xmlwriter.WriteEndElement();
    }
    xmlwriter.WriteEndElement();
   } finally {
    xmlwriter.Close();
   }
  }

  private static bool GetBool(XmlElement node, string name, bool def) {
   return node.HasAttribute(name) ? Convert.ToBoolean(node.GetAttribute(name)) : def;
  }
 }
}
