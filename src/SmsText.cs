namespace SmsMarketer.Desktop;

/// <summary>How long a message is in SMS: GSM 7-bit text or Unicode (Greek).</summary>
public static class SmsText
{
    const string Gsm = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
    /// <summary>Characters that GSM sends as two (escape + character).</summary>
    const string GsmExtended = "\f^{}\\[~]|€";

    /// <summary>"N chars · N SMS · …" for the counter under a message.</summary>
    public static string Describe(string text)
    {
        bool gsm = text.All(ch => Gsm.IndexOf(ch) >= 0 || GsmExtended.IndexOf(ch) >= 0);
        if (gsm)
        {
            // An extended character costs two septets. Example: "€5" is 2 chars but 3 septets.
            int septets = text.Length + text.Count(ch => GsmExtended.IndexOf(ch) >= 0);
            return L.F("{0} chars · {1} SMS · GSM: 160 per SMS", text.Length, Parts(septets, 160, 153));
        }
        // Empty text passes the All test as GSM and gives 0 SMS. Unicode counts UTF-16 units: 70
        // fit one SMS, and 71 take two parts of 67.
        return L.F("{0} chars · {1} SMS · Unicode (Greek): 70 per SMS", text.Length, Parts(text.Length, 70, 67));
    }

    /// <summary>One SMS up to <paramref name="single"/>; longer text goes in parts of <paramref name="part"/>.</summary>
    static int Parts(int length, int single, int part) =>
        length <= single ? (length + single - 1) / single : (length + part - 1) / part;
}
