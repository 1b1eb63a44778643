using System;

namespace fub
{
 /// <summary>
 /// フィルタの Download に立てるビット。ブラウザの DownloadControl にそのまま渡す。
 /// Image, Video, BGSound は読み込むもの、それ以外は読み込まない（実行しない）もの。
 /// </summary>
 [Flags]
 public enum DownloadFilter : uint
 {
  Image = tagDOWNLOADF.DLCTL_DLIMAGES,
  Video = tagDOWNLOADF.DLCTL_VIDEOS,
  BGSound = tagDOWNLOADF.DLCTL_BGSOUNDS,
  /// <summary>
  /// Script, Java, ActiveX and BHO map to NO_ bits, so a set bit blocks them. Set Image, Video and
  /// BGSound bits allow loading.
  /// </summary>
  Script = tagDOWNLOADF.DLCTL_NO_SCRIPTS,
  Java = tagDOWNLOADF.DLCTL_NO_JAVA,
  ActiveX = tagDOWNLOADF.DLCTL_NO_RUNACTIVEXCTLS,
  BHO = tagDOWNLOADF.DLCTL_NO_DLACTIVEXCTLS,
 }

 /// <summary>
 /// ブラウザのダウンロード制御フラグ（DLCTL_*）。
 /// </summary>
 [Flags]
 public enum tagDOWNLOADF : uint
 {
  DLCTL_DLIMAGES = 0x00000010,
  DLCTL_VIDEOS = 0x00000020,
  DLCTL_BGSOUNDS = 0x00000040,
  DLCTL_NO_SCRIPTS = 0x00000080,
  DLCTL_NO_JAVA = 0x00000100,
  DLCTL_NO_RUNACTIVEXCTLS = 0x00000200,
  DLCTL_NO_DLACTIVEXCTLS = 0x00000400,
  /// <summary>
  /// DownloadFilter has no member for this flag.
  /// </summary>
  DLCTL_NO_CLIENTPULL = 0x20000000,
 }
}
