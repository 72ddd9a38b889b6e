namespace CalvoRix.Networking
{
    /// <summary>
    /// Common parameters sent with every request (GHServerApi.GetGameConfig sets both).
    /// </summary>
    public class GHNetworkingConfig
    {
        public static string APP_ID = "";
        public static string FLOW_ID = "";
    }
}
