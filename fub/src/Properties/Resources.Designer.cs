namespace fub.Properties {
  /// <summary>
  ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
  /// </summary>
  // このクラスは StronglyTypedResourceBuilder クラスが ResGen
  // または Visual Studio のようなツールを使用して自動生成されました。
  // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
  // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
  internal class Resources {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources() {
    }
    
    /// <summary>
    ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
      get {
        if (object.ReferenceEquals(resourceMan, null)) {
          global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("fub.Properties.Resources", typeof(Resources).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }
    
    /// <summary>
    ///   このリソース型を使用して、すべての厳密に型指定されたリソース検索に対する現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
      get {
        return resourceCulture;
      }
      set {
        resourceCulture = value;
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap attach {
      get {
        object obj = ResourceManager.GetObject("attach", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap BeforeNavigate {
      get {
        object obj = ResourceManager.GetObject("BeforeNavigate", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   ローカライズされた文字列を検索します。
    /// </summary>
    internal static string compatible_GreaseMonkey {
      get {
        return ResourceManager.GetString("compatible_GreaseMonkey", resourceCulture);
      }
    }
    
    /// <summary>
    ///   System.Drawing.Icon 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Icon fub {
      get {
        object obj = ResourceManager.GetObject("fub", resourceCulture);
        return ((System.Drawing.Icon)(obj));
      }
    }
    
    /// <summary>
    ///   ローカライズされた文字列を検索します。
    /// </summary>
    internal static string hints {
      get {
        return ResourceManager.GetString("hints", resourceCulture);
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap NavigateComplete {
      get {
        object obj = ResourceManager.GetObject("NavigateComplete", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap NoFavicon {
      get {
        object obj = ResourceManager.GetObject("NoFavicon", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap Offline {
      get {
        object obj = ResourceManager.GetObject("Offline", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap ScriptError {
      get {
        object obj = ResourceManager.GetObject("ScriptError", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap Security {
      get {
        object obj = ResourceManager.GetObject("Security", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap TabControl {
      get {
        object obj = ResourceManager.GetObject("TabControl", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap TabIcon {
      get {
        object obj = ResourceManager.GetObject("TabIcon", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap tablock {
      get {
        object obj = ResourceManager.GetObject("tablock", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap unread {
      get {
        object obj = ResourceManager.GetObject("unread", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap US {
      get {
        object obj = ResourceManager.GetObject("US", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap US_D {
      get {
        object obj = ResourceManager.GetObject("US_D", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    /// <summary>
    ///   System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
    /// </summary>
    internal static System.Drawing.Bitmap US_NH {
      get {
        object obj = ResourceManager.GetObject("US_NH", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
  }
}
