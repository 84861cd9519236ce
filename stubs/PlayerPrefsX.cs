/*
 * Stand-in for the PlayerPrefsX helper (not the published script): int arrays kept in PlayerPrefs
 * as comma-separated strings.
 */
using System;
using UnityEngine;

public static class PlayerPrefsX
{
    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static int[] GetIntArray(string key)
    {
        var text = PlayerPrefs.GetString(key, "");
        return text.Length == 0 ? new int[0] : Array.ConvertAll(text.Split(','), int.Parse);
    }
}
