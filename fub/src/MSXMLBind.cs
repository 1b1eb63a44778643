/*
 * Wraps an XMLHTTP COM object created from its ProgID and forwards each method and property to the
 * object of the same name by late-bound reflection. The usual XMLHTTP order applies: open, then
 * any setRequestHeader calls, then send, then readyState, status and the response members. Every
 * value passes through as object, so callers cast results themselves. Only open checks its
 * arguments, and only responseText hides failures.
 */
using System;
namespace fub
{
 /// <summary>
 /// MSXMLBind の概要の説明です。
 /// </summary>
 public class MSXMLBind
 {
  private object _msxml;

  public MSXMLBind()
  {
   try
   {
    // Tries the Msxml2 ProgID first and falls back to Microsoft.XMLHTTP if that throws; if the
    // fallback also fails, its exception leaves the constructor.
    _msxml = System.Activator.CreateInstance(System.Type.GetTypeFromProgID("Msxml2.XMLHTTP"));
   }
   catch
   {
    _msxml = System.Activator.CreateInstance(System.Type.GetTypeFromProgID("Microsoft.XMLHTTP"));
   }
  }
  //----

  public void abort()
  {
   // Like the other members, this calls the COM member of the same name through InvokeMember and
   // passes the arguments in order.
   _msxml.GetType().InvokeMember("abort", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, null);
  }
  //----

  public object getAllResponseHeaders()
  {
   return _msxml.GetType().InvokeMember("getAllResponseHeaders", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, null);
  }
  //----

  public object getResponseHeader(string bstrHeader)
  {
   return _msxml.GetType().InvokeMember("getResponseHeader", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, new object[] { bstrHeader });
  }
  //----

  public object onreadystatechange
  {
   set
   {
    // Set-only; the value is handed to the COM object as its ready-state callback.
    _msxml.GetType().InvokeMember("onreadystatechange", System.Reflection.BindingFlags.SetProperty,
     null, _msxml, new object[] { value });
   }
  }
  //----

  public void open(string bstrMethod, string bstrUrl, object varAsync, object bstrUser, object bstrPassword)
  {
   // A null or empty URL returns without opening anything.
   if(Common.IsNull(bstrUrl))
    return;
    
   if(bstrUrl.StartsWith("http://") || bstrUrl.StartsWith("https://") || bstrUrl.StartsWith("ftp://"))
   {
    // Building the Uri also throws for a malformed URL that has an accepted prefix.
    System.Uri uri = new System.Uri(bstrUrl);
    if(uri.IsFile)
     throw new Exception("リクエストされたURLに誤りがあります。:" + bstrUrl);
   }
   else
   {
    throw new Exception("リクエストされたURLに誤りがあります。:" + bstrUrl);
   }
    
   _msxml.GetType().InvokeMember("open", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, new object[] { bstrMethod, bstrUrl, varAsync, bstrUser, bstrPassword });
  }
  //----

  public object readyState
  {
   get
   {
    return _msxml.GetType().InvokeMember("readyState", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
   }
  }
  //----

  public object responseBody
  {
   get
   {
    return _msxml.GetType().InvokeMember("responseBody", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
   }
  }
  //----

  public object responseStream
  {
   get
   {
    return _msxml.GetType().InvokeMember("responseStream", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
   }
  }
  //----

  public object responseText
  {
   get
   {
    // Any exception here is swallowed and the getter returns null, unlike the other getters.
    try
    {
     return _msxml.GetType().InvokeMember("responseText", System.Reflection.BindingFlags.GetProperty,
      null, _msxml, null);
    }
    catch{}
    return null;
   }
  }
  //----

  public object responseXML
  {
   get
   {
    var Response = _msxml.GetType().InvokeMember("responseXML", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
    return Response;
   }
  }
  //----

  public void send(object varBody)
  {
   _msxml.GetType().InvokeMember("send", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, new object[] { varBody });
  }
  //----

  public void setRequestHeader(string bstrHeader, string bstrValue)
  {
   _msxml.GetType().InvokeMember("setRequestHeader", System.Reflection.BindingFlags.InvokeMethod,
    null, _msxml, new object[] { bstrHeader, bstrValue });
  }
  //----

  public object status
  {
   get
   {
    return _msxml.GetType().InvokeMember("status", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
   }
  }
  //----

  public object statusText
  {
   get
   {
    return _msxml.GetType().InvokeMember("statusText", System.Reflection.BindingFlags.GetProperty,
     null, _msxml, null);
   }
  }
  //----
 }
}
