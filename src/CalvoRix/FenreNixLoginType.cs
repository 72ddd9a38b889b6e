namespace CalvoRix
{
    /// <summary>
    /// Sign-in types. Unknown is first, so an unset PlayerPrefs int reads as Unknown.
    /// </summary>
    public enum FenreNixLoginType
    {
        Unknown,
        Email,
        Line,
        Twitter,
        Apple,
        Google,
        Facebook,
        Guest,
        QRCode,
    }
}
