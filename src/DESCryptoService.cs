using UnityEngine;
using System.Security.Cryptography;
using System.IO;
using System;

/// <summary>
/// DES over whole buffers. Key must be a valid 8-byte DES key, and the same bytes are set as the
/// IV, so both sides must pass the same key.
/// </summary>
public class DESCryptoService : ICryptoService
{
    public byte[] Encrypt(byte[] ToEncrypt, byte[] Key)
    {
        byte[] bytestream = null;
        DESCryptoServiceProvider dESCrypto = new DESCryptoServiceProvider();

        dESCrypto.Key = Key;
        dESCrypto.IV = Key;

        using (var MStream = new MemoryStream())
        {
            using CryptoStream stream = new CryptoStream(MStream, dESCrypto.CreateEncryptor(), CryptoStreamMode.Write);
            stream.Write(ToEncrypt, 0, ToEncrypt.Length);
            // Writes the padded final block; without it ToArray misses the tail. With the default
            // PKCS7 padding, 10 input bytes give 16 out and 16 give 24.
            stream.FlushFinalBlock();

            bytestream = MStream.ToArray();
        }

        return bytestream;

    }

    public byte[] Decrypt(byte[] ToDecrypt, byte[] Key)
    {
        byte[] bytestream = null; //Byte form.

        //Setting up descrypto as a Data Encryption Standard (DES) object and assigning key value and IV.
        DESCryptoServiceProvider dESCrypto = new DESCryptoServiceProvider();
        dESCrypto.Key = Key;
        dESCrypto.IV = Key;

        //Setting up the stream to transfor the data.
        using (var MStream = new MemoryStream())
        {
            using CryptoStream stream = new CryptoStream(MStream, dESCrypto.CreateDecryptor(), CryptoStreamMode.Write);
            stream.Write(ToDecrypt, 0, ToDecrypt.Length);
            // Here the padding is checked and stripped; a different key or altered data usually
            // throws at this point.
            stream.FlushFinalBlock();

            bytestream = MStream.ToArray();
        }

        return bytestream;
    }

    public void DecryptAsync(byte[] ToDecrypt, byte[] Key, Action<byte[]> callback)
    {
        // Decryption runs on a Loom worker thread and the result is queued back to the main thread
        // for the callback. If decryption throws, the callback is never queued.
        Loom.RunAsync(() =>
        {
            byte[] bytestream = null; //Byte form.

            //Setting up descrypto as a Data Encryption Standard (DES) object and assigning key value and IV.
            DESCryptoServiceProvider dESCrypto = new DESCryptoServiceProvider();
            dESCrypto.Key = Key;
            dESCrypto.IV = Key;

            //Setting up the stream to transfor the data.
            using (var MStream = new MemoryStream())
            {
                using CryptoStream stream = new CryptoStream(MStream, dESCrypto.CreateDecryptor(), CryptoStreamMode.Write);
                stream.Write(ToDecrypt, 0, ToDecrypt.Length);
                stream.FlushFinalBlock();

                bytestream = MStream.ToArray();
                Loom.QueueOnMainThread(() =>
                {
                    callback?.Invoke(bytestream);
                });
            }
        }
        );
    }
}
