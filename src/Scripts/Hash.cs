/*
 * Hashes the UTF-8 bytes of a string with SHA-256 and returns lowercase hex, two digits per byte,
 * so every result is 64 characters long.
 */
using UnityEngine;
using System.Text;
using System.Security.Cryptography;

public class Hash {

    public static string getHashSha256(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        SHA256Managed sha256 = new SHA256Managed();
        byte[] hash = sha256.ComputeHash(bytes);
        string hashString = string.Empty;
        foreach (byte x in hash)
        {
            hashString += string.Format("{0:x2}", x);
        }
        return hashString;
    }
}
