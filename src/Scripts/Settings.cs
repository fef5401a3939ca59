/*
 * Stores the username and password hash in PlayerPrefs and saves at once; GetUserLogin returns
 * empty strings for keys that were never set.
 */
using UnityEngine;

public class Settings {
    public static void SetUserLogin(string name, string hashPw)
    {
        PlayerPrefs.SetString("username", name);
        PlayerPrefs.SetString("hashPw", hashPw);
        PlayerPrefs.Save();
    }

    public static void GetUserLogin(out string name, out string hashPw)
    {
        name = PlayerPrefs.GetString("username", string.Empty);
        hashPw = PlayerPrefs.GetString("hashPw", string.Empty);
    }
}
