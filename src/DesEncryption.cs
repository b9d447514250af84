/*
 * Encrypts strings with DES under a key derived from a password, and reverses it. The output is
 * Base64 of the random 8-byte IV followed by the ciphertext, so TryDecrypt takes the IV from the
 * first 8 bytes and derives the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DESEncryption : IEncryption
{
	private const int Iterations = 1000;
	
	public string Encrypt(string plainText, string password)
	{
		if (plainText == null)
		{
			throw new ArgumentNullException("plainText");
		}
		if (string.IsNullOrEmpty(password))
		{
			throw new ArgumentNullException("password");
		}
		
		var des = new DESCryptoServiceProvider();
		des.GenerateIV();
		// The IV is also the PBKDF2 salt, so each call yields a different key and ciphertext even
		// for the same text and password.
		var derivedPassword = new Rfc2898DeriveBytes(password, des.IV, Iterations);
		byte[] derivedKey = derivedPassword.GetBytes(8);
		
		using (var encryptedStream = new MemoryStream())
		{
			using (var cryptoStream = new CryptoStream(encryptedStream, des.CreateEncryptor(derivedKey, des.IV), CryptoStreamMode.Write))
			{
				// The IV is written straight to the underlying stream, not through the encryptor,
				// so it stays readable in front of the ciphertext.
				encryptedStream.Write(des.IV, 0, des.IV.Length);
				byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
				cryptoStream.Write(plainBytes, 0, plainBytes.Length);
				cryptoStream.FlushFinalBlock();
				return Convert.ToBase64String(encryptedStream.ToArray());
			}
		}
	}
	
	
	public bool TryDecrypt(string cipherText, string password, out string plainText)
	{
		// Empty input fails without throwing, and the caller gets an empty string.
		if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
		{
			plainText = string.Empty;
			return false;
		}
		try 
		{
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			using (var encryptedStream = new MemoryStream(cipherBytes))
			{
				var des = new DESCryptoServiceProvider();
				byte[] IV = new byte[8];
				encryptedStream.Read(IV, 0, IV.Length);
				var derivedPassword = new Rfc2898DeriveBytes(password, IV, Iterations);
				byte[] derivedKey = derivedPassword.GetBytes(8);
				
				using (var cryptoStream = new CryptoStream(encryptedStream, des.CreateDecryptor(derivedKey, IV), CryptoStreamMode.Read))
				{
					using (var reader = new StreamReader(cryptoStream))
					{
						plainText = reader.ReadToEnd();
						return true;
					}
				}
			}
		} catch (Exception e) {
			// Malformed Base64 or a failed decryption ends up here and is reported as false with
			// empty text, not as an exception.
			System.Console.WriteLine(e);
			plainText = string.Empty;
			return false;
		}
	}
}
