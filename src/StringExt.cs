using System;
using System.Net;
using System.Text;

public static class StringExt {
	/// <summary>
	/// The MD5 of the UTF-8 bytes as lowercase hex, e.g. for Gravatar keys.
	/// </summary>
	public static string MD5(string s) {
		return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(s)));
	}

	/// <summary>
	/// Turns HTML entities such as "&amp;amp;" or "&amp;#39;" back into their characters.
	/// </summary>
	public static string DecodeHtmlChars(this string s) {
		return WebUtility.HtmlDecode(s);
	}
}
