// Stand-in for ZPlayerPrefs, the encrypted wrapper around Unity's PlayerPrefs: strings are kept
// AES-encrypted, with a key made from the password and salt, in one file under
// Application.persistentDataPath, so they last between runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    static byte[] key;
    static Dictionary<string, string> values = new Dictionary<string, string>();
    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "ZPlayerPrefs.dat"); } }

    public static void Initialize(string newPassword, string newSalt)
    {
        key = Rfc2898DeriveBytes.Pbkdf2(newPassword, Encoding.UTF8.GetBytes(newSalt), 10000, HashAlgorithmName.SHA256, 32);
        values = new Dictionary<string, string>();
        if (!File.Exists(FilePath)) return;
        byte[] data = File.ReadAllBytes(FilePath);
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            string text = Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), data.Take(16).ToArray()));
            foreach (string[] pair in text.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split('=')))
                values[Uri.UnescapeDataString(pair[0])] = Uri.UnescapeDataString(pair[1]);
        }
    }

    public static void SetString(string key, string value)
    {
        values[key] = value;
        string text = string.Join("\n", values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        using (Aes aes = Aes.Create())
        {
            aes.Key = ZPlayerPrefs.key;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllBytes(FilePath, aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)).ToArray());
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        string value;
        return values.TryGetValue(key, out value) ? value : defaultValue;
    }
}
