using System;

/// <summary>
/// The demo's domains: the stand-in server on this machine (stubs/Server), at http://127.0.0.1:5080
/// unless the setting SECURITY_DEMO_DOMAIN (environment variable) names another address.
/// </summary>
public class WelcomeSceneControl
{
    public static string DEMO_INTERNATIONAL_DOMAIN
    {
        get { return Environment.GetEnvironmentVariable("SECURITY_DEMO_DOMAIN") ?? "http://127.0.0.1:5080"; }
    }

    public static string DEMO_INTERNATIONAL_PAY_DOMAIN
    {
        get { return DEMO_INTERNATIONAL_DOMAIN; }
    }

    public static string DEMO_INTERNATIONAL_LOG_DOMAIN
    {
        get { return DEMO_INTERNATIONAL_DOMAIN; }
    }

    public static string DEMO_INTERNATIONAL_WEB_LOGIN_DOMAIN
    {
        get { return DEMO_INTERNATIONAL_DOMAIN; }
    }
}
