// Stand-in for UniWebView's UniWebViewMessage: a uniwebview:// link taken by the page, split into scheme, path and arguments.
using System;
using System.Collections.Generic;

public struct UniWebViewMessage
{
    public string RawMessage { get; private set; }
    public string Scheme { get; private set; }
    public string Path { get; private set; }
    public Dictionary<string, string> Args { get; private set; }

    public UniWebViewMessage(string rawMessage) : this()
    {
        RawMessage = rawMessage;
        Args = new Dictionary<string, string>();
        int s = rawMessage.IndexOf("://", StringComparison.Ordinal);
        Scheme = s < 0 ? "" : rawMessage.Substring(0, s);
        string rest = s < 0 ? rawMessage : rawMessage.Substring(s + 3);
        int q = rest.IndexOf('?');
        Path = Uri.UnescapeDataString((q < 0 ? rest : rest.Substring(0, q)).TrimEnd('/'));
        if (q < 0) return;
        foreach (string pair in rest.Substring(q + 1).Split('&'))
        {
            if (pair.Length == 0) continue;
            int e = pair.IndexOf('=');
            string key = Uri.UnescapeDataString(e < 0 ? pair : pair.Substring(0, e));
            Args[key] = e < 0 ? "" : Uri.UnescapeDataString(pair.Substring(e + 1));
        }
    }
}
