/*
 * Probes HTTP URLs and lists the links on a web server's directory page. ValidPath reports whether
 * a URL answers without being redirected. GetDirectorieContents downloads the page and turns each
 * href into an absolute URL ending in a slash, blanking links that fall outside the requested
 * directory. Both methods use the shared static TimeOut.
 */
namespace LanvaVan.Utils
{
  using System;
  using System.Text;
  using System.Net;
  using System.IO;

  /// <summary>
  /// Defines a class that represents an InternetDirectory procedure.
  /// </summary>
  class InternetDirectory
  {
    /// <summary>
    /// Milliseconds, applied as HttpWebRequest.Timeout by both methods; changing it affects all
    /// later requests in the process.
    /// </summary>
    static int _TimeOut = 5000;

    /// <summary>
    /// Gets or sets the request timeout in milliseconds.
    /// </summary>
    public static int TimeOut
    {
      get { return InternetDirectory._TimeOut; }
      set { InternetDirectory._TimeOut = value; }
    }

    public static bool ValidPath(Uri Url)
    {
      bool valid = false;

      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
      request.Timeout = InternetDirectory.TimeOut;
      HttpWebResponse response = null;
      Stream streamResponse = null;

      try
      {
        response = (HttpWebResponse)request.GetResponse();

        // A URL counts as valid only if the final response URI equals the request URI, so a
        // redirected request reports false. Any exception also yields false, including HTTP error
        // statuses, which GetResponse throws as WebException.
        if (request.RequestUri == response.ResponseUri)
        {
          streamResponse = response.GetResponseStream();
          valid = true;
        }
      }
      catch
      {
      }
      finally
      {
        if (response != null)
        {
          response.Close();
        }
        if (streamResponse != null)
        {
          streamResponse.Close();
          streamResponse.Dispose();
        }
      }

      return valid;
    }

    public static string[] GetDirectorieContents(Uri Url)
    {
      StreamReader streamReader = null;
      Stream stream = null;      
      HttpWebRequest httpWebReq=null;
      HttpWebResponse httpWebResp=null;
      string content=string.Empty;
      httpWebReq=(HttpWebRequest)WebRequest.Create(Url);
      httpWebReq.Timeout = InternetDirectory.TimeOut;
      httpWebReq.Credentials = CredentialCache.DefaultCredentials;
      httpWebReq.AllowAutoRedirect=false;
      
      string[] retVal = null;

      try
      {                                                       
        httpWebResp = (HttpWebResponse)httpWebReq.GetResponse();
        stream = httpWebResp.GetResponseStream();
        Encoding enc = Encoding.GetEncoding("utf-8");
        streamReader = new StreamReader(stream, enc);
        content = streamReader.ReadToEnd();
      }
      catch (WebException)
      {
        // Network failures and HTTP error statuses give an empty list instead of an exception.
        return new string[0];
      }
      catch (Exception ex)
      {
        if (streamReader != null) { streamReader.Close(); }
        if (stream != null) { stream.Close(); }
        httpWebResp.Close();
        throw ex;
      }
      finally
      {
        if (streamReader != null)
        {
          streamReader.Close();
          streamReader.Dispose();
        }
        if (stream != null)
        {
          stream.Close();
          stream.Dispose();
        }
        if (httpWebResp != null)
        {
          httpWebResp.Close();
        }
      }

      // An empty page also gives an empty list.
      if (string.IsNullOrEmpty(content))
      {
        return new string[0];
      }
      else
      {
        // Splitting on the three spellings of href leaves the text before the first link in
        // segment 0, which is skipped; each later segment starts just after one href. A page with
        // two links gives three segments and a result of length two. Other letter cases are not
        // split.
        string[] segments = content.Split(new string[] { "HREF", "href", "Href" }, StringSplitOptions.RemoveEmptyEntries);
        retVal = new string[segments.Length-1];
        for (int segNr=1;segNr<segments.Length;segNr++)
        {
          string seg=segments[segNr];
          char[] searchC = new char[] { '"', '\'' };
          // The link is the text between the first quote character after href and the next
          // occurrence of that same quote character.
          int openQuote = seg.IndexOfAny(searchC);
          int linkStart = openQuote + 1; 
          int closeQuote = seg.IndexOf(seg[openQuote], linkStart);
          if (linkStart < 0 || closeQuote< 0)
          {
            throw new SystemException("Illegal directory format");
          }
          seg = seg.Substring(linkStart, closeQuote - linkStart);
          // Links not starting with a slash are appended to the requested path; the scheme, host
          // and any non-default port always come from the requested URL.
          if (!seg.StartsWith("/"))
          {
            seg = Url.AbsolutePath + seg;
          }
          // For example, a request for path /dir/ and a link sub produce path /dir/sub/ on the
          // same host.
          retVal[segNr - 1] = Url.Scheme + "://" + Url.DnsSafeHost + (Url.IsDefaultPort ? "" : ":" + Url.Port) + seg;
          if (!retVal[segNr-1].EndsWith("/"))
            retVal[segNr - 1]+='/';
          try
          {            
            Uri normUrl = new Uri(retVal[segNr - 1]);
            // Entries not below the requested URL, such as a parent link, or entries carrying a
            // query string are replaced by an empty string rather than removed, so the array
            // length stays equal to the number of hrefs.
            if (!normUrl.ToString().StartsWith(Url.ToString()) || normUrl.Query.Length > 0) 
            {
              retVal[segNr - 1] = string.Empty;
            }
          }
          catch
          {
            // A link that does not form a valid URI is blanked the same way.
            retVal[segNr - 1] = string.Empty;
          };
        }
      }
      return retVal;
    }    
  }
}
