// Stand-in for the account signed in on the phone, which Facebook and Google Play Games both know: its
// name is the setting BHP_USER, else the machine's user name; its numeric id follows from the name.
using System;
using System.Security.Cryptography;
using System.Text;

internal static class LocalAccount
{
    public static string Name
    {
        get
        {
            string name = Environment.GetEnvironmentVariable("BHP_USER");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }
    }

    public static string Id
    {
        get
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Name));
            return (BitConverter.ToUInt64(hash, 0) % 1000000000000000UL).ToString("D15");
        }
    }
}
