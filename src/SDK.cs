using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements. The store platform that shows them is not part of this project, so an unlock is
/// only logged.
/// </summary>
public static class SDK
{
    static readonly HashSet<string> unlocked = new HashSet<string>();

    /// <summary>
    /// Each achievement unlocks once; later calls with the same label do nothing.
    /// </summary>
    public static void ShowAchievement(string _label)
    {
        if (unlocked.Add(_label))
        {
            Debug.Log("achievement " + _label);
        }
    }
}
