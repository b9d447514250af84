/// <summary>Common interface for all encryption implementation.</summary>
public interface IEncryption {
    /// <summary>Encrypts a string.</summary>
    /// <param name="plainText">Data to be encrypted.</param>
    /// <param name="password">Password for encryption.</param>
    /// <returns>Encrypted data in string manner.</returns>
    string Encrypt(string plainText, string password);

    /// <summary>Attempt to decrypt a string.</summary>
    /// <param name="cipherText">Data to be decrypted.</param>
    /// <param name="password">Password for decryption.</param>
    /// <param name="plainText">Output parameter for decrypted data.</param>
    /// <returns>True if the decryption successful; otherwise false.</returns>
    bool TryDecrypt(string cipherText, string password, out string plainText);
}
