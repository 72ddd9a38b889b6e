// Stands in for the SDK's backend pay and QR routes, the pay page (billing answers unpaid unless a
// test marks the order paid), the phone app's QR scan and confirm, the log server and the brand logo.
using System.Net;
using System.Text.Json.Nodes;

namespace Security.Server
{
    public sealed partial class StandInServer
    {
        private static readonly byte[] Logo = Png.Encode(64, 64, (x, y) => 0x2E7D32u);

        private readonly Dictionary<string, Order> m_Orders = new();
        private readonly Dictionary<string, QrCode> m_QrCodes = new();
        private string m_LastQrCode;

        private sealed class Order
        {
            public string Id, UserId, LogId;
            public ProductSetting Product;
            public int Status = 2;
        }

        // Status numbers are FenreNixQRCodeStatus: 0 NoScanned, 1 Scanned, 2 Logined, 3 Expire.
        private sealed class QrCode
        {
            public string Key, UserId, Ticket;
            public DateTime Issued;
            public int Status;
            public bool TokenSent;
        }

        private void MapOtherRoutes()
        {
            Map("POST", "/pay/payprepare", r =>
            {
                var session = SessionOf(r);
                var product = AppOf(r).products.FirstOrDefault(p => p.product_code == r["productid"]);
                Check(product != null, -6001, "Unknown product");
                var order = new Order { Id = Rand(24), UserId = session.UserId, LogId = Rand(16), Product = product };
                m_Orders[order.Id] = order;
                return new { orderId = order.Id, paymentUrl = r.Base + "/pay/page?orderId=" + order.Id };
            });

            Map("GET", "/pay/page", r =>
            {
                var order = m_Orders.GetValueOrDefault(r["orderId"]);
                if (order == null)
                {
                    return Results.NotFound();
                }
                return Html("Payment", FormattableString.Invariant($"<h1>Order {order.Id}</h1><p>{WebUtility.HtmlEncode(order.Product.item_name)}: {order.Product.money}</p><p>{(order.Status == 2 ? "Not paid yet" : "Paid")}</p>"));
            });

            Map("POST", "/pay/orderStatusQuery", r =>
            {
                var session = SessionOf(r);
                var order = m_Orders.GetValueOrDefault(r["orderid"]);
                Check(order != null, -6002, "Unknown order");
                Check(order.UserId == session.UserId, -6003, "This order belongs to another account");
                return new
                {
                    result = 0, status = order.Status, message = order.Status == 2 ? "The order has not been paid" : "Paid",
                    productid = order.Product.product_code, logid = order.LogId, deviceid = "",
                };
            });

            Map("POST", "/web/qrcode/get", r =>
            {
                var qr = new QrCode { Key = Rand(), Issued = DateTime.UtcNow };
                m_QrCodes[qr.Key] = qr;
                m_LastQrCode = qr.Key;
                // What the phone app would read from the picture.
                Console.WriteLine("qr code " + qr.Key + ": " + r.Base + "/web/qrcode/scan?codeKey=" + qr.Key);
                byte[] png = Png.QrCode(r.Base + "/web/qrcode/scan?codeKey=" + qr.Key);
                return new { codeKey = qr.Key, picData = "data:image/png;base64," + Convert.ToBase64String(png) };
            });

            Map("POST", "/web/qrcode/login", r =>
            {
                var qr = QrOf(r, out int status);
                if (status != 2)
                {
                    return new { codeStatus = status };
                }
                var account = m_Accounts[qr.UserId];
                if (!qr.TokenSent)
                {
                    qr.TokenSent = true;
                    var session = new Session { Token = Rand(), UserId = account.UserId, Ticket = qr.Ticket, LoginType = account.LastLoginType };
                    m_Sessions[session.Token] = session;
                    r.Http.Response.Headers["token"] = session.Token;
                }
                return new
                {
                    codeStatus = 2, userid = account.UserId, ticket = qr.Ticket, useridMd5 = Md5(account.UserId), confirmChannel = "app",
                    loginType = account.LastLoginType, guestId = "", isBind = account.Bound.Count > 1,
                };
            });

            Map("GET,POST", "/web/qrcode/scan", r =>
            {
                var qr = QrOf(r, out int status);
                Check(status != 3, -7002, "The QR code has expired");
                Check(status != 2, -7004, "The QR code has already been used");
                qr.Status = 1;
                return new { codeStatus = 1 };
            });

            Map("GET,POST", "/web/qrcode/confirm", r =>
            {
                var qr = QrOf(r, out int status);
                Check(status != 3, -7002, "The QR code has expired");
                Check(status == 1, -7003, "The QR code has not been scanned");
                Check(m_Accounts.ContainsKey(r["userid"]), -2002, "Unknown user: " + r["userid"]);
                qr.Status = 2;
                qr.UserId = r["userid"];
                qr.Ticket = Rand();
                return new { codeStatus = 2 };
            });

            Map("POST", "/report/ge/app", r =>
            {
                var events = ParseJson(r.Body) as JsonArray;
                Check(events != null, -1003, "The body is not a JSON array of events");
                foreach (var e in events.OfType<JsonObject>().Select(e => (JsonObject)e.DeepClone()))
                {
                    m_Events.Add(e);
                    Console.WriteLine("event " + e["event_name"] + " " + e["method"] + " " + e.ToJsonString());
                }
                return new { };
            });

            Map("GET", "/brand/logo.png", r => Results.Bytes(Logo, "image/png"));
        }

        // The code named by codeKey; Expire once qrExpirySeconds have passed since it was issued, unless already Logined.
        private QrCode QrOf(Req r, out int status)
        {
            var qr = m_QrCodes.GetValueOrDefault(r["codeKey"]);
            Check(qr != null, -7001, "Unknown QR code");
            status = qr.Status != 2 && (DateTime.UtcNow - qr.Issued).TotalSeconds > Settings.qrExpirySeconds ? 3 : qr.Status;
            return qr;
        }
    }
}
