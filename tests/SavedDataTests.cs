/*
 * Checks that a coin balance is saved encrypted under a twice-Base64-encoded file name and
 * reloaded after a restart, and exercises the cryptography helper's hash, password, salt,
 * encryption and path-safe Base64 calls.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

public class SavedDataTests
{
    [Fact]
    public void SavedValuesAreEncryptedUnderBase64NamesAndReadAfterARestart()
    {
        Game.Start();
        // A negative amount raises the balance; the saved value is expected to be 5.
        GameplayController.instance.ConsumeCoins(-5);

        var crypto = CryptographyManager.instance;
        // The file name is "coins" Base64-encoded twice.
        string path = Path.Combine(Game.dataFolder, "data", crypto.ToBase64(crypto.ToBase64("coins")));
        string saved = File.ReadAllText(path);
        Assert.DoesNotContain("value", saved);
        // The device's unique identifier serves as the password.
        Assert.Equal("{\"value\":5}", crypto.DecryptString(saved, SystemInfo.deviceUniqueIdentifier));

        // Coins must come back from the file, not from memory.
        Game.Restart();
        Assert.Equal(5, GameplayController.instance.coins);
    }

    [Fact]
    public void CryptographyManagersPublicCalls()
    {
        var crypto = CryptographyManager.instance;
        string hash = crypto.PassCryptography("data");
        // 32 uppercase hex digits encode 16 bytes.
        Assert.Matches("^[0-9A-F]{32}$", hash);
        Assert.Equal(hash, crypto.PassCryptography("data"));
        Assert.NotEqual(hash, crypto.PassCryptography("date"));

        Assert.Matches("^[A-Za-z0-9]{8}$", crypto.GeneratePassword());
        Assert.NotEqual(crypto.GeneratePassword(), crypto.GeneratePassword());
        Assert.Equal("5alt", crypto.GetSalt());

        // Longer than one block, so the round trip covers several blocks.
        string secret = crypto.EncryptString("a longer text than one block", "password");
        Assert.Equal("a longer text than one block", crypto.DecryptString(secret, "password"));
        Assert.ThrowsAny<System.Security.Cryptography.CryptographicException>(() => crypto.DecryptString(secret, "other"));

        // Base64 of "???" is "Pz8/": the slash would split a path.
        Assert.Equal("Pz8-", crypto.ToBase64("???"));
    }
}
