/*
 * Builds analytics events and sends them. OnEvent adds the event name to the caller's dictionary,
 * merges the fixed fields from GetCommonParam, serializes the result to JSON, wraps it in a
 * one-element JSON array and hands it to UploadManager when reporting is on.
 */
using System.Collections.Generic;
using System.Linq;
using CalvoRix;
using UnityEngine;
using UnityEngine.Networking;
using ObveTix;
using Newtonsoft.Json;

public class FenreNixLog
{
    /// <summary>
    /// No code here changes it; when it is false, the JSON is still built but never sent.
    /// </summary>
    private static bool FenreNixLogReportOn = true;

    public static string ObveTix_UPLOAD_URL
    {
        get
        {
            return GHRequestConstants.GH_INTERNATIONAL_LOG_DOMAIN + "/report/ge/app";
        }
    }

    public static void OnEvent(string eventName, Dictionary<string, object> inParam)
    {
        // Writes into the caller's dictionary; Add throws ArgumentException if event_name is
        // already present, so the same dictionary cannot be passed twice.
        inParam.Add(GLogKey.event_name, eventName);

        // ToDictionary throws on duplicate keys, so caller keys must not overlap the common keys
        // such as flow_id or game_id.
        var jsonStr = JsonConvert.SerializeObject(inParam.Concat(GetCommonParam()).ToDictionary(k=>k.Key, v=> v.Value));

        if (FenreNixLogReportOn)
        {
            // For example, {"a":1} is sent as [{"a":1}].
            var postDataStr = $"[{jsonStr}]";
            UploadManager.Instance.DoUpload(postDataStr);
        }
    }

    private static Dictionary<string, object> GetCommonParam()
    {
        var commonParam = new Dictionary<string, object>();
        commonParam.Add(GLogKey.flow_id, GHConfig.FLOW_ID);
        commonParam.Add(GLogKey.game_id, GHConfig.APP_ID);
        commonParam.Add(GLogKey.platform, 4);
        commonParam.Add(GLogKey.product_id, "gInternationalUnityPCSdk");
        commonParam.Add(GLogKey.sdk_version, GHConfig.GH_VERSION);
        commonParam.Add(GLogKey.app_trace_id, GHClient.app_trace_id());
        commonParam.Add(GLogKey.app_trace_id_set_time, GHClient.app_trace_id_set_time());
        commonParam.Add(GLogKey.app_run_start_id, GHClient.app_run_start_id());
        commonParam.Add(GLogKey.app_run_start_id_set_time, GHClient.app_run_start_id_set_time());

        return commonParam;
    }
}
