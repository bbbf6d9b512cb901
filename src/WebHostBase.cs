/*
 * Base for login-based hoster jobs. Start runs RequestingDownload on an AsyncEnumerator, which
 * checks for stored credentials and calls the PrepareDownload and ResolveUrl hooks. It then issues
 * an asynchronous request to the resolved URL; when the response arrives it picks a file name and
 * calls PrepareParts. After that, OnDownloadRequested hands over to RunJob. Subclasses log in with
 * PostForm or SendGet, which share Cookies with the download request. Stop and Cancel both abort
 * the request and response and differ in the flag they set and how part downloaders are ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web;
using TinyDownloader.Data;
using TinyDownloader.Sites;
using Wintellect.Threading.AsyncProgModel;

abstract class WebHostBase : DownloadJob
{
    /// <summary>
    /// Holds a response body from PostForm or SendGet only when saving was requested; otherwise it
    /// keeps its earlier value.
    /// </summary>
    protected string ResponseText;
    /// <summary>
    /// Filled by PrerequisitesFulfilled at the start of each run, so subclasses can read the user
    /// name and password in PrepareDownload.
    /// </summary>
    public HostData Account;

    /// <summary>
    /// Session cookies shared by the login helpers, which reassign it from the request, and by the
    /// final download request.
    /// </summary>
    public CookieContainer Cookies = new CookieContainer();

    public virtual void PrepareDownload() { }

    public override HosterType GetHosterType() { return HosterType.File; }

    private bool PrerequisitesFulfilled(){
    	
    	// Settings are looked up by GetHostName, so the host name a subclass returns decides whose
    	// credentials are used.
    	Account = AppSettings.FindHost(this.GetHostName());
		if(Account==null || string.IsNullOrEmpty(Account.UserName) || string.IsNullOrEmpty(Account.Password ))
		{
			return false;
		}
		
		return true;
    }
    
    
    public override void Start(bool Resume = false)
    {
        isPauseRequested = false;
        SetBusy(true);

        AsyncEnumerator ae = new AsyncEnumerator();
        // With no synchronization context, the iterator resumes on whichever thread completes the
        // request, not on the caller's.
        ae.SyncContext = null;
        // OnDownloadRequested runs whenever the iterator finishes, including after the yield break
        // paths, so RunJob is reached in those cases as well.
        ae.BeginExecute(RequestingDownload(ae), OnDownloadRequested, null);


    }

    public virtual string ResolveUrl(string LinkFromText)
    {
        return LinkFromText;
    }

    private  IEnumerator<int> RequestingDownload(AsyncEnumerator ae)
    {
        if(!PrerequisitesFulfilled())
        {
        	GetItem().SetStatus(ItemStatus.Error);
        	GetItem().SetError("No logindata for this site!");
            yield break;
        }

        GetItem().SetStatus(ItemStatus.Downloading);

        try
        {
            GetItem().SetError("Logging in...");
            this.PrepareDownload();
            GetItem().SetError("Getting downloadlink...");
            // url is the inherited field that the download request uses; a null or relative result
            // fails the absolute-URI check below.
            url = ResolveUrl(GetItem().GetUrl());
            Uri UriResult;

            if (!Uri.TryCreate(url, UriKind.Absolute, out UriResult))
            {
                GetItem().SetStatus(ItemStatus.Error);
                yield break;
            }
        }
        catch (Exception exs)
        {
        	GetItem().SetStatus(ItemStatus.Error);
        	GetItem().SetError(exs.Message);
            
            yield break;
        }

        // A stop request is checked only here, after login and link resolution and before the
        // download request starts.
        if (IsStopRequested())
        {
        	GetItem().SetStatus(ItemStatus.Stopped);
            SetBusy(false);
            yield break;
        }
        request = CreateRequest(url);
        // Falls back to a new empty container if a subclass set Cookies to null.
        request.CookieContainer = Cookies == null ? new CookieContainer() : Cookies;
       
        try
        {
            // ae.End() supplies the callback that resumes the iterator; the yield return 1 below
            // tells AsyncEnumerator to wait for one completed operation.
            request.BeginGetResponse(ae.End(), null);
        }
        catch
        {
        	GetItem().SetStatus(ItemStatus.Error);
            yield break;
        }

        yield return 1;
        try
        {
            // DequeueAsyncResult hands back the result queued by that callback.
            response = (HttpWebResponse)request.EndGetResponse(ae.DequeueAsyncResult());

            // The response is disposed once naming and PrepareParts finish; the field still points
            // to it, so Stop and Cancel close it again inside a try.
            using (HttpWebResponse Response = response)
            {
                if (string.IsNullOrEmpty(GetItem().GetFileName()))
                {
                    GetItem().SetFileName(GetResponseFilename());
                    
                }
                PrepareParts();
            }
        }
        catch (WebException exWeb)
        {
            if (exWeb.Status == WebExceptionStatus.ProtocolError)
            {
            	// A protocol error carries an HTTP response, so the status code's name, such as
            	// NotFound, becomes the error text.
            	GetItem().SetError(((HttpWebResponse)exWeb.Response).StatusCode.ToString());
            	exWeb.Response.Close();
            }
            else
            {
            	GetItem().SetError(exWeb.Message);
            }
            GetItem().SetStatus(ItemStatus.Error);
        }
        catch (Exception ex)
        {
        	GetItem().SetError("Other exception: " + ex.Message);
        	GetItem().SetStatus(ItemStatus.Error);
        }
    }

	public override void Stop()
    {

        // Stop sets the pause flag, whereas Cancel sets the cancel flag and cancels parts instead
        // of aborting them.
        isPauseRequested = true;
        if (request != null)
        {
            try
            {
                // Each close step has its own try, so a failure in one step does not skip the
                // rest.
                request.Abort();
            }
            catch { }
        }

        if (response != null)
        {
            try
            {
                response.Close();
            }
            catch { }
        }

        if (partDownloaders != null)
        {
            for (int i = 0; i < partDownloaders.Count; i++)
            {
                if (partDownloaders[i] != null)
                {
                    partDownloaders[i].Abort();
                }
            }
        }
    }

	public override void Cancel()
    {
        isCancelRequested = true;
        if (request != null)
        {
            try
            {
                request.Abort();
            }
            catch { }
        }

        if (response != null)
        {
            try
            {
                response.Close();
            }
            catch { }
        }

        if (partDownloaders != null)
        {
            for (int i = 0; i < partDownloaders.Count; i++)
            {
                if (partDownloaders[i] != null)
                {
                    partDownloaders[i].Cancel();
                }
            }
        }
    }

    /// <summary>
    /// Prefers an F query parameter in the final response URI, then the Content-Disposition file
    /// name. An F value that cleans down to nothing returns null without trying the header.
    /// </summary>
    private string GetResponseFilename()
    {
        string AbsoluteUri = response.ResponseUri.ToString();
        if (AbsoluteUri.Contains("?"))
        {
            // The query is cut from the first '?', including it; ParseQueryString skips a leading
            // question mark.
            String Query = AbsoluteUri.Substring(AbsoluteUri.IndexOf('?'));
            NameValueCollection Values = HttpUtility.ParseQueryString(Query);
            String F = Values["F"];
            if (F != null)
            {
                return ToLocalFileName(F);
            }
        }


        string ContentDispositionHeader = response.Headers["Content-Disposition"];
        if (!String.IsNullOrEmpty(ContentDispositionHeader))
        {
            return ToLocalFileName(new System.Net.Mime.ContentDisposition(ContentDispositionHeader).FileName);
        }
        return null;
    }

    private static string ToLocalFileName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }
        // Keeps only the text after the last '/', '\' or ':', so "dir/sub\a:b.zip" becomes
        // "b.zip".
        name = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\', ':' }) + 1);
        name = NameCleaner.RemoveIllegalCharsFromFileName(name).Trim();
        // A name that is empty or made only of dots after cleaning returns null, which also
        // rejects "." and "..".
        if (name.Trim('.').Length == 0)
        {
            return null;
        }
        return name;
    }


	public static string GetLastUrlSegment(string url)
	{
		if (url.EndsWith("/"))
		{
			url = url.Substring(0, url.Length - 1);
		}

		int i = url.LastIndexOf('/');
		if (i > -1 && i < url.Length - 1)
		{
			return NameCleaner.RemoveIllegalCharsFromFileName(url.Substring(i + 1, url.Length - i - 1)).Trim();
		}
		return null;
	}


    #region Requests
    /// <summary>
    /// Posts PostContent as UTF-8 form data without following redirects, using Cookies as the
    /// request's container. It merges the response cookies into that container and then adds
    /// dot-less copies of the domain keys.
    /// </summary>
    public void PostForm(string Link, string PostContent,bool DoSaveHTMLDocument)
    {
        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "POST";
        Req.ContentType = "application/x-www-form-urlencoded";
        Req.AllowAutoRedirect = false;

        byte[] bytes = Encoding.UTF8.GetBytes(PostContent);

        Req.ContentLength = bytes.Length;
        Req.CookieContainer = this.Cookies;
        using (Stream s = Req.GetRequestStream())
        {
            s.Write(bytes, 0, bytes.Length);
        }
        using (HttpWebResponse Resp = ((HttpWebResponse)Req.GetResponse()))
        {
            Req.CookieContainer.Add(Resp.Cookies);
            //Pass over the HTML to ResponseText
            if (DoSaveHTMLDocument) ResponseText = new StreamReader(Resp.GetResponseStream()).ReadToEnd();

        }
        this.Cookies = Req.CookieContainer;
        AddDomainsWithoutDot(Cookies);
       
        
    }

    /// <summary>
    /// Uses the same cookie handling as PostForm, for a GET with no body where Link is the whole
    /// URL.
    /// </summary>
    public void SendGet(string Link, bool DoSaveHTMLDocument)
    {
        HttpWebRequest Req = CreateRequest(Link);
        Req.Method = "GET";
        Req.ContentType = "application/x-www-form-urlencoded";
        Req.AllowAutoRedirect = false;
        Req.CookieContainer = this.Cookies;

        using (HttpWebResponse Resp = ((HttpWebResponse)Req.GetResponse()))
        {
        
            Req.CookieContainer.Add(Resp.Cookies);
            //Pass over the HTML to ResponseText
            if (DoSaveHTMLDocument) ResponseText = new StreamReader(Resp.GetResponseStream()).ReadToEnd();
        }
        this.Cookies = Req.CookieContainer;
        AddDomainsWithoutDot(Cookies);
        
    }
    #endregion
    #region Helpers
    
    /// <summary>
    /// Reads CookieContainer's private m_domainTable through reflection. Each entry whose key
    /// starts with '.' is also stored under the key without the dot, so ".example.com" gains an
    /// "example.com" entry that points to the same value.
    /// </summary>
    private void AddDomainsWithoutDot(CookieContainer cc)
    {
        // get the private hashtable    
        Type masterType = typeof(CookieContainer);
        // Depends on the framework's private field name; if the field is absent, InvokeMember
        // throws.
        Hashtable domainHash = (Hashtable)masterType.InvokeMember("m_domainTable", BindingFlags.NonPublic|BindingFlags.Instance|BindingFlags.GetField, null, cc, new Object[] {});
        
        // add each key that starts with '.' again without the dot
        ArrayList keyList = new ArrayList(domainHash.Keys);
        // The keys are copied to a list first because the table gains entries inside the loop.
        foreach (String key in keyList) {
        	if (key[0] == '.') {
        		String newKey = key.Remove(0,1);
        		domainHash[newKey] = domainHash[key];
        	}
        }
    }
    
    
    /// <summary>
    /// Completion callback for the AsyncEnumerator; it ignores the result and always hands over to
    /// RunJob.
    /// </summary>
    private void OnDownloadRequested(IAsyncResult ar)
    {
        RunJob();
    }
    #endregion
}
