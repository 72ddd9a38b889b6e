using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// Result callback of the SDK's flows: code 0 is success, data may be null.
    /// </summary>
    public delegate void GCallback(int code, string msg, Dictionary<string, string> data);

    public delegate void GCallback<T>(int code, string msg, T data);

    /// <summary>
    /// Result of a flow dialog: code 1 means the user closed it.
    /// </summary>
    public delegate void GFlowCallback(int code, string msg);

    /// <summary>
    /// Result of the home login screen, with the login type and the GHLoginStatus it ended in.
    /// </summary>
    public delegate void LoginStatusCallback(int code, string msg, int loginType, int status, Dictionary<string, string> data);
}
