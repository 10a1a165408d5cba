/*
 * Parses a URL-like string into its scheme, its path and query arguments with decoded values.
 */
using UnityEngine;
using System.Collections.Generic;

public struct UniWebViewMessage {
	public string rawMessage { get; private set; }
	public string scheme { get; private set; }
	public string path { get; private set; }
	public Dictionary<string, string> args { get; private set; }

	public UniWebViewMessage(string rawMessage) {
		this.rawMessage = rawMessage;

		string[] pathThree = rawMessage.Split(new string[]{"://"}, System.StringSplitOptions.None);
		if(pathThree.Length >= 2) {

			scheme = pathThree[0];

			string remain = string.Empty;
			// Any later "://" pieces are joined without the separator.
			for (int i=1; i < pathThree.Length; i++) {
 				remain += pathThree[i];
			}

			string[] pathAndQuery = remain.Split("?"[0]);
			path = pathAndQuery[0];
			args = new Dictionary<string, string>();

			if(pathAndQuery.Length > 1) {
				string[] kvStrings = pathAndQuery[1].Split("&"[0]);

				foreach(string kvString in kvStrings) {
					// Pieces with no '=' are skipped, text after a second '=' is dropped, a
					// repeated key keeps its last value, and keys are not unescaped.
					string[] kv = kvString.Split("="[0]);
					if(kv.Length > 1) {
						args[kv[0]] = WWW.UnEscapeURL(kv[1]);
					}
				}
			}

		} else {
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: "+rawMessage);
		}
	}
}
