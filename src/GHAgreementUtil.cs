/*
 * Two static helpers. One appends a line of text to a file and creates the file on the first
 * write. The other stores the privacy and service agreement URLs in PlayerPrefs under keys from
 * GHConfig.
 */
using System.IO;
using CalvoRix;
using UnityEngine;

public class GHAgreementUtil {
    
    private const string TAG = "AgreementUtilNew";
   

    /// <summary>
    /// 写文件并换行
    /// </summary>
    /// <param name="file_path">路径</param>
    /// <param name="file_name">文件名</param>
    /// <param name="str_info">写的内容</param>
    public static void WriteFileByLine(string file_path, string file_name, string str_info) {
        StreamWriter sw;

        // The path is joined with "//". A missing file is created and an existing one is appended
        // to, so repeated calls build up lines.
        if (!File.Exists(file_path + "//" + file_name)) {
            sw = File.CreateText(file_path + "//" + file_name);
            Debug.Log("WriteFileByLine success");
        } else {
            sw = File.AppendText(file_path + "//" + file_name);
        }

        //开始写入
        sw.WriteLine(str_info);

        //关闭流
        sw.Close();
        sw.Dispose();
    }

    public static void UpdateAgreement(string privacyUrl, string serviceUrl)
    {
        PlayerPrefs.SetString(GHConfig.KEY_AGREEMENT_URL_PRIVACY, privacyUrl);
        PlayerPrefs.SetString(GHConfig.KEY_AGREEMENT_URL_SERVICE, serviceUrl);
    }
}
