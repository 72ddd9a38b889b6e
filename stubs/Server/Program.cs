// Stands in for the SDK's backend, log server, web-login site, sign-in providers, captcha, pay page and
// the phone app's QR scan: runs them on the console until Ctrl+C (`--urls` moves the address).
namespace Security.Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = args.SkipWhile(a => a != "--urls").Skip(1).FirstOrDefault() ?? "http://127.0.0.1:5080";
            using var server = StandInServer.Start(url.Split(';')[0]);
            Console.WriteLine("stand-in server listening on " + server.BaseUrl + " (Ctrl+C stops it)");
            server.WaitForStop();
        }
    }
}
