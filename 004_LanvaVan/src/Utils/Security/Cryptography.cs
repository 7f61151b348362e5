using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace LanvaVan.Utils.Security
{
	/// <summary>
	/// Saves and loads objects as encrypted files (binary serialization through a
	/// System.Security.Cryptography cipher), used for the instrument registration tables.
	/// The product's key table is not part of this code: <see cref="GetEntry"/> holds no keys and
	/// refuses every request, and so do <see cref="Encrypt"/> and <see cref="Decrypt"/>, which
	/// would use the built-in key. Tables that need such a key can therefore be neither read nor
	/// written, and the program treats the instrument as it does when no registration can be read.
	/// </summary>
	public static class Cryptography
	{
		public enum EncryptionAlgorithm
		{
			TripleDES,
		}

		/// <summary>
		/// An entry of the key table. There is no key table here, so this always throws.
		/// </summary>
		public static byte[] GetEntry(int table, int entry)
		{
			throw new CryptographicException(string.Format("No key table available (entry {0},{1}).", table, entry));
		}

		/// <summary>
		/// Encrypts with the built-in key, which is not available: always throws.
		/// </summary>
		public static byte[] Encrypt(byte[] data)
		{
			throw new CryptographicException("No built-in key available.");
		}

		/// <summary>
		/// Decrypts with the built-in key, which is not available: always throws.
		/// </summary>
		public static byte[] Decrypt(byte[] data)
		{
			throw new CryptographicException("No built-in key available.");
		}

		/// <summary>
		/// Serializes <paramref name="graph"/> and writes it encrypted to the file.
		/// </summary>
		public static void SaveEncrypted(string fileName, object graph, byte[] key, byte[] iv, EncryptionAlgorithm algorithm)
		{
			using (SymmetricAlgorithm cipher = CreateAlgorithm(algorithm))
			using (ICryptoTransform encryptor = cipher.CreateEncryptor(key, iv))
			using (FileStream file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			using (CryptoStream crypto = new CryptoStream(file, encryptor, CryptoStreamMode.Write))
			{
				new BinaryFormatter().Serialize(crypto, graph);
				crypto.FlushFinalBlock();
			}
		}

		/// <summary>
		/// Reads and decrypts a file written by <see cref="SaveEncrypted"/> and returns the object.
		/// </summary>
		public static object LoadDecrypted(string fileName, byte[] key, byte[] iv, EncryptionAlgorithm algorithm)
		{
			using (SymmetricAlgorithm cipher = CreateAlgorithm(algorithm))
			using (ICryptoTransform decryptor = cipher.CreateDecryptor(key, iv))
			using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
			using (CryptoStream crypto = new CryptoStream(file, decryptor, CryptoStreamMode.Read))
			{
				return new BinaryFormatter().Deserialize(crypto);
			}
		}

		private static SymmetricAlgorithm CreateAlgorithm(EncryptionAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case EncryptionAlgorithm.TripleDES:
					return TripleDES.Create();
				default:
					throw new ArgumentOutOfRangeException("algorithm", algorithm, "Unknown encryption algorithm.");
			}
		}
	}
}
