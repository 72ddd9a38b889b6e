/*
 * Shows a web page or raw HTML in the embedded browser, with either an agree/refuse button group
 * or a close button. The setters only store values; InitWebUI, run from Start, reads them, so they
 * must be called before the new object's first frame. Agree and refuse run their listener, if any,
 * then destroy the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ZenFulcrum.EmbeddedBrowser;

namespace CalvoRix
{
   public class GHWebShow : MonoBehaviour
   {
   		string mUrl = "";
        string mHtmlContent = "";

        bool mShowAction;//操作按钮（true ,同意，拒绝， false 关闭
   		UnityAction mAgreeListener;
   		UnityAction mRefuseListener;

   		public  Text TitleText;    //标题
      	void Start()
      	{
              //寻找到浏览器的脚本，然后触发，将浏览器地址传输进去
              InitWebUI();
      	}
      	public void SetTitle(string title)
   		{
   			if (title != null)
   			{
   				TitleText.text = title;
   			}
   		}
   		public void SetAgreeLis(UnityAction uAc)
   		{
   			mAgreeListener = uAc;
   		}
   		public void SetRefuseLis(UnityAction uAc)
   		{
   			mRefuseListener = uAc;
   		}
   		public void SetWebUrl(string pageUrl)
   		{
   			Debug.Log("Call SetWebUrl: " + pageUrl);
   			mUrl = pageUrl;
   		}
        public void SetWebHtmlContent(string htmlContent)
        { 
            Debug.Log("Call SetWebHtmlContent: " + htmlContent);
            mHtmlContent = htmlContent;
        }
   		public void SetShowAction(bool showAction){
   			Debug.Log("Call SetShowAction: " + showAction);
   			mShowAction = showAction;
   		}
   		public void InitWebUI(){
   			// GameObject.Find returns only active objects, so the browser and both buttons must be
   			// active when Start runs.
   			Browser browser = GameObject.Find ("GHBrowserGUI").GetComponent<Browser>();
   			GameObject Allow = GameObject.Find ("GHActionButton");
   			GameObject mCloseBtn = GameObject.Find ("GHCloseBtn");

   			Allow.SetActive (mShowAction);
   			mCloseBtn.SetActive(!mShowAction);

   			// A URL wins over HTML; the HTML is loaded only when no URL was set, and with neither
   			// set nothing is loaded.
   			if (!string.IsNullOrEmpty(mUrl))
   			{
		   		//加载url
		   		Debug.Log("loaddatauri: " + mUrl );
		   		browser.LoadURL (mUrl, false);

   			}else {

   				browser.SetNewWindowHandler(Browser.NewWindowAction.NewWindow, null);

        		if (!string.IsNullOrEmpty(mHtmlContent))
        		{
                   browser.LoadHTML(mHtmlContent, null);

        		}
   			}
   		}
   		public void CloseWebShow()
   		{
   			GameObject.Destroy (this.gameObject);
   		}
   		public void AgreeClose(){
   			if (mAgreeListener != null) {
   				mAgreeListener ();
   			}
   			GameObject.Destroy (this.gameObject);
   		}
   		public void RefuseClose(){
   			if (mRefuseListener != null) {
   				mRefuseListener ();
   			}
   			GameObject.Destroy (this.gameObject);
   		}
   }
}
