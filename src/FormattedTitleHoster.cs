/*
 * Hoster job that builds its result from two page matches. The first match, stripped of a tag and
 * trimmed, goes through one format string, and the result is combined with the second cleaned
 * match through another.
 */
using System;
using System.Collections.Generic;
using System.Web;
using TinyDownloader.Sites;

sealed class FormattedTitleHoster : HosterDownloadJob {
	public FormattedTitleHoster()
		: base() {
	}

	public override string GetHostName() {
		return "<decrypt-string>";
	}

	public override HosterType GetHosterType() {
		return HosterType.Adult;
	}

	public override string ParseDownloadUrl(string html) {
		// Any exception, such as a pattern finding nothing so that matches[0] throws, yields an
		// empty string.
		try {
			var result = HttpUtility.HtmlDecode(html);
			result = HttpUtility.UrlDecode(result);

			List<string> matches = ExtractMatches(result, "<first-pattern>", false);
			string first = String.Format("<first-format>", matches[0].Replace("<tag>", String.Empty).Trim());

			matches = ExtractMatches(result, "<second-pattern>", false);
			string second = matches[0].Replace("<tag>", String.Empty).Trim();

			return String.Format("<result-format>", first, second);
		}
		catch {
			return String.Empty;
		}
	}
}
