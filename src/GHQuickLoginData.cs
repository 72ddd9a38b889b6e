/*
 * Serializable records of saved quick-login accounts: a list wrapper, plus one entry per account
 * with id, auto-login key, guest flag and a date string, and a helper that turns an entry into a
 * display name.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

[Serializable]
public class GHQuickLoginData
{
    public List<GHQuickLoginAccount> accounts;
}

[Serializable]
public class GHQuickLoginAccount
{
    public GHQuickLoginAccount(string accountId, string autokey, bool isGuest = false)
    {
        this.accountId = accountId;
        this.autokey = autokey;
        this.isGuest = isGuest;
    }
    public string accountId;
    public string autokey;
    public bool isGuest;
    /// <summary>
    /// The constructor does not set it, so it keeps whatever deserialization or later code assigns.
    /// </summary>
    public string date;

    public static string GetUserName(GHQuickLoginAccount account)
    {
        if (account.isGuest)
        {
            // A guest's name is the fixed prefix plus the id's last four characters, so
            // "123456789" becomes "游客sd6789"; an id shorter than four characters makes Substring
            // throw ArgumentOutOfRangeException.
            return "游客sd" + account.accountId.Substring(account.accountId.Length - 4);
        }
        else
        {
            return account.accountId;
        }
    }
}
