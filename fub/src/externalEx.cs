using System;
using System.IO;
using System.Windows.Forms;

using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Xml.XPath;
using fubhtml;
using static fub.Common;

using Microsoft.Win32;

namespace fub {
	/// <summary>
	/// The object scripts see as "external". Every public method here is reachable from page
	/// script.
	/// </summary>
	public class externalEx : IExternalObject {

		public externalEx() {
		}

		private const int URLMON_OPTION_USERAGENT = 0x10000001;
		private string _UA = null;
		private string _proxyIE = null;

		[DllImport("wininet.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.StdCall)]
		public static extern bool InternetGetCookie(
			[In]string lpszUrl,
			[In]string lpszCookieName,
			[Out]StringBuilder lpszCookieData,
			[MarshalAs(UnmanagedType.U4), In, Out]ref Int32 lpdwSize);

		[DllImport("urlmon.dll", CharSet = CharSet.Ansi)]
		private static extern int UrlMkGetSessionOption(int dwOption, StringBuilder pBuffer, int dwBufferLength, ref int pdwBufferLength, int dwReserved);

#region IExternalObject メンバ

		public void consolelog(Object msg) {
			String logmsg = null;
			if(msg == null || Convert.IsDBNull(msg)) {
				logmsg = "<null>";
			} else {
				logmsg = msg.ToString();
				// A COM object's ToString only gives its type name, so the script-side toString is
				// called instead. If that fails, the type name is logged.
				if (logmsg == "System.__ComObject") {
					try {
						logmsg = msg.GetType().InvokeMember("toString",
											BindingFlags.InvokeMethod, null, msg, null) as String;
					} catch {
					}
				}
			}
			DebugConsoleForm.ConsoleLog(logmsg);
		}

		public MSXMLBind xmlhttpRequest() {
			return new MSXMLBind();
		}

		public void evaluate(String expression, IHTMLElement contextNode, Int32 XPathResultType, Object result) {
			// These exact XPath strings are answered by an equivalent CSS selector instead of the
			// step walker below.
			if(expression == "//a[@rel=\"next\"] | //link[@rel=\"next\"]") {// AutoPagerize
				querySelectorAll(contextNode, "a.next,link.next",  result);
				return;
			}
			if(expression == "//*[contains(@class, \"autopagerize_insert_before\")]") {// AutoPagerize
				querySelectorAll(contextNode, ".autopagerize_insert_before",  result);
				return;
			}
			if(expression == "//*[contains(concat(\" \", @class, \" \"), \" hentry \")]") {// Iepf / PageCraft
				querySelectorAll(contextNode, ".hentry",  result);
				return;
			}
			if(expression == "//link[contains(concat(\" \", translate(normalize-space(@rel),\"NEXT\",\"next\"), \" \"), \" next \")] | //a[contains(concat(\" \", translate(normalize-space(@rel),\"NEXT\",\"next\"), \" \"), \" next \")]") {
				querySelectorAll(contextNode, "a[rel=\"next\"],link[rel=\"next\"]",  result);
				return;
			}

			IHTMLElementCollection col;
			List<IHTMLElement> xmlNodeList = new List<IHTMLElement>();
			List<IHTMLElement> retNodeList = new List<IHTMLElement>();

			Regex regex = new Regex(@"@(?<1>[a-zA-Z\-]*)", RegexOptions.Compiled);
			String xpath;
			IHTMLElement el2;
			IHTMLDOMNode dom;
			MatchCollection rs;
			Int32 n;
			String attr;

			// 「"」「'」で括られている文字列内の文字「/」を「$」に変換する
			String exp = expression;
			// Quoted literals get their '/' turned into '$' so that Split('/') keeps "a/b" inside
			// a quote together. Each step turns '$' back into '/' before it is parsed.
			expression = expression
							.Replace("&lt;","<")
							.Replace("&gt;",">");
			MatchCollection ms = Regex.Matches(expression, @"(""[^""]*"")|('[^']*')");
			for(Int32 i=0; i<ms.Count; i++) {
				expression = expression.Replace(ms[i].Value, ms[i].Value.Replace('/', '$'));
			}

			// Each '|' alternative is run from contextNode on its own, and the results are
			// concatenated.
			String[] exprs = expression.Split('|');
			for(Int32 i=0; i<exprs.Length; i++) {
				exprs[i] = exprs[i].Trim();
			}

			for(Int32 kk=0; kk<exprs.Length; kk++) {
				// "//div/a" splits into "", "", "div", "a". An empty part means the next step
				// searches descendants, not only children. A leading empty part is skipped, so the
				// context node stays.
				String[] xpaths = Regex.Split(exprs[kk], @"/");
				xmlNodeList.Clear();
				xmlNodeList.Add(contextNode);
				col = null;

				for (Int32 j=0; j<xpaths.Length; j++) {
					if (xmlNodeList.Count == 0) {    //もはや絞り込むことは出来ない
						break;
					}

					// Parts that are only a bracket, such as those from "(//a)", carry no step.
					if (xpaths[j].Length == 0
						|| xpaths[j] == "("
						|| xpaths[j] == ")") {
						continue;
					}

					xpaths[j] = xpaths[j].Replace('$', '/');

					String axis = "",
							res = "",
							pred = "";

					#region 構文チェック(たぶんそんなに厳しくない)

					xpath = xpaths[j];

					// "child::div[@id='x'][1]" gives axis "child", res "div" and pred
					// "[@id='x'][1]".
					if (0 <= xpath.IndexOf("[")) {
						res = xpath.Substring(0, xpath.IndexOf("["));
						pred = xpath.Substring(xpath.IndexOf("["));
					} else {
						res = xpath;
					}
					if (0 <= res.IndexOf("::")) {
						axis = res.Substring(0, res.IndexOf("::"));
						res = res.Substring(res.IndexOf("::") + 2);
					}

					#endregion 構文チェック(たぶんそんなに厳しくない)

					// Each step filters a copy of the previous step's result, so xmlNodeList can
					// be refilled in place.
					List<IHTMLElement> parentNodeList = new List<IHTMLElement>(xmlNodeList);
					xmlNodeList.Clear();

					#region XPATH解析実装部分
					switch (axis) {
					case "ancestor":
					case "ancestor-or-self":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							dom = parentNodeList[i] as IHTMLDOMNode;
							if (axis == "ancestor") {
								dom = dom.parentNode;
							}
							while (dom != null) {
								if (res == "*") {
									AddNode(xmlNodeList, dom as IHTMLElement);
								} else if (String.Compare(res, dom.nodeName, true) == 0) {
									AddNode(xmlNodeList, dom as IHTMLElement);
								}
								dom = dom.parentNode;
							}
						}
						break;
					case "attribute":
						throw new Exception("evaluate error(fub not supported):" + exp);
					case "child":
					case "":
						// With exactly one context node, a bare ".." or "parent" yields that
						// node's parent.
						if (axis == "" && parentNodeList.Count == 1) {
							if (res == ".." || res == "parent") {
								for (Int32 i = 0; i < parentNodeList.Count; i++) {
									el2 = parentNodeList[i];
									el2 = el2.parentElement;
									if (el2 != null) {
										AddNode(xmlNodeList, el2);
									}
								}
								break;
							}
						}

						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							el2 = parentNodeList[i];
							// id('x') is resolved through getElementById and ignores the context
							// node.
							Match m = Regex.Match(res, @"id\([""'](?<1>[0-9a-zA-Z\-_]*)[""']\)");
							if (m.Success) {
								AddNode(xmlNodeList, (el2.document as IHTMLDocument3).getElementById(m.Groups[1].ToString()));
							} else if (j>0 && xpaths[j-1].Length == 0) {
								// .Net の関数の"//"と MSXML の関数の"//"は意味が違う！！！
								// (MSXML → .Net).child = (MSXML).descendant...(MSXML).descendant-or-self
								if(res == "*") {
									col = el2.all as IHTMLElementCollection;
								} else {
									col = (el2 as IHTMLElement2).getElementsByTagName(res);
								}
								// With one context node the collection is kept in col, not copied,
								// so a numeric predicate can index it directly. With several
								// context nodes the matches are merged and col is cleared. Rule: a
								// non-null col is a candidate set that has not yet been moved into
								// xmlNodeList.
								if (1 < parentNodeList.Count) {
									for (Int32 k = 0; k < col.length; k++) {
										AddNode(xmlNodeList, col.item(k, k) as IHTMLElement);
									}
									col = null;
								}
							} else {
								// For "*" and "node()" the children stay pending in col in the
								// same way.
								col = el2.children as IHTMLElementCollection;
								if(res != "*" && res != "node()") {
									for(Int32 ii=0; ii<col.length; ii++) {
										// tagName を取得するときは要素名が大文字で取得されるが仕様は小文字
										if(String.Compare(res, (col.item(ii, ii) as IHTMLElement).tagName, true) == 0) {
											AddNode(xmlNodeList, (col.item(ii, ii) as IHTMLElement));
										}
									}
									col = null;
								}
							}
						}
						break;

					case "descendant":
					case "descendant-or-self":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							el2 = parentNodeList[i];
							if (res == "*") {
								col = el2.all as IHTMLElementCollection;
							} else {
								col = (el2 as IHTMLElement2).getElementsByTagName(res);
							}
							for (Int32 k = 0; k < col.length; k++) {
								el2 = col.item(k, k) as IHTMLElement;
								// Both collections can yield the context element itself, and plain
								// "descendant" must leave it out.
								if (axis == "descendant" && el2.Equals(parentNodeList[i])) {
									continue;
								}
								AddNode(xmlNodeList, el2);
							}
							col = null;
						}
						break;
					case "following":
						throw new Exception("evaluate error(fub not supported):" + exp);
					case "following-sibling":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							dom = parentNodeList[i] as IHTMLDOMNode;
							dom = dom.parentNode;
							if (dom != null) {
								IHTMLDOMChildrenCollection siblings = dom.childNodes as IHTMLDOMChildrenCollection;
								Boolean flg = false;
								for (Int32 j2 = 0; j2 < siblings.length; j2++) {
									dom = siblings.item(j2) as IHTMLDOMNode;
									if (flg) {
										if (res == "*" || res == "node()" || String.Compare(res, dom.nodeName, true) == 0) {
											AddNode(xmlNodeList, dom as IHTMLElement);
										}
									}
									if (parentNodeList[i].Equals(dom)) {
										flg = true;
									}
								}
								// This runs when the context node was found but no later sibling
								// matched. dom is then the parent's last child.
								if (flg && 0 == xmlNodeList.Count) {
									/// そういえばインターネットエクスプローラーが自動で想定したツリーになるまで補完してくれてたような…
									/// 同じ構造の要素の間にタグを挿入してしまうと、インターネットエクスプローラーに要素名の判別がつかず、
									/// adddiv・adddd1・adddd2のような名前の要素を作ってしまうので、ここでは補完しない
									/// （それっぽい動きにしたければSPANタグを追加したりしないことが必要そう）
									/// フォローが必要と思われる箇所が他にもあるかも
									/// フォローは書いたが、IE ではないので、フォローの必要はあるか微妙
									if (res == "*" || res == "node()" || String.Compare(res, dom.nodeName, true) == 0) {
										el2 = dom as IHTMLElement;
										if(el2.tagName == "TD" || el2.tagName == "TR") {
											// TABLE ではない可能性が出てくる
											while(el2!=null && el2.tagName != "TABLE") {
												el2 = el2.parentElement;
											}
										}
										if(el2 != null) {
											// This changes the page. A hidden <p> goes after the
											// node, or after the enclosing TABLE for a TD or TR,
											// and that <p> is returned as the following sibling.
											el2.insertAdjacentHTML("AfterEnd", "<p style='display:none;'>insertAfter</p>");
											col = el2.parentElement.children as IHTMLElementCollection;
											AddNode(xmlNodeList, col.item(col.length-1, col.length-1) as IHTMLElement);
											col = null;
										}
										// This ends the whole loop over context nodes, so later
										// context nodes are not visited.
										break;
									}
								}
							}
						}
						break;
					case "namespace":
						throw new Exception("evaluate error(fub not supported):" + exp);
					case "parent":
					case "..":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							el2 = parentNodeList[i];
							el2 = el2.parentElement;
							if (el2 != null) {
								AddNode(xmlNodeList, el2);
							}
						}
						break;
					case "preceding":
						throw new Exception("evaluate error(fub not supported):" + exp);
					case "preceding-sibling":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							dom = parentNodeList[i] as IHTMLDOMNode;
							dom = dom.parentNode;
							if (dom != null) {
								IHTMLDOMChildrenCollection siblings = dom.childNodes as IHTMLDOMChildrenCollection;
								Boolean flg = false;
								// The walk goes backwards, so results are nearest-first.
								for (Int32 j2 = siblings.length - 1; 0 <= j2; j2--) {
									dom = siblings.item(j2) as IHTMLDOMNode;
									if (flg) {
										if (res == "*" || res == "node()" || String.Compare(res, dom.nodeName, true) == 0) {
											AddNode(xmlNodeList, dom as IHTMLElement);
										}
									}
									if (parentNodeList[i].Equals(dom)) {
										flg = true;
									}
								}
							}
						}
						break;

