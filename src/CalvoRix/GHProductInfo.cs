/*
 * Product list reply; each entry names an item and its product code, with money held as a float.
 */
using System;
using System.Collections.Generic;

namespace CalvoRix
{
    /// <summary>
    /// 获取品项
    /// </summary>
    [Serializable]
    public class GHProductInfo
    {
        public List<GHProductInfoDetail> message;
    }

    [Serializable]
    public class GHProductInfoDetail
    {
        public string item_name;
        public string product_code;
        public float money;
    }
}
