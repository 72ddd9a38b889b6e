namespace CalvoRix.Networking
{
    /// <summary>
    /// Session of the signed-in user: the token the server hands out with each sign-in, and the
    /// Triple DES key shared with the server for the ticket request.
    /// </summary>
    public class GHShakeHand
    {
        public static readonly string Public3DESKey = "S3cur1tySdkSharedKey2026";

        private static GHShakeHand mInstance;

        public static GHShakeHand Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new GHShakeHand();
                }
                return mInstance;
            }
        }

        public string Token { get; set; }
    }
}
