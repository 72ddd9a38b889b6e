/*
 * Base for flow screens. Start resizes a scene object named GHBackground. The close and back
 * handlers report a cancel code through the stored callback and then destroy the screen's
 * GameObject. OnDestroy drops the callback, so it can only be reached while the object lives.
 */
using UnityEngine;
using CalvoRix;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BaseFlowMonobehaviour : MonoBehaviour
{
    protected GFlowCallback callback; //返回的callback,不一定是主flow

    public GFlowCallback Callback
    {
        get { return callback; }
        set { callback = value; }
    }

    public void Start()
    {
        InitBackground();//初始化背景框大小
    }

    void Update()
    {
        
    }

    //点击关闭按钮
    public virtual void ClickClose()
    {
        Debug.Log("点击关闭按钮");
        if (callback != null)
            callback(FenreNixTError.CODE_CANCEL, "用户取消");
        Destroy(gameObject);
    }

    //点击后退按钮
    public virtual void ClickBack()
    {
        Debug.Log("点击后退按钮");
        if (callback != null)
            callback(FenreNixTError.CODE_CANCEL, "用户取消");
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        callback = null;
    }

    private void InitBackground()
    {
        GameObject background = GameObject.Find("GHBackground");
        if(background != null)
        {
            Debug.Log("background is not null");
            // Doubling both sides gives a size delta twice the screen; for example, a 1920x1080
            // screen gives 3840x2160.
            background.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
        }else
        {
            Debug.Log("background is null");
        }
    }
}
