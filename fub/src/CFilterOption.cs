/*
 * Reads and writes a list of FilterOption records kept in an XML file of Filter elements, each
 * with option attributes and Url child elements. CFilterOption holds only the file path.
 * LoadFilterOption rebuilds the array from the file, and SaveFilterOption overwrites the file from
 * an array. Attributes missing on load keep their defaults: MetaRefresh and UseTarget true, the
 * rest zero, false or null. The saver leaves out a boolean exactly when it equals that default, so
 * those booleans load back unchanged.
 */
using System;
using System.Xml;
using System.Text;
using System.IO;

namespace fub
{
 /// <summary>
 /// フィルタ設定。
 /// </summary>
 public struct FilterOption
 {
  // URLパス
  public string[] Urls;
  // キャプション
  public string Caption;
  public bool RequestOpen;
  public bool MetaRefresh;
  public bool UseTarget;
  public bool AlwaysLock;
  /// <summary>
  /// DeterPopup and Download are stored as decimal text and parsed with Convert, so a non-numeric
  /// attribute throws during loading.
  /// </summary>
  public int DeterPopup;
  public uint Download;
  public string UserAgent;

  /// <summary>
  /// Returns Caption, so a list box or combo box holding these structs displays the caption.
  /// </summary>
  public override string ToString() {
   return this.Caption;
  }
 }

 /// <summary>
 /// フィルタ設定。
 /// </summary>
 public class CFilterOption
 {
  // フィルタ設定ファイルのパス
  private string _FilePath;

  /// <summary>
  /// コンストラクタ。
  /// </summary>
  /// <param name="FilePath">フィルタ設定ファイルのパス。</param>
  public CFilterOption(string FilePath) {
   this._FilePath = FilePath;
  }

  /// <summary>
  /// フィルタ設定を読みこむ。
  /// </summary>
  /// <returns>フィルタ設定。</returns>
  public FilterOption[] LoadFilterOption() {
   // フィルタ設定ファイルが無ければ何も返さない
   if(!System.IO.File.Exists(this._FilePath)) {
    // A missing file gives null rather than an empty array, so callers must check for null.
    return null;
   }

   // ドキュメント生成
   XmlDocument xmlDocOption = new XmlDocument();
   // With no resolver, external DTDs and entities are not fetched while loading.
   xmlDocOption.XmlResolver = null;
   try {
    // フィルタ設定読み込み
    xmlDocOption.Load(this._FilePath);
   } catch {
    // 読めんかったらほっとく
    return null;
   }

   // フィルタ設定取得
   XmlNodeList nodeFilters = xmlDocOption.DocumentElement.ChildNodes;
   // A root with no children also gives null.
   if(0 < nodeFilters.Count){
    //フィルタ設定保存用配列
    FilterOption[] fos = new FilterOption[nodeFilters.Count];

    int fos_index = 0;
    // Each child of the root is cast to XmlElement, so the root may hold only elements; their tag
    // names are not checked.
    foreach(XmlElement nodeFilter in nodeFilters) {
     FilterOption fo = new FilterOption();
     // These defaults are set before the attributes are read, and they are the values
     // SaveFilterOption leaves out.
     fo.MetaRefresh = true;
     fo.UseTarget = true;
     XmlNodeList children = nodeFilter.ChildNodes;
     // A filter with no Url children keeps Urls null.
     if(0 < children.Count) {
      fo.Urls = new string[children.Count];
      int index = 0;
      foreach(XmlElement child in children) {
       // InnerText returns the CDATA text that SaveFilterOption writes.
       fo.Urls[index++] = child.InnerText;
      }
     }

     XmlAttribute attr = nodeFilter.Attributes["Caption"];
     if(attr != null) {
      fo.Caption = attr.InnerText;
     }
     // A missing or empty caption becomes "untitled".
     if(Common.IsNull(fo.Caption)) {
      fo.Caption = "untitled";
     }

     attr = nodeFilter.Attributes["RequestOpen"];
     if(attr != null) {
      // Convert.ToBoolean accepts True or False in any letter case; any other text throws and is
      // not caught here.
      fo.RequestOpen = Convert.ToBoolean(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["MetaRefresh"];
     if(attr != null) {
      fo.MetaRefresh = Convert.ToBoolean(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["UseTarget"];
     if(attr != null) {
      fo.UseTarget = Convert.ToBoolean(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["AlwaysLock"];
     if(attr != null) {
      fo.AlwaysLock = Convert.ToBoolean(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["DeterPopup"];
     if(attr != null) {
      fo.DeterPopup = Convert.ToInt32(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["Download"];
     if(attr != null) {
      fo.Download = Convert.ToUInt32(attr.InnerXml);
     }

     attr = nodeFilter.Attributes["UserAgent"];
     if(attr != null) {
      fo.UserAgent = attr.InnerText;
     }

     // フィルタ設定保存
     fos[fos_index++] = fo;
    }

    return fos;
   }

   return null;
  }

  /// <summary>
  /// フィルタ設定を保存する。
  /// </summary>
  /// <param name="fos">フィルタ設定。</param>
  public void SaveFilterOption(FilterOption[] fos) {
   // フィルタ設定XMLファイルを作成
   XmlTextWriter xmlwriter = new XmlTextWriter(this._FilePath, Encoding.UTF8);
   // The file is created or overwritten, encoded as UTF-8 and indented.
   xmlwriter.Formatting = System.Xml.Formatting.Indented;
   xmlwriter.WriteStartElement("Filters");
   for(int filtersIndex = 0; filtersIndex < fos.Length; filtersIndex++) {
    xmlwriter.WriteStartElement("Filter");
    xmlwriter.WriteAttributeString("Caption", fos[filtersIndex].Caption);
    // Booleans are written only when they differ from the load defaults: RequestOpen and
    // AlwaysLock when true, MetaRefresh and UseTarget when false.
    if(fos[filtersIndex].RequestOpen) {
     xmlwriter.WriteAttributeString("RequestOpen", fos[filtersIndex].RequestOpen.ToString());
    }
    if(!fos[filtersIndex].MetaRefresh) {
     xmlwriter.WriteAttributeString("MetaRefresh", fos[filtersIndex].MetaRefresh.ToString());
    }
    if(!fos[filtersIndex].UseTarget) {
     xmlwriter.WriteAttributeString("UseTarget", fos[filtersIndex].UseTarget.ToString());
    }
    if(fos[filtersIndex].AlwaysLock) {
     xmlwriter.WriteAttributeString("AlwaysLock", fos[filtersIndex].AlwaysLock.ToString());
    }
    // These three attributes are always written, even when they hold zero or their default values.
    xmlwriter.WriteAttributeString("DeterPopup", fos[filtersIndex].DeterPopup.ToString());
    xmlwriter.WriteAttributeString("Download", fos[filtersIndex].Download.ToString());
    xmlwriter.WriteAttributeString("UserAgent", fos[filtersIndex].UserAgent);

    if(fos[filtersIndex].Urls != null) {
     for(int urlsIndex = 0; urlsIndex < fos[filtersIndex].Urls.Length; urlsIndex++) {
      xmlwriter.WriteStartElement("Url");
      // Each URL goes into its own Url element as CDATA, so characters such as & are written
      // without escaping.
      xmlwriter.WriteCData(fos[filtersIndex].Urls[urlsIndex]);

      xmlwriter.WriteEndElement();
     }
    }
    xmlwriter.WriteEndElement();
   }
   xmlwriter.WriteEndElement();
   xmlwriter.Close();
  }
 }
}
