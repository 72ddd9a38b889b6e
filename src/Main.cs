/*
 * Demo scene script. On Start it enables debug output, sets the language to Japanese, points the
 * SDK at the demo domains, subscribes to the init and login result events and then calls Init with
 * an app id. The login button is activated only once init reports success, and tapping it starts
 * the SDK login.
 */
using CalvoRix;
using CalvoRix.Networking;
using UnityEngine;
using UnityEngine.UI;

public class Main : MonoBehaviour
{
    public Button LoginBtn;

    // Start is called before the first frame update
    void Start()
    {
        //调试开关
        FenreNixT.IsDebug = true;
        Debug.Log("isDebug: " + FenreNixT.IsDebug);

        //语言设置
        FenreNixT.SetLanguage("ja");

        FenreNixT.SetDomain(WelcomeSceneControl.DEMO_INTERNATIONAL_DOMAIN, WelcomeSceneControl.DEMO_INTERNATIONAL_PAY_DOMAIN, WelcomeSceneControl.DEMO_INTERNATIONAL_LOG_DOMAIN, WelcomeSceneControl.DEMO_INTERNATIONAL_WEB_LOGIN_DOMAIN);

        //添加初始化事件回调监听
        FenreNixT.InitRetEvent += OnInitRetEvent;
        // Both handlers are attached before Init runs, so a result raised during that call still
        // reaches them.
        FenreNixTLogin.LoginRetEvent += OnLoginRetEvent;
        
        FenreNixT.Init("791000008");

    }

    // 初始化结果回调
    private void OnInitRetEvent(FenreNixTBaseRet baseRet)
    {
        if (baseRet.RetCode == FenreNixTError.CODE_SUCCESS)
        {
            //初始化成功
            FenreNixUtils.ShowToastUI(baseRet.RetMsg);
            LoginBtn.gameObject.SetActive(true);
        }
        else
        {
            //初始化失败
            FenreNixUtils.ShowToastUI(baseRet.RetMsg);
        }
    }

    // 登录事件
    public void Login()
    {
        // The outcome arrives later through OnLoginRetEvent, not as a return value.
        FenreNixTLogin.Login();
    }
    
    // 登录结果回调
    private void OnLoginRetEvent(FenreNixTLoginRet loginRet)
    {
        if (loginRet.RetCode == FenreNixTError.CODE_SUCCESS)
        {
        }
        else if (loginRet.RetCode == FenreNixTError.CODE_CANCEL)
        {
            return;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
