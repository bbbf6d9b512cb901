/*
 * Hoster job that takes the first link matched in the decoded page, rewrites one piece of text,
 * deletes another and cuts off everything from the first '#'.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

sealed class SplitLinkHoster : HosterDownloadJob {
	public SplitLinkHoster()
		: base() {
	}

	public override string GetHostName() {
		return "<decrypt-string>";
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string ParseDownloadUrl(string html) {
		var result = HttpUtility.HtmlDecode(html);
		result = HttpUtility.UrlDecode(result);

		List<string> links = ExtractMatches(result, "<link-pattern>", false);
		if (links.Count == 0) {
			return String.Empty;
		}
		string link = links[0];
		link = link.Replace("<old-text>", "<new-text>").Replace("<removed-text>", String.Empty);

		// Split keeps the part before the first '#', or the whole link when there is none: "a/b#c"
		// gives "a/b".
		return link.Split('#')[0];
	}
}
