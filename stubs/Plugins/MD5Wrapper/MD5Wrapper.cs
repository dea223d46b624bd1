// Stand-in for the MD5Wrapper helper: MD5 of a text as lower-case hex.
using System;
using System.Security.Cryptography;
using System.Text;

public static class MD5Wrapper
{
    /// <summary>Lower-case hex MD5 of the UTF-8 bytes of the text.</summary>
    public static string Md5Sum(string text)
    {
        return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty)));
    }
}