					case "self":
					case ".":
						for (Int32 i = 0; i < parentNodeList.Count; i++) {
							el2 = parentNodeList[i];
							if (res == "*" || String.Compare(res, el2.tagName, true) == 0) {
								AddNode(xmlNodeList, el2);
							}
						}
						break;
					default:
						throw new Exception("evaluate error:" + exp);
					}

					#endregion XPATH解析実装部分

					#region XPATH解析述語評価部分

					// [1] ---> *[@class='foo'][1]
					// [@class="foo"] ---> *[@class='foo'][@class="foo"]
					// ["foo"] ---> *[@class='foo']['foo']
					// ["foo["] ---> *[@class='foo']['foo[']

					if (xmlNodeList.Count != 0 || col != null) {
						// Past 2000 candidates the predicates of this step are not applied. Only a
						// message is logged.
						if (2000 < xmlNodeList.Count || col != null && 2000 < col.length) {
							consolelog("XPathの効率が悪いので中断します。：" + exp);
						} else if (0 < pred.Length) {
							// "[@class='a'][2]" splits into "", "@class='a'", "", "2", "", and the
							// empty parts are skipped. Predicates are applied left to right, each
							// one to what the previous one left.
							String[] preds = pred.Split(new Char[] { '[', ']' });

							#region 述語単位の評価

							for (Int32 m = 0; m < preds.Length; m++) {
								if (preds[m].Length == 0
									|| preds[m] == "("
									|| preds[m] == ")") {
									continue;
								}

								// last() becomes the current count. For 5 nodes, "last()-1"
								// becomes "5-1".
								if (col == null) {
									preds[m] = Regex.Replace(preds[m],
										@"\s*last\(\)", xmlNodeList.Count.ToString());
								} else {
									preds[m] = Regex.Replace(preds[m],
										@"\s*last\(\)", col.length.ToString());
								}
								xpath = preds[m];
								// A predicate with no attribute reference is evaluated as script
								// first, so "5-1" turns into "4" and then counts as a position.
								if (0 > xpath.IndexOf("@")) {
									xpath = Evaluator.EvalToString(preds[m]);
								}
								// Positions are 1-based. A number out of range does not select
								// anything here and falls through to the per-node test.
								if (Int32.TryParse(xpath, out n)) {
									// 数値かもしれない
									if (col == null) {
										if (0 < n && n <= xmlNodeList.Count) {	// n=rs.Length の場合も有りえるかもしれないので <= とする。たとえば、last() がタイプ数値
											el2 = xmlNodeList[n - 1];
											xmlNodeList.Clear();           //動的に新規作成
											xmlNodeList.Add(el2);
											continue;
										}
									} else {
										if (0 < n && n <= col.length) { // n=rs.Length の場合も有りえるかもしれないので <= とする。たとえば、last() がタイプ数値
											el2 = col.item(n - 1, n - 1) as IHTMLElement;
											xmlNodeList.Clear();           //動的に新規作成
											xmlNodeList.Add(el2);
											col = null;
											continue;
										}
									}						
								}
								if (col == null) {
									// The loop runs backwards so RemoveAt(i) never shifts a node
									// that has not been visited yet.
									for (Int32 i = xmlNodeList.Count - 1; 0 <= i; i--) {
										xpath = preds[m];
										xpath = Regex.Replace(xpath, @"\s*position\(\)", " " + (i + 1).ToString());		// last() はすでに置換済み
										// The text is embedded as an escaped literal, so quotes
										// inside it cannot end the string.
										xpath = Regex.Replace(xpath, @"\s*string\(\.\)", " " + ToScriptLiteral(xmlNodeList[i].innerText));
										xpath = Regex.Replace(xpath, @"\s*text\(\)", " " + ToScriptLiteral(xmlNodeList[i].innerText));						// string(.) と同じ
										xpath = Regex.Replace(xpath, @"\s*attribute::", " @");

										// Each @name is replaced by that node's attribute value.
										// The lookup here goes by property name, so class is asked
										// for as className. A missing attribute becomes ''.
										rs = regex.Matches(xpath);
										for (Int32 j2 = 0; j2 < rs.Count; j2++) {
											attr = rs[j2].Value.Substring(1).ToLower();
											if (attr == "class") {
												attr = "className";
											}
											attr = xmlNodeList[i].getAttribute(attr, 0) as String;
											xpath = xpath.Replace(rs[j2].Value, ToScriptLiteral(attr));
										}
										// "'x'='a'" becomes "'x'=='a'". The lookbehind leaves <=
										// and >= alone, and nothing is rewritten when "!=" appears
										// anywhere in the predicate.
										if (0 > xpath.IndexOf("!=") && 0 <= xpath.IndexOf("=")) {
											// 一文字でも多いといけないっぽい
											xpath = Regex.Replace(xpath, @"(?<![<>])=", "==");
										}
										// Hyphenated XPath functions are renamed, since '-' would
										// be parsed as minus in script.
										xpath = Regex.Replace(xpath, @"\band\b", " && ");
										xpath = Regex.Replace(xpath, @"\bor\b", " || ");
										xpath = Regex.Replace(xpath, @"\blocal-name", " local-name");
										xpath = Regex.Replace(xpath, @"\bstarts-with", " startswith");
										xpath = Regex.Replace(xpath, @"\bnormalize-space", " normalizespace");
										xpath = Regex.Replace(xpath, @"\bsubstring-before", " substringbefore");
										xpath = Regex.Replace(xpath, @"\bsubstring-after", " substringafter");
										xpath = Regex.Replace(xpath, @"\bstring-length", " stringlength");
										xpath = Regex.Replace(xpath, @"\bnumber", " Number");// remote syntax
										xpath = Regex.Replace(xpath, @"\bnot", " !");
										xpath = xpath.Trim();
										// A predicate that is not plainly true is tested further.
										// With '||', the node is kept if any child has one of the
										// listed tag names ("*" matches any child).
										if ("true" != Evaluator.EvalToString(xpath)) {
											// 述語に "|"（or）があるか それぞれ評価しす。
											String[] or = xpath.Replace("||", "$").Split('$');
											if (1 < or.Length) {
												Boolean sw = false;
												el2 = xmlNodeList[i] as IHTMLElement;
												col = el2.children as IHTMLElementCollection;
												for (Int32 j2 = 0; j2 < col.length; j2++) {
													for (Int32 k = 0; k < or.Length; k++) {
														or[k] = or[k].Trim();
														if ("*" == or[k]
																||
															// tagName を取得するときは要素名が大文字で取得されるが仕様は小文字
															String.Compare(or[k], (col.item(j2, j2) as IHTMLElement).tagName, true) == 0) {
															sw = true;
															break;
														}
													}
													if (sw) {
														break;
													}
												}
												if (!sw) {
													xmlNodeList.RemoveAt(i); // 動的に行数が削減される
												}
												col = null;
											} else {	//読みやすくするためダブらしている
														//if「いまのタグが次の子供タグ内にあるか」を調べるタグなら
												Match m2 = Regex.Match(xpath, @"[^0-9a-zA-Z]");
												// A bare word such as "[span]" keeps the node only
												// if it has a child with that tag. Anything else is
												// coerced with !!. For example "[@href]" becomes
												// "'...'", which is true when non-empty, and '' for
												// a missing href, which is false.
												if (!m2.Success) {
													Boolean sw = false;
													el2 = xmlNodeList[i] as IHTMLElement;
													col = el2.children as IHTMLElementCollection;
													for (Int32 j2 = 0; j2 < col.length; j2++) {
														if ("*" == xpath
															||
														// tagName を取得するときは要素名が大文字で取得されるが仕様は小文字
														String.Compare(xpath, (col.item(j2, j2) as IHTMLElement).tagName, true) == 0) {
															sw = true;
															break;
														}
													}
													if (!sw) {
														xmlNodeList.RemoveAt(i); // 動的に行数が削減される
													}
													col = null;
												} else if ("true" != Evaluator.EvalToString("!!(" + xpath + ")")) {
													xmlNodeList.RemoveAt(i);
												}
											}
										}
									}
								} else {
									// With a pending col, this keeps the matches in collection
									// order and then clears col.
									for (Int32 i = 0; i < col.length; i++) {
										xpath = preds[m];
										xpath = Regex.Replace(xpath, @"\s*position\(\)", " " + (i + 1).ToString());     // last() はすでに置換済み
										xpath = Regex.Replace(xpath, @"\s*string\(\.\)", " " + ToScriptLiteral((col.item(i, i) as IHTMLElement).innerText));
										xpath = Regex.Replace(xpath, @"\s*text\(\)", " " + ToScriptLiteral((col.item(i, i) as IHTMLElement).innerText));			// string(.) と同じ
										xpath = Regex.Replace(xpath, @"\s*attribute::", " @");

										rs = regex.Matches(xpath);
										for (Int32 j2 = 0; j2 < rs.Count; j2++) {
											attr = rs[j2].Value.Substring(1).ToLower();
											if (attr == "class") {
												attr = "className";
											}
											attr = (col.item(i, i) as IHTMLElement).getAttribute(attr, 0) as String;
											xpath = xpath.Replace(rs[j2].Value, ToScriptLiteral(attr));
										}
										if (0 > xpath.IndexOf("!=") && 0 <= xpath.IndexOf("=")) {
											// 一文字でも多いといけないっぽい
											xpath = Regex.Replace(xpath, @"(?<![<>])=", "==");
										}
										xpath = Regex.Replace(xpath, @"\band\b", " && ");
										xpath = Regex.Replace(xpath, @"\bor\b", " || ");
										xpath = Regex.Replace(xpath, @"\bstarts-with", " startswith");
										xpath = Regex.Replace(xpath, @"\bnormalize-space", " normalizespace");
										xpath = Regex.Replace(xpath, @"\bsubstring-before", " substringbefore");
										xpath = Regex.Replace(xpath, @"\bsubstring-after", " substringafter");
										xpath = Regex.Replace(xpath, @"\bstring-length", " stringlength");
										xpath = Regex.Replace(xpath, @"\bnumber", " Number");// remote syntax
										xpath = Regex.Replace(xpath, @"\bnot", " !");
										xpath = xpath.Trim();
										if ("true" == Evaluator.EvalToString(xpath)) {
											xmlNodeList.Add(col.item(i, i) as IHTMLElement);
										} else {
											Match m2 = Regex.Match(xpath, @"[^0-9a-zA-Z]");
											if (!m2.Success) {
												Boolean sw = false;
												el2 = col.item(i, i) as IHTMLElement;
												IHTMLElementCollection col2 = el2.children as IHTMLElementCollection;
												for (Int32 j2 = 0; j2 < col2.length; j2++) {
													if ("*" == xpath
														||
													// tagName を取得するときは要素名が大文字で取得されるが仕様は小文字
													String.Compare(xpath, (col2.item(j2, j2) as IHTMLElement).tagName, true) == 0) {
														sw = true;
														break;
													}
												}
												if (sw) {
													xmlNodeList.Add(col.item(i, i) as IHTMLElement);
												}
											}
										}
									}
									col = null;
								}
							}
							#endregion 述語単位の評価
						} else if(col != null){
							// With no predicate, the pending collection is moved into the list as
							// it is.
							for (Int32 i = 0; i < col.length; i++) {
								xmlNodeList.Add(col.item(i, i) as IHTMLElement);
							}
							col = null;
						}


					}
					#endregion XPATH解析述語評価部分
				}
				// Duplicates are removed only within one alternative. The same node reached by two
				// alternatives is pushed twice.
				retNodeList.AddRange(xmlNodeList);
			}

			// result is a script array, filled through its push method by late binding.
			Type t = result.GetType();
			for(Int32 i=0; i<retNodeList.Count; ++i) {
				t.InvokeMember("push",
							   BindingFlags.InvokeMethod,
							   null, result, new Object[]{retNodeList[i]});
			}
		}

		/// <summary>
		/// Nulls and nodes already listed are skipped. The return value says whether the node was
		/// added.
		/// </summary>
		private bool AddNode(List<IHTMLElement> nodeList, IHTMLElement el) {
			if(el == null || nodeList.Contains(el)) {
				return false;
			}
			nodeList.Add(el);
			return true;
		}

		private static String ToScriptLiteral(String value) {
			StringBuilder sb = new StringBuilder("'");
			if (value != null) {
				foreach (Char c in value) {
					if (Char.IsLetterOrDigit(c) || c == ' ') {
						sb.Append(c);
					} else {
						sb.Append("\\u").Append(((Int32)c).ToString("x4"));
					}
				}
			}
			sb.Append("'");
			return sb.ToString();
		}

		private List<Object> querySelectorAllSub(List<Object> inNodeList, String query, String virtualClass) {
			IHTMLDOMChildrenCollection col;
			List<Object> retNodeList = new List<Object>();
			for (Int32 i = 0; i < inNodeList.Count; i++) {
				col = null;
				Object target = inNodeList[i];
				try {
					if(target is IDocumentSelector) {
						col = (target as IDocumentSelector).querySelectorAll(query);
					} else if(target is IElementSelector && target is IHTMLElement) {
						// A query starting with '>' is prefixed with the element's own tag name,
						// so ">span" on a DIV is sent as "DIV>span".
						if (query.StartsWith(">")) {
							col = (target as IElementSelector).querySelectorAll((target as IHTMLElement).tagName + query); // fubIE では ">SPAN" がエラー。"div>span" がOK
						} else {
							col = (target as IElementSelector).querySelectorAll(query);
						}
					} else {
						continue;
					}
				} catch(Exception e) {
					throw new Exception("querySelector error(" + e.Message + "):" + query);
				}
			
				if(col.length != 0) {
					// Only ":last-of-type" yields results. Any other virtualClass returns an empty
					// list.
					switch(virtualClass) {
					case ":last-of-type":
						// :last-of-type を処理する部分
						for (Int32 j = 0; j < col.length; j++) {
							// should_not_fail = document.querySelector('#main :last-of-type');
							IHTMLElement el = col.item(j) as IHTMLElement;
							IHTMLDOMNode dom = el as IHTMLDOMNode;
							Boolean sw = true;
							// An element is kept only if no later sibling has the same tag name.
							while (dom != null) {
								if (dom is IHTMLElement && !dom.Equals(el) && (dom as IHTMLElement).tagName == el.tagName) {
									sw = false;
									break;
								}
								dom = dom.nextSibling;
							}
							if (sw) {
								retNodeList.Add(el);
							}
						}
						break;
					}
				}
			}
			return retNodeList;
		}

		public void querySelector(Object contextNode, String query, Object result) {
			IHTMLElement node = null;

			Type t = result.GetType();
			
			// The position must be above 0. A query that starts with ":last-of-type" goes down the
			// plain path below.
			if(0<query.IndexOf(":last-of-type") ) {
				// Comma parts are tried in order, and the first one that finds a node supplies the
				// single result.
				String[] qs = query.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				for(Int32 i=0; i<qs.Length; i++) {
					if(qs[i].IndexOf(":last-of-type") < 0) {
						try {
							if(contextNode is IDocumentSelector) {
								node = (contextNode as IDocumentSelector).querySelector(qs[i]);
							} else if(contextNode is IElementSelector) {
								node = (contextNode as IElementSelector).querySelector(qs[i]);
							} else {
								break;
							}
						} catch(Exception e) {
							throw new Exception("querySelector error(" + e.Message + "):" + qs[i]);
						}
						if(node != null) {
							t.InvokeMember("push",
										BindingFlags.InvokeMethod,
										null, result, new Object[]{node});
							break;
						}
						continue;
					}
					List<Object> parentNodeList = new List<Object>();
					parentNodeList.Add(contextNode);
					// "ul:last-of-type li:last-of-type" is split at the first marker. The matches
					// are filtered, and the rest, " li:last-of-type", is handled the same way from
					// those nodes.
					while(0<qs[i].IndexOf(":last-of-type")) {
						String[] def = qs[i].Split(new String[]{":last-of-type"}, 2, StringSplitOptions.None);
						parentNodeList = querySelectorAllSub(parentNodeList, def[0], ":last-of-type");
						qs[i] = def[1];
					}
					if (0 < parentNodeList.Count) {
						// If nothing follows the last marker, the first filtered node is the
						// answer.
						if (qs[i] == "") {
							t.InvokeMember("push",
										   BindingFlags.InvokeMethod,
										   null, result, new Object[] { parentNodeList[0] });
							break;		// 事前に処理済みだもんね
						}

						for (Int32 j=0; j<parentNodeList.Count; j++) {
							if(parentNodeList[j] is IElementSelector && parentNodeList[j] is IHTMLElement) {
								// The remaining selector is prefixed with each node's tag name.
								// The first node that matches ends the call.
								node = (parentNodeList[j] as IElementSelector).querySelector((parentNodeList[j] as IHTMLElement).tagName+qs[i]);
								if (node != null) {
									t.InvokeMember("push",
										BindingFlags.InvokeMethod,
										null, result, new Object[] { node });
									return;	// 事前に処理済みだもんね
								}
							}
						}
					}
				}
			} else {
				try {
					if(contextNode is IDocumentSelector) {
						node = (contextNode as IDocumentSelector).querySelector(query);
					} else if(contextNode is IElementSelector) {
						node = (contextNode as IElementSelector).querySelector(query);
					} else {
						return;
					}
				} catch(Exception e) {
					throw new Exception("querySelector error(" + e.Message + "):" + query);
				}
				// This pushes even when nothing matched, so result always receives one entry here,
				// possibly null.
				t.InvokeMember("push",
							   BindingFlags.InvokeMethod,
							   null, result, new Object[]{node});
			}
		}

		public void querySelectorAll(Object contextNode, String query, Object result) {
			Type t = result.GetType();
			IHTMLDOMChildrenCollection col;
			List<Object> parentNodeList = new List<Object>();
			parentNodeList.Add(contextNode);
			Object rootNode = contextNode;
			// Each comma part is run from the original context node. Overlaps between parts are
			// not removed.
			if(0<query.IndexOf(":last-of-type") ) {
				String[] qs = query.Split(new char[]{','}, StringSplitOptions.RemoveEmptyEntries);
				for(Int32 i=0; i<qs.Length; i++) {
					contextNode = rootNode;
					if(qs[i].IndexOf(":last-of-type") < 0) {
						col = null;
						try {
							if(contextNode is IDocumentSelector) {
								col = (contextNode as IDocumentSelector).querySelectorAll(qs[i]);
							} else if(contextNode is IElementSelector) {
								col = (contextNode as IElementSelector).querySelectorAll(qs[i]);
							} else {
								break;
							}
						} catch(Exception e) {
							throw new Exception("querySelectorAll error(" + e.Message + "):" + qs[i]);
						}
						for(Int32 j=0; j<col.length; j++) {
							t.InvokeMember("push",
										   BindingFlags.InvokeMethod,
										   null, result, new Object[]{col.item(j)});
						}
						continue;
					}
					parentNodeList = new List<Object>();
					parentNodeList.Add(rootNode);
					while(0<qs[i].IndexOf(":last-of-type")) {
						String[] def = qs[i].Split(new String[]{":last-of-type"}, 2, StringSplitOptions.None);
						parentNodeList = querySelectorAllSub(parentNodeList, def[0], ":last-of-type");
						qs[i] = def[1];
					}
					// If nothing follows the last marker, the filtered nodes themselves are the
					// results.
					if(qs[i] == "") {
						for (Int32 j=0; j<parentNodeList.Count; j++) {
							t.InvokeMember("push",
										   BindingFlags.InvokeMethod,
										   null, result, new Object[]{parentNodeList[j]});
						}
					} else {
						for(Int32 j=0; j<parentNodeList.Count; j++) {
							col = null;
							try {
								contextNode = parentNodeList[j];
								if (contextNode is IDocumentSelector) {
									col = (contextNode as IDocumentSelector).querySelectorAll(qs[i]);
								} else if(contextNode is IElementSelector) {
									col = (contextNode as IElementSelector).querySelectorAll(qs[i]);
								} else {
									return;
								}
							} catch(Exception e) {
								throw new Exception("querySelectorAll error(" + e.Message + "):" + qs[i]);
							}
							for(Int32 k=0; k<col.length; k++) {
								t.InvokeMember("push",
											   BindingFlags.InvokeMethod,
											   null, result, new Object[]{col.item(k)});
							}
						}
					}
				}
			} else {
				for(Int32 i=0; i<parentNodeList.Count; i++) {
					col = null;
					try {
						contextNode = parentNodeList[i];
						if(contextNode is IDocumentSelector) {
							col = (contextNode as IDocumentSelector).querySelectorAll(query);
						} else if(contextNode is IElementSelector) {
							col = (contextNode as IElementSelector).querySelectorAll(query);
						} else {
							break;
						}
					} catch(Exception e) {
						throw new Exception("querySelectorAll error(" + e.Message + "):" + query);
					}
					for(Int32 j=0; j<col.length; j++) {
						t.InvokeMember("push",
									   BindingFlags.InvokeMethod,
									   null, result, new Object[]{col.item(j)});
					}
				}
			}
		}

		public String getFinalUrl(String url) {
			HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
			// HEAD with a 30-second timeout. Redirects are followed by HttpWebRequest, and
			// ResponseUri is where they ended.
			request.Timeout = 30000;
			request.Method = "HEAD";

			GetProxy(url);
			if (_proxyIE != null) {
				request.Proxy = new System.Net.WebProxy(_proxyIE);
			}

			if (_UA == null) {
				StringBuilder buf = new StringBuilder(255);
				Int32 dwBufferLength = 0;
				// The user agent is read once per instance and then reused. A fixed string is used
				// when the session has none.
				UrlMkGetSessionOption(URLMON_OPTION_USERAGENT, buf, buf.Capacity, ref dwBufferLength, 0);
				_UA = buf.ToString();
				if (String.IsNullOrEmpty(_UA)) {
					_UA = "Mozilla/4.0 (fub Msxml2.XMLHTTP)";
				}
			}
			request.UserAgent = _UA;
			request.CookieContainer = GetCookie(url);

			HttpWebResponse response = null;
			try {
				response = (HttpWebResponse)request.GetResponse();
				return response.ResponseUri.AbsoluteUri;
			} catch(WebException exWeb) {
				HttpWebResponse res = (HttpWebResponse)exWeb.Response;
				// A 302 that arrives as an exception returns the raw Location header, which is not
				// combined with the request URL.
				if (res != null && res.StatusCode == HttpStatusCode.Found) {
					url = res.GetResponseHeader("Location");
					res.Close();
					return url;
				}
				if (res != null) {
					res.Close();
				}
			} finally {
				if(response != null) {
					response.Close();
				}
			}
			// On any other failure the input URL is returned unchanged.
			return url;
		}

		private CookieContainer GetCookie(String url) {
			CookieContainer cookies = new CookieContainer();
			StringBuilder cookieString;
			Int32 size = 0;
			try {
				// The first call passes no buffer and only gets the size the second call needs.
				if (InternetGetCookie(url, null, null, ref size)) {
					cookieString = new StringBuilder(size);
					if (InternetGetCookie(url, null, cookieString, ref size)) {
						// The browser joins cookies with ';', and SetCookies splits on ','. For
						// example, "a=1; b=2" becomes "a=1, b=2".
						cookies.SetCookies(new Uri(url), cookieString.ToString().Replace(';', ','));
					}
				}
			} catch {
			}
			return cookies;
		}

		private void GetProxy(String url) {
			RegistryKey reg = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings");
			if (reg != null) {
				Int32 enable = (Int32)reg.GetValue("ProxyEnable", 0);
				if (enable != 0) {
					_proxyIE = (String)reg.GetValue("ProxyServer");
				}
				reg.Close();

				if (_proxyIE != null) {
					// "http=p1:8080;https=p2:8443" selects per scheme, and a single entry applies
					// to every URL. The ':' keeps "http" from matching an https URL. If no scheme
					// matches, no proxy is set.
					String[] proxys = _proxyIE.Split(';');
					if (1 < proxys.Length) {
						_proxyIE = null;
						for(Int32 i=0; i<proxys.Length; i++) {
							String[] proxy = proxys[i].Split('=');
							if(2 == proxy.Length && url.StartsWith(proxy[0] + ":")) {
								_proxyIE = proxy[1];
								break;
							}
						}
					}
				}
			}
		}

		public Object getenv(String scriptname, String key, Object defaultValue) {
			// Keys are "scriptname.key", so scripts cannot read each other's values unless they
			// pass the other name.
			String allkey = scriptname + "." + key;
			if(Config.Instance.ScriptEnv.ContainsKey(allkey)) {
				return Config.Instance.ScriptEnv[allkey];
			}
			return defaultValue;
		}

		public void setenv(String scriptname, String key, Object value) {
			try {
				String allkey = scriptname + "." + key;
				// Line breaks in strings are stored as the literal characters \r\n.
				if("System.String" == value.GetType().ToString()) {
					value = value.ToString().Replace("\r\n", "\\r\\n");
				}

				if(Config.Instance.ScriptEnv.ContainsKey(allkey)) {
					// An empty string removes an existing key. For a key not yet present it is
					// stored as it is.
					if(value == null || String.Empty.Equals(value)) {
						Config.Instance.ScriptEnv.Remove(allkey);
					} else {
						Config.Instance.ScriptEnv[allkey] = value;
					}
				} else {
					Config.Instance.ScriptEnv.Add(allkey, value);
				}
			} catch {
			}
		}

		public void registerMenu(String scriptname, String menuText, Object callbackFunction) {
			// Keys are "scriptname:menuText". Registering the same text again replaces the
			// callback.
			String key = scriptname + ":" + menuText;
			if(Config.Instance.ScriptMenu.ContainsKey(key)) {
				Config.Instance.ScriptMenu[key] = callbackFunction;
				return;
			}
			Config.Instance.ScriptMenu.Add(key, callbackFunction);
		}

		/// <summary>
		/// 文字コードを変換
		/// </summary>
		/// <param name="srcCharset">変換前の文字コード種別(iso-2022-jp,euc-jp,shift_jis等)</param>
		/// <param name="dstCharset">変換後の文字コード種別(iso-2022-jp,euc-jp,shift_jis等)</param>
		/// <param name="target">変換対象のバイト配列</param>
		public String ConvertEncoding(String srcCharset, String dstCharset, Byte[] target) {
			// Unknown charset names throw here.
			Encoding srcEnc = Encoding.GetEncoding(srcCharset);
			Encoding dstEnc = Encoding.GetEncoding(dstCharset);
			// 変換を実行
			return dstEnc.GetString(Encoding.Convert(srcEnc, dstEnc, target));
		}

		public String combineURL(fubhtml.IHTMLDocument2 document, String url) {
			return HtmlFunctions.CombineUrl(document, url);
		}

		public Object createDomFromString(IHTMLDocument2 document, String html) {
			IHTMLElement el = document.createElement("div");
			Regex reg;
			// The tags are stripped because the markup goes into a div's innerHTML. The div is
			// created but never attached to the document.
			reg = new Regex(@"<\s*html[^>]*>", RegexOptions.IgnoreCase);
			html = reg.Replace(html, "");
			reg = new Regex(@"</\s*html\s*>", RegexOptions.IgnoreCase);
			html = reg.Replace(html, "");
			el.innerHTML = html;
			return el;
		}

		public Object createDom(IHTMLDocument2 document, Byte[] responseBody) {
			// The body is decoded with the current page's charset.
			return createDomFromString(document, ConvertEncoding(document.charset, "utf-8", responseBody));
		}

		public String migemo(String input) {
			try {
				// If migemo is missing or the query fails, the input comes back unchanged.
				if (Config.Instance.migemo == null) {
					return input;
				}
				return Config.Instance.migemo.Query(input);
			} catch {
				return input;
			}
		}

		/// <summary>
		/// The accessors are empty. Subscribers are never stored, so this event never fires.
		/// </summary>
		event fubRequestDataEventHandler IExternalObject.AddSearchProviderEvent {
			add { }
			remove { }
		}

		public event fubRequestDataEventHandler GetUnsafeObjectsEvent;
		public Object GetUnsafeObjects(String tag) {
			if(GetUnsafeObjectsEvent == null || String.IsNullOrEmpty(tag)) {
				return null;
			}
			fubRequestDataEvent e = new fubRequestDataEvent(tag);
			// The handler must set e.Data before it returns. Without a handler, or with an empty
			// tag, the result is null.
			GetUnsafeObjectsEvent(null, e);
			return e.Data;
		}
#endregion
	}
}
