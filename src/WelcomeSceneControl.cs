/// <summary>
/// The demo's domains: the stand-in server on this machine (stubs/Server).
/// </summary>
public class WelcomeSceneControl
{
    public const string DEMO_INTERNATIONAL_DOMAIN = "http://127.0.0.1:5080";
    public const string DEMO_INTERNATIONAL_PAY_DOMAIN = "http://127.0.0.1:5080";
    public const string DEMO_INTERNATIONAL_LOG_DOMAIN = "http://127.0.0.1:5080";
    public const string DEMO_INTERNATIONAL_WEB_LOGIN_DOMAIN = "http://127.0.0.1:5080";
}
