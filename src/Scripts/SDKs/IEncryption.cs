/// <summary>
/// Encrypts a text with a password and decrypts it back.
/// </summary>
public interface IEncryption
{
	string Encrypt(string plainText, string password);

	bool TryDecrypt(string cipherText, string password, out string plainText);
}
