/*
 * Generic response envelope that holds status codes and messages in two field pairs, the typed
 * payload in data, and nextAction.
 */
using System;

namespace CalvoRix.Networking
{
    [Serializable]
    public class GHBaseResponse<T>
    {
        public long code;

        //服务器发送的新码
        public long return_code;
        public string msg;
        
        
        //服务器发送的新码
        public string return_message;
        public T data;
        
        public long nextAction;
    }
}
