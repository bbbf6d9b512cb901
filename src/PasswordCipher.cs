using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Keeps the site passwords in FileHistory.xml unreadable: they are encrypted for the current user
/// and stored as Base64.
/// </summary>
internal static class PasswordCipher
{
    public static string EncryptString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser));
    }

    public static string DecryptString(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(text), null, DataProtectionScope.CurrentUser));
    }
}
