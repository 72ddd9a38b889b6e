/*
 * Holds purchase-order fields and renders them as a query string with a fixed key order. The ext
 * field goes out under the key "extend". GetString inserts values as they are, while
 * GetEncodeString escapes each one. Defaults are ordertype 1 and pricelocaleid "CNY".
 */
using UnityEngine.Networking;

namespace CalvoRix
{
    public class GHOrderModel
    {
        public string areaid = "";
        public string ext = "";
        public string productid = "";
        public int ordertype = 1;
        public string pricelocaleid = "CNY";
        public string traceno = "";
        public string client_ext = "";
        /// <summary>
        /// 获取原始字符串
        /// </summary>
        /// <returns></returns>
        public string GetString()
        {
            return $"areaid={areaid}&extend={ext}&ordertype={ordertype}&pricelocaleid={pricelocaleid}&client_ext={client_ext}&traceno={traceno}&productid={productid}";
        }
        /// <summary>
        /// 转URL编码字符串
        /// </summary>
        /// <returns></returns>
        public string GetEncodeString()
        {
            // Escaping keeps a value holding & or = as a single parameter. For example, an ext of
            // "a&b" becomes "a%26b".
            return $"areaid={UnityWebRequest.EscapeURL(areaid)}&extend={UnityWebRequest.EscapeURL(ext)}&ordertype={UnityWebRequest.EscapeURL($"{ordertype}")}&pricelocaleid={UnityWebRequest.EscapeURL(pricelocaleid)}&client_ext={UnityWebRequest.EscapeURL(client_ext)}&traceno={UnityWebRequest.EscapeURL(traceno)}&productid={UnityWebRequest.EscapeURL(productid)}";
        }
    }
}
