/*
 * Hoster job reporting the host name AdPu.xyz. It extracts links from the HTML-decoded page and
 * URL-decodes each one. A link naming uploaded.net, ul.to or ul.net is preferred over the first
 * link found, and with no links the result is an empty string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using TinyDownloader.Sites;

sealed class MultiPatternHoster : HosterDownloadJob {
	public MultiPatternHoster()
		: base() {
	}

	public override string GetHostName() {
		return "AdPu.xyz";
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string ParseDownloadUrl(string html) {
		var result = HttpUtility.HtmlDecode(html);

		List<string> links = ExtractMatches(result, linkPattern, true);
		List<string> noDupes = new List<string>();

		for (int i = 0; i < links.Count; i++) {
			// Decoding happens per link after extraction, so it cannot change what the pattern
			// matched.
			string link = HttpUtility.UrlDecode(links[i]);

			noDupes.Add(link);
		}

		if (noDupes.Count > 0) {
			foreach (string sl in noDupes) {
				if (sl.Contains("uploaded.net")) {
					return sl;
				}
				else if (sl.Contains("ul.to")) {
					return sl;
				}
				else if (sl.Contains("ul.net")) {
					return sl;
				}
			}

			return noDupes[0];
		}
		else {
			return String.Empty;
		}
	}

	public override bool SupportsResume() {
		return false;
	}
}
