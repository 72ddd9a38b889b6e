/// <summary>
/// Base class listing the SDK entry points as virtual methods with empty bodies: init, language,
/// login, logout, account bind, payment, login area, area and product lists, ticket and agreement
/// URL. A subclass overrides the ones it supports, and any method left alone does nothing and never
/// invokes the callback passed to it.
/// </summary>
public class GHSDKApi
{
    public virtual void GSetGameLanguage(string languageStr)
    {
    }

    public virtual void GInit(string appId, CalvoRix.GCallback callback)
    {
    }

    public virtual void GLogin(CalvoRix.GCallback callback)
    {
    }

    public virtual void GLogout()
    {
    }

    public virtual void GBindAcct(CalvoRix.GCallback callback)
    {
    }

    public virtual void GPay(string orderId, string groupId, string areaId, string productId, string extend,
        CalvoRix.GCallback gCallback)
    {
    }

    public virtual void GSetLoginArea(string areaId, string groupId)
    {
    }

    public virtual void GGetAreas(CalvoRix.GCallback<System.Collections.Generic.List<CalvoRix.GHAreaInfoDetail>> gCallback)
    {
    }

    public virtual void GGetTicket(CalvoRix.GCallback gCallback)
    {
    }

    public virtual void GGetProducts(CalvoRix.GCallback<System.Collections.Generic.List<CalvoRix.GHProductInfoDetail>> gCallback)
    {

    }

    public virtual void GGetAgreementUrl(CalvoRix.GCallback gCallback)
    {

    }
}
