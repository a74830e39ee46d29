using System.Security.Cryptography;

namespace ZalteDor.Services;

/// <summary>
/// Encrypts the virtual card frames: a one-block AES key derived from the terminal's seed and the key index sent in clear,
/// and the XOR checksum that closes every frame.
/// </summary>
public static class CryptService
{
    private static Aes aes;

    public static void Init() => aes ??= Aes.Create();

    /// <summary>HMAC-SHA256 of the key index keyed by the 32-byte seed: a 256-bit AES key.</summary>
    public static byte[] CalcMac(byte[] keyRandomSeed, int keyIndex) => HMACSHA256.HashData(keyRandomSeed, new[] { (byte)keyIndex });

    /// <summary>AES-ECB of data zero-padded to whole blocks (one block for up to 16 bytes).</summary>
    public static byte[] CryptAes(byte[] key, byte[] data)
    {
        Init();
        lock (aes)
        {
            aes.Key = key;
            return aes.EncryptEcb(data, PaddingMode.Zeros);
        }
    }

    public static byte Checksum(byte[] data, int length)
    {
        byte sum = 0;
        for (int i = 0; i < length; i++) sum ^= data[i];
        return sum;
    }
}
