using System;
using UnityEngine;

/// <summary>
/// Opens the platform's mail client with a new message.
/// </summary>
public static class SendMail
{
	public static void SendEmail(string _to, string _subject, string _body)
	{
		// Subject and body are escaped so spaces, commas and line breaks survive in the mailto link.
		Application.OpenURL("mailto:" + _to + "?subject=" + Uri.EscapeDataString(_subject) + "&body=" + Uri.EscapeDataString(_body));
	}
}
