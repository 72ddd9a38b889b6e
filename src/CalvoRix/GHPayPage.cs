using CalvoRix.Networking;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

namespace CalvoRix
{
    /// <summary>
    /// Payment web page; the URL must be set with SetWebUrl before Start runs.
    /// </summary>
    public class GHPayPage : MonoBehaviour
    {
        public GCallback Callback { get; set; } = null;

        string mUrl;

        public string OrderIdForCheckStatus { get; set; }
        // Start is called before the first frame update
        void Start()
        {
            InitWebUI();
        }
        
        public void SetWebUrl(string urlIn)
        {
            GHDebug.Log("Call SetWebUrl: " + urlIn);
            mUrl = urlIn;
        }
        /// <summary>
        /// 初始化WebView
        /// </summary>
        public void InitWebUI()
        {
            Browser browser = GameObject.Find("GHPayBrowserGUI").GetComponent<Browser>();
            GameObject actionBt = GameObject.Find("GHActionButton");
            GameObject actClose = GameObject.Find("GHCloseWebShow");
            // The stored URL must already contain a query, since "&lang=" is appended directly.
            browser.Url = this.mUrl + "&lang=" + GHConfig.CURRENT_LANGUAGE;
        }
        /// <summary>
        /// 点击关闭按钮
        /// </summary>
        public void ClickClose()
        {
            // The order status is queried on close, and the result goes to Callback after this
            // page is gone.
            CheckOrderStatus(OrderIdForCheckStatus);
            Destroy(this.gameObject);
        }
        /// <summary>
        /// 查询订单状态
        /// 调用获取SKU查询API
        /// status [1: 已支付，2: 未支付，3: 支付失败，4: 已发货]
        /// 0: 支付成功，
        /// !1: 显示orderStatus状态描述：message
        /// 其他： 网络支付失败报的错
        /// </summary>
        void CheckOrderStatus(string orderId)
        {
            GHServerApi.CheckOrderStatus(orderId, (err, data) =>
            {
                // Status 1 (paid) and 4 (shipped) count as paid; Callback must be set or the
                // invoke throws.
                if (err.code == 0 && (data.status == 1 || data.status == 4))
                {
                    Callback.Invoke(0, GHLocalizationUtil.GetLocalizedString("GH_pay_success"), new Dictionary<string, string>());
                }
                else if (err.code == 0 && data.status != 1 && data.status != 4)
                {
                    // Prefers the server's status message and falls back to the error text when it
                    // is empty.
                    Callback.Invoke(FenrenixReturnCode.createOrderMaterialBuyFailed, FenreNixUtils.IsStrEmpty(data?.message) ? err.msg : data?.message, new Dictionary<string, string>());
                }
                else
                {
                    Callback.Invoke((int)err.code, FenreNixUtils.IsStrEmpty(data?.message) ? err.msg : data?.message, new Dictionary<string, string>());
                }
            });
        }
    }
}
