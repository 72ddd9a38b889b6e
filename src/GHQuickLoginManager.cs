/*
 * Keeps a short, most-recent-first list of quick-login accounts in PlayerPrefs as JSON under one
 * key. Every operation rebuilds the whole list: it reads and deserializes it through GetAccounts,
 * changes it in memory, then serializes it back with SetAccounts. Entries are matched by accountId
 * or by autokey. The saved list also feeds the UI dropdown options. Access goes through the lazily
 * created singleton.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class GHQuickLoginManager
{
    static GHQuickLoginManager _instance;
    private GHQuickLoginManager()
    {

    }
    public static GHQuickLoginManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GHQuickLoginManager();
            }
            return _instance;
        }
    }
    public GHQuickLoginData Data;

    public List<GHQuickLoginAccount> GetAccounts()
    {
        // The same key is written by SetAccounts, so the two methods round-trip the whole list.
        string str = PlayerPrefs.GetString("QuickLoginAccountsDatas");
        GHQuickLoginData data = JsonUtility.FromJson<GHQuickLoginData>(str);
        // When parsing gives no object, callers still get an empty list, so their loops and Count
        // checks need no null check.
        if (data == null)
        {
            return new List<GHQuickLoginAccount>();
        }
        return data.accounts;
    }

    public void SetAccounts(List<GHQuickLoginAccount> accounts)
    {
        GHQuickLoginData data = new GHQuickLoginData()
        {
            accounts = accounts
        };
        string json = JsonUtility.ToJson(data);
        PlayerPrefs.SetString("QuickLoginAccountsDatas", json);
    }

    /// <summary>
    /// 通过AccountId删除账号
    /// </summary>
    public void DeleteAccount(GHQuickLoginAccount account)
    {
        List<GHQuickLoginAccount> accounts = GetAccounts();
        if (accounts.Count == 0) return;
        // The break right after Remove is required, because continuing a foreach over a list it
        // just changed would throw.
        foreach (var item in accounts)
        {
            if (account.accountId == item.accountId)
            {
                accounts.Remove(item);
                break;
            }
        }
        SetAccounts(accounts);
    }


    public void DeleteAccount(string autokey)
    {
        List<GHQuickLoginAccount> accounts = GetAccounts();
        if (accounts.Count == 0) return;
        foreach (var item in accounts)
        {
            if (autokey == item.autokey)
            {
                accounts.Remove(item);
                break;
            }
        }
        SetAccounts(accounts);
    }

    /// <summary>
    /// 设置账号
    /// </summary>
    public void SetAccount(GHQuickLoginAccount account)
    {
        // An account with an empty id or an empty autokey is ignored and nothing is saved.
        if (account.accountId.Length == 0 || account.autokey.Length == 0) return;
        // Formats the date with colons, then rejoins the parts with hyphens to get year-month-day.
        string dataStr = System.DateTime.Now.ToString("yyyy:MM:dd", CultureInfo.InvariantCulture);
        string[] datas = dataStr.Split(':');
        string date = datas[0] + "-" + datas[1] + "-" + datas[2];
        account.date = date;

        List<GHQuickLoginAccount> accounts = GetAccounts();
        // Drops any older entry with the same id, so logging in again moves the account to the
        // front without a duplicate.
        foreach (var item in accounts)
        {
            if (account.accountId == item.accountId)
            {
                accounts.Remove(item);
                break;
            }
        }

        // With five entries, the fifth is removed before the new account goes in front, so the
        // list stays at five.
        if (accounts.Count > 4)
        {
            accounts.RemoveAt(4);
            accounts.Insert(0, account);
        }
        else
        {
            accounts.Insert(0, account);
        }
        SetAccounts(accounts);
    }

    /// <summary>
    /// 通过accountId 获取账号
    /// </summary>
    public GHQuickLoginAccount GetAccount(string accountId)
    {
        List<GHQuickLoginAccount> accounts = GetAccounts();
        foreach (var item in accounts)
        {
            if (item.accountId == accountId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取DropList账号选项列表数据
    /// </summary>
    public List<Dropdown.OptionData> GetAccountOptionData()
    {
        List<Dropdown.OptionData> datas = new List<Dropdown.OptionData>();
        List<GHQuickLoginAccount> accounts = GetAccounts();
        foreach (var item in accounts)
        {
            Dropdown.OptionData data = new Dropdown.OptionData();
            // Rich-text size tags lay each option out as the account id above a smaller
            // recent-login-date line.
            data.text = "<size=13>\n</size> <size=18>" + item.accountId + "</size> <size=10>\n\n</size>" +
                "<size=14>近期登录时间 " + item.date + "</size> <size=12>\n</size>";
            datas.Add(data);
        }
        return datas;
    }
}
