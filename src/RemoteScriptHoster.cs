/*
 * Hoster job that finds a script path between two markers in the page. It downloads that script
 * from a URL built from a fixed prefix and the host name, then returns the first link the script
 * contains.
 */
using System;
using System.Collections.Generic;
using System.Net;
using TinyDownloader.Sites;

sealed class RemoteScriptHoster : HosterDownloadJob {
	public RemoteScriptHoster()
		: base() {
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string GetHostName() {
		return "<decrypt-string>";
	}

	public override string ParseDownloadUrl(string html) {
		int start = html.IndexOf("<start-marker>");

		if (start >= 0) {
			int end = html.IndexOf("<end-marker>", start + 5);
			if (end < 0) {
				return String.Empty;
			}
			// The path starts five characters past the start of the start marker: start 10 and end
			// 30 give the 15 characters from index 15.
			string scriptUrl = "<script-url>" + this.GetHostName() + html.Substring(start + 5, end - start - 5);

			string script;
			using (var webClient = new WebClient()) {
				script = webClient.DownloadString(scriptUrl);
			}

			List<string> links = ExtractMatches(script, "<link-pattern>", false);
			return links[0];
		}

		return String.Empty;
	}
}
