/*
 * Init reply with a flow id, a key and an integer operation model.
 */
using System;

namespace CalvoRix
{
    [Serializable]
    public class GHUEInitResponse
    {
        public string flowId;
        public string key;
        public int operationModel;
    }
}
