/*
 * Test form for HTTP experiments. One button posts the username and password fields as a
 * URL-encoded login to the address in the URL box, then lists the response headers and cookies.
 * Another button copies a fixed URL to a local file with resume, and Clear empties the list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Web;

public sealed class HttpTestForm : Form
{
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.TextBox txtUsername;
    private System.Windows.Forms.TextBox txtPassword;
    private System.Windows.Forms.Button btnSetGet;
    private System.Windows.Forms.TextBox txtUrl;
    private System.Windows.Forms.ListBox listBox;
    private System.Windows.Forms.Button btnClear;
    private System.Windows.Forms.Button btnBug;
    private System.Windows.Forms.Button myButton;
    public CookieContainer Cookies = new CookieContainer();

    public HttpTestForm()
    {
        this.InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
            this.components.Dispose();

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.txtUsername = new System.Windows.Forms.TextBox();
        this.txtPassword = new System.Windows.Forms.TextBox();
        this.btnSetGet = new System.Windows.Forms.Button();
        this.txtUrl = new System.Windows.Forms.TextBox();
        this.listBox = new System.Windows.Forms.ListBox();
        this.btnClear = new System.Windows.Forms.Button();
        this.btnBug = new System.Windows.Forms.Button();
        this.myButton = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // txtUsername
        // 
        this.txtUsername.Location = new System.Drawing.Point(39, 91);
        this.txtUsername.Name = "txtUsername";
        this.txtUsername.Size = new System.Drawing.Size(130, 22);
        this.txtUsername.TabIndex = 0;
        this.txtUsername.Text = "username";
        // 
        // txtPassword
        // 
        this.txtPassword.Location = new System.Drawing.Point(197, 92);
        this.txtPassword.Name = "txtPassword";
        this.txtPassword.Size = new System.Drawing.Size(126, 22);
        this.txtPassword.TabIndex = 0;
        this.txtPassword.Text = "password";
        // 
        // btnSetGet
        // 
        this.btnSetGet.Location = new System.Drawing.Point(350, 91);
        this.btnSetGet.Name = "btnSetGet";
        this.btnSetGet.Size = new System.Drawing.Size(75, 23);
        this.btnSetGet.TabIndex = 1;
        this.btnSetGet.Text = "SetGET";
        this.btnSetGet.UseVisualStyleBackColor = true;
        this.btnSetGet.Click += new System.EventHandler(this.btnSetGet_Click);
        // 
        // txtUrl
        // 
        this.txtUrl.Location = new System.Drawing.Point(39, 21);
        this.txtUrl.Name = "txtUrl";
        this.txtUrl.Size = new System.Drawing.Size(397, 22);
        this.txtUrl.TabIndex = 0;
        this.txtUrl.Text = "http://files.example/d5b7c20ls64n/sample_video.wmv.html";
        // 
        // listBox
        // 
        this.listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
        this.listBox.FormattingEnabled = true;
        this.listBox.ItemHeight = 16;
        this.listBox.Location = new System.Drawing.Point(39, 142);
        this.listBox.Name = "listBox";
        this.listBox.ScrollAlwaysVisible = true;
        this.listBox.Size = new System.Drawing.Size(694, 308);
        this.listBox.TabIndex = 2;
        // 
        // btnClear
        // 
        this.btnClear.Location = new System.Drawing.Point(39, 466);
        this.btnClear.Name = "btnClear";
        this.btnClear.Size = new System.Drawing.Size(75, 23);
        this.btnClear.TabIndex = 1;
        this.btnClear.Text = "Clear";
        this.btnClear.UseVisualStyleBackColor = true;
        this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
        // 
        // btnBug
        // 
        this.btnBug.Location = new System.Drawing.Point(111, 525);
        this.btnBug.Name = "btnBug";
        this.btnBug.Size = new System.Drawing.Size(75, 23);
        this.btnBug.TabIndex = 3;
        this.btnBug.Text = "btnBug";
        this.btnBug.UseVisualStyleBackColor = true;
        this.btnBug.Click += new System.EventHandler(this.btnBug_Click);
        // 
        // myButton
        // 
        this.myButton.Location = new System.Drawing.Point(272, 496);
        this.myButton.Name = "myButton";
        this.myButton.Size = new System.Drawing.Size(75, 23);
        this.myButton.TabIndex = 4;
        this.myButton.Text = "myButton";
        this.myButton.UseVisualStyleBackColor = true;
        this.myButton.Click += new System.EventHandler(this.myButton_Click);
        // 
        // LoginForm
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(745, 589);
        this.Controls.Add(this.myButton);
        this.Controls.Add(this.btnBug);
        this.Controls.Add(this.listBox);
        this.Controls.Add(this.btnClear);
        this.Controls.Add(this.btnSetGet);
        this.Controls.Add(this.txtPassword);
        this.Controls.Add(this.txtUrl);
        this.Controls.Add(this.txtUsername);
        this.Name = "LoginForm";
        this.Text = "LoginForm";
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    private void btnSetGet_Click(object sender, EventArgs e)
    {
        HttpWebRequest req = CreateRequest(txtUrl.Text);
        req.Method = "POST";
        req.ContentType = "application/x-www-form-urlencoded";
        // Redirects are off so the headers and cookies listed belong to the login response itself,
        // not to the page it redirects to.
        req.AllowAutoRedirect = false;

        string username = "username=" + HttpUtility.UrlEncode(this.txtUsername.Text);
        string password = "&password=" + HttpUtility.UrlEncode(this.txtPassword.Text);
        string loginParams = username + password + "&submit_login=submit";

        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(loginParams);

        // ContentLength has to be set before the request stream is opened.
        req.ContentLength = bytes.Length;
        // This replaces the fresh container that CreateRequest made, so cookies accumulate in
        // Cookies across clicks; without a container, resp.Cookies stays empty.
        req.CookieContainer = Cookies;

        using (Stream stream = req.GetRequestStream())
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
        {
            for (int i = 0; i < resp.Headers.Count; i++)
            {
                listBox.Items.Add(resp.Headers.Keys[i] + ":" + resp.Headers[i]);
            }
            listBox.Items.Add("");
            foreach (Cookie cook in resp.Cookies)
            {
                listBox.Items.Add(cook.Name + ":" + cook.Value);
            }
        }
    }

    /// <summary>
    /// Builds a POST request with 100-second timeouts, up to 100 followed redirects, a fixed
    /// browser user agent and its own empty cookie container. Callers adjust method and redirect
    /// settings afterwards.
    /// </summary>
    public static HttpWebRequest CreateRequest(string url)
    {
        HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(url);
        Request.ReadWriteTimeout = 100000;
        Request.Timeout = 100000;
        Request.AllowAutoRedirect = true;
        Request.MaximumAutomaticRedirections = 100;
        Request.Method = "POST";
        Request.UserAgent = "Mozilla/5.0 (Windows; U; Windows NT 6.1; de; rv:1.9.2) Gecko/20100115 Firefox/3.6 ( .NET CLR 3.5.30729)";
        Request.Accept = "text/plain";
        Request.CookieContainer = new CookieContainer();
        return Request;
    }

    private void btnClear_Click(object sender, EventArgs e)
    {
        listBox.Items.Clear();
    }

    private void btnBug_Click(object sender, EventArgs e)
    {
        string filePath = @"d:\1\Video.flv";

        HttpWebRequest Request = DownloadJob.CreateRequest("http://files.example/download/sample_video.flv");
        // If part of the file is already on disk, this asks for the bytes from its current length
        // onward.
        if (File.Exists(filePath))
        {
            Request.AddRange((int)new FileInfo(filePath).Length);
        }

        // A 206 Partial Content answer means the server honoured the range, so the data is
        // appended; any other status rewrites the file from the start.
        using (WebResponse Response = Request.GetResponse())
        using (Stream Stream1 = Response.GetResponseStream())
        using (FileStream Stream2 = new FileStream(filePath, ((HttpWebResponse)Response).StatusCode == HttpStatusCode.PartialContent ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
        {
            byte[] Buffer = new byte[5000];
            int BytesSize = 0;
            // Copies in 5000-byte chunks until Read returns 0 at the end of the stream.
            while ((BytesSize = Stream1.Read(Buffer, 0, Buffer.Length)) > 0)
            {
                Stream2.Write(Buffer, 0, BytesSize);
            }
        }
    }

    private void myButton_Click(object sender, EventArgs e)
    {
    }
}
