public static class GlobalConfig
{
    public const string VERSION = "1.0";
    /// <summary>
    /// The developer's page that the main menu opens; set to this machine here.
    /// </summary>
    public const string ELNODOR_URL = "http://localhost/";
    public const string FLURRY_API_KEY_ANDROID = "FLURRY_API_KEY_ANDROID";
}
