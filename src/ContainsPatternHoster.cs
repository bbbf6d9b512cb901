/*
 * Hoster job for adult pages that HTML-decodes and then URL-decodes the page, extracts links with
 * the inherited linkPattern, and returns the first link containing either of two fixed substrings,
 * or an empty string when none does. It reports no resume support.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

sealed class ContainsPatternHoster : HosterDownloadJob {
	public ContainsPatternHoster()
		: base() {
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string GetHostName() {
		return "<decrypt-string>";
	}

	public override bool SupportsResume() {
		return false;
	}

	public override string ParseDownloadUrl(string html) {
		var result = HttpUtility.HtmlDecode(html);
		result = HttpUtility.UrlDecode(result);

		List<string> links = ExtractMatches(result, linkPattern, false);

		foreach (string link in links) {
			string[] patterns = new string[] { "<first-pattern>", "<second-pattern>" };

			// Patterns are checked per link, so link order decides the winner before pattern order
			// does.
			foreach (string pattern in patterns) {
				if (link.Contains(pattern))
					return link;
			}
		}

		return String.Empty;
	}
}
