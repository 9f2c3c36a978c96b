using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DESEncryption : IEncryption 
{
    #region Konstanten

    private const int Iterations = 1000;

    #endregion

	public DESEncryption()
	{
	}

	public string Encrypt(string plainText, string password)
	{

		
		if (plainText == null)
			throw new ArgumentNullException("plainText");
		if (string.IsNullOrEmpty(password))
			throw new ArgumentNullException("password");

		// Erzeugen eines Initialisierungsvektors, welcher jedes Mal
		// neu generiert wird, um sicherzustellen, dass unterschiedliche
		// Ciphertexte erzeugt werden, wenn derselbe Klartext mehrmals
		// verschlüsselt wird.
		DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
		cryptoProvider.GenerateIV();

		// Ableiten eines Passwort abhängigen Schüssels unter Verwendung
		// des Initialisierungsvektors.
		var deriveBytes = new Rfc2898DeriveBytes(password, cryptoProvider.IV, Iterations);
		// Symmetrischen Schlüssel erzeugen
		byte[] key = deriveBytes.GetBytes(8);

		// Verschlüsselung durchführen
		using (var msEncrypt = new MemoryStream())
		{
			using (var csEncrypt = new CryptoStream(msEncrypt, cryptoProvider.CreateEncryptor(key, cryptoProvider.IV), CryptoStreamMode.Write))
			{
				// Initialisierungsvektor in Ausgabestrom schreiben
				msEncrypt.Write(cryptoProvider.IV, 0, cryptoProvider.IV.Length);
				// Klartext verschlüsseln und in Ausgabestrom schreiben
				byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
				csEncrypt.Write(plainBytes, 0, plainBytes.Length);
				csEncrypt.FlushFinalBlock();
				
				// Base 64 String des Ciphertextes zurückgeben
				return Convert.ToBase64String(msEncrypt.ToArray());
			}
		}
	}

	public bool TryDecrypt(string cipherText, string password, out string plainText)
	{
		if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(password))
		{
			plainText = string.Empty;
			return false;
		}

		try
		{
			// Base 64 Ciphertext in Byte Array konvertieren
			byte[] cipherBytes = Convert.FromBase64String(cipherText);
			
			// Verschlüsselung durchführen
			using (var msDecrypt = new MemoryStream(cipherBytes))
			{
				var cryptoProvider = new DESCryptoServiceProvider();
				// Extrahieren des Initialisierungsvektors aus dem Ciphertext
				var iv = new byte[8]; 
				msDecrypt.Read(iv, 0, iv.Length);
				
				// Ableiten eines Passwort abhängigen Schüssels unter Verwendung
				// des Initialisierungsvektors.
				var deriveBytes = new Rfc2898DeriveBytes(password, iv, Iterations);
				// Symmetrischen Schlüssel erzeugen
				byte[] key = deriveBytes.GetBytes(8);

				using (var csDecrypt = new CryptoStream(msDecrypt, cryptoProvider.CreateDecryptor(key, iv), CryptoStreamMode.Read))
				{
					using (var srDecrypt = new StreamReader(csDecrypt))
					{// Extrahieren des Klartextes
						plainText = srDecrypt.ReadToEnd();
						// Rückgabe des entschlüsselten Klartextes
						return true;
					}
				}
			}
		}
		catch (Exception ex)
		{
			Console.WriteLine(ex);
			plainText = string.Empty;
			return false;
		}
	}
}
