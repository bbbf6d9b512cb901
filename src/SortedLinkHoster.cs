/*
 * Hoster job reporting the host name AdItAu. It extracts links from the HTML-decoded page, sorts
 * them and returns the first one naming uploaded.net, ul.to or ul.net. No match, or any exception,
 * gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows.Forms;
using TinyDownloader.Sites;

sealed class SortedLinkHoster : HosterDownloadJob {
	public SortedLinkHoster()
		: base() {
	}

	public override string GetHostName() {
		return "AdItAu";
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string ParseDownloadUrl(string html) {
		try {
			var result = HttpUtility.HtmlDecode(html);

			List<string> links = ExtractMatches(result, linkPattern, false);
			// Sorting with the default string comparer makes the choice depend on sort order, not
			// on page order.
			links.Sort();

			foreach (var link in links) {
				if (link.Contains("uploaded.net") ||
					link.Contains("ul.to") ||
					link.Contains("ul.net"))
					return link;
			}

			return String.Empty;
		}
		catch (Exception) {
			return String.Empty;
		}
	}

	public override bool SupportsResume() {
		return false;
	}
}
