/*
 * Hashing, random password generation and password-based AES text encryption, shared through one
 * lazily created instance. EncryptString and DecryptString both derive a 256-bit key by hashing
 * the password with SHA-256 and both use the same fixed IV, so text encrypted under a password
 * decrypts only with that same password string. PassCryptography salts a string and MD5-hashes it
 * into 32 uppercase hex characters via CalculateMD5Hash and StringComposer. ToBase64 turns
 * arbitrary text into a string usable as a file name.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class CryptographyManager {
    static CryptographyManager _instance;

    public static CryptographyManager instance {
        get {
            if (_instance == null) {
                _instance = new CryptographyManager();
            }

            return _instance;
        }
    }
    

    const string _passwordDictionary = "ABCDEFGHIJKLMOPQRSTUVWXYZabcdefjhijklmnopqrstuvwxyz0123456789";
    const string _passwSalt = "5alt";
    const string _dataSalt = "othSa1t";
    public string PassCryptography(string data) {
        
        // The data salt is appended before hashing, so a given input always yields the same
        // 32-character hex string; input X is hashed as X followed by _dataSalt.
        return CalculateMD5Hash(data + _dataSalt);

    }

    string CalculateMD5Hash(string input) {
        // convert to string to byte[]
        MD5 md5 = MD5.Create();
        // ASCII encoding turns each non-ASCII character into '?', so inputs that differ only in
        // such characters hash alike.
        byte[] inputBytes = Encoding.ASCII.GetBytes(input);

        // md5 hash
        byte[] hash = md5.ComputeHash(inputBytes);
        return StringComposer(hash);

    }

    string StringComposer(byte[] hash) {
        // convert back to string
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++) {
            // X2 writes each byte as two uppercase hex digits (10 becomes "0A"), so the 16-byte
            // MD5 digest gives 32 characters.
            sb.Append(hash[i].ToString("X2"));
        }

        return sb.ToString();
    }


    public string GetSalt() {
        return _passwSalt;
    }

    public string GeneratePassword() {
        string res = string.Empty;
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) {
            // Each character takes four fresh random bytes, read as an unsigned int and reduced
            // modulo the dictionary length to an index; eight rounds give an eight-character
            // password.
            byte[] randomBytes = new byte[4];
            for (int i = 0; i < 8; i++) {
                rng.GetBytes(randomBytes);
                int index = (int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)_passwordDictionary.Length);
                res += _passwordDictionary[index];
            }
        }
        return res;
    }

    public string EncryptString(string plainText, string password) {
        SHA256 sha256 = SHA256.Create();
        // SHA-256 always yields 32 bytes, so a password of any length becomes a valid 256-bit AES
        // key; DecryptString derives it the same way.
        byte[] key = sha256.ComputeHash(Encoding.ASCII.GetBytes(password));
        byte[] iv = new byte[16];
        string res;
        using (Aes aesAlg = Aes.Create()) {
            aesAlg.Mode = CipherMode.CBC;

            aesAlg.Key = key;
            // DecryptString sets the same IV; changing it on one side only makes previously stored
            // data undecryptable.
            aesAlg.IV = iv;

            
            using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream()) {
                using (ICryptoTransform encryptor = aesAlg.CreateEncryptor()) {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)) {
                        // UTF-8, so text beyond ASCII round-trips; ASCII text gives the same bytes.
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        csEncrypt.Write(bytes,0, bytes.Length);
                        // Flushing pads and writes the last block; reading the memory stream
                        // before this would miss it.
                        csEncrypt.FlushFinalBlock();
                        
                        byte[] encrypted = msEncrypt.ToArray();
                        msEncrypt.Close();
                        csEncrypt.Close();
                        // Base64 lets the binary ciphertext be stored as text, and DecryptString
                        // expects exactly this form.
                        res = Convert.ToBase64String(encrypted, 0, encrypted.Length);
                    }
                }
            }
        }
        return res;
    }
    public string DecryptString(string cipherText, string password) {
        SHA256 sha256 = SHA256.Create();
        byte[] key = sha256.ComputeHash(Encoding.ASCII.GetBytes(password));
        byte[] iv = new byte[16];
        string plaintext;
        using (Aes aesAlg = Aes.Create()) {
            aesAlg.Mode = CipherMode.CBC;

            aesAlg.Key = key;
            aesAlg.IV = iv;


            using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream()) {
                using (ICryptoTransform decryptor = aesAlg.CreateDecryptor()) {
                    // Decryption also runs in write mode: ciphertext goes in, and plaintext
                    // collects in msDecrypt.
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Write)) {
                        plaintext = string.Empty;
                        try {
                            // Bad Base64 throws here, and a wrong password usually throws at the
                            // flush as invalid padding; the finally block only closes the streams,
                            // so the exception reaches the caller.
                            byte[] encrypted = Convert.FromBase64String(cipherText);
                            csDecrypt.Write(encrypted, 0, encrypted.Length);
                            csDecrypt.FlushFinalBlock();
                            var bytes = msDecrypt.ToArray();
                            plaintext = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                        } finally {
                            msDecrypt.Close();
                            csDecrypt.Close();
                        }
                        
                    }
                }
            }
        }

        return plaintext;
    }

    public string ToBase64(string str) {
        // '/' becomes '-' so the result can serve as a file name without naming a subfolder; '+'
        // and '=' are kept.
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(str)).Replace('/', '-');
    }
}
