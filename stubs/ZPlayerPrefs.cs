// Stand-in for the ZPlayerPrefs helper (encrypted PlayerPrefs): values kept AES-encrypted in PlayerPrefs under hashed keys.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    private static string salt = "";
    private static byte[] key;

    public static void Initialize(string password, string salt)
    {
        ZPlayerPrefs.salt = salt;
        key = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA256, 32);
    }

    private static Aes Cipher()
    {
        if (key == null)
        {
            Initialize("", "");
        }
        Aes aes = Aes.Create();
        aes.Key = key;
        return aes;
    }

    private static string Hash(string name)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + name)));
    }

    public static void SetString(string name, string value)
    {
        using (Aes aes = Cipher())
        {
            byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(value ?? ""), aes.IV);
            byte[] all = new byte[aes.IV.Length + data.Length];
            aes.IV.CopyTo(all, 0);
            data.CopyTo(all, aes.IV.Length);
            PlayerPrefs.SetString(Hash(name), Convert.ToBase64String(all));
        }
    }

    public static string GetString(string name, string defaultValue = "")
    {
        string stored = PlayerPrefs.GetString(Hash(name), null);
        if (string.IsNullOrEmpty(stored))
        {
            return defaultValue;
        }
        try
        {
            using (Aes aes = Cipher())
            {
                byte[] all = Convert.FromBase64String(stored);
                return Encoding.UTF8.GetString(aes.DecryptCbc(all.AsSpan(16), all.AsSpan(0, 16)));
            }
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
        {
            return defaultValue;
        }
    }

    public static void SetInt(string name, int value)
    {
        SetString(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void SetFloat(string name, float value)
    {
        SetString(name, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string name, int defaultValue = 0, bool isDecrypt = true)
    {
        if (!isDecrypt)
        {
            return PlayerPrefs.GetInt(name, defaultValue);
        }
        string s = GetString(name, null);
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i))
        {
            return i;
        }
        if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) && d == Math.Floor(d) && d >= int.MinValue && d <= int.MaxValue)
        {
            return (int)d;
        }
        return defaultValue;
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
