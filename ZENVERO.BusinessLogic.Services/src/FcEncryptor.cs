/*
 * Encrypts and decrypts files and streams with one shared Rijndael instance in zero padding,
 * passing the same static byte array as key and IV. The file methods wrap the stream methods and
 * delete the source only after both file streams are closed, so a failure leaves the source in
 * place.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZENVERO.BusinessLogic.Services
{
	public static class FcEncryptor
	{
		private static readonly byte[] Bytes = new UnicodeEncoding().GetBytes("CHANGEME");
		private static readonly RijndaelManaged Crypt = new RijndaelManaged
		{
			Padding = PaddingMode.Zeros
		};

		public static void DecryptFile(string source, string destination, bool deleteSource)
		{
			using (var sourceFile = new FileStream(source, FileMode.Open))
			using (var destinationFile = new FileStream(destination, FileMode.Create))
			{
				DecryptStream(sourceFile, destinationFile);
			}

			if (deleteSource)
				File.Delete(source);
		}

		public static void DecryptStream(Stream source, Stream destination)
		{
			// Zero padding is not stripped, so the output keeps padding bytes up to a whole block;
			// disposing the CryptoStream also closes source.
			using var decryption = new CryptoStream(source, Crypt.CreateDecryptor(Bytes, Bytes), CryptoStreamMode.Read);

			decryption.CopyTo(destination);
		}

		public static void EncryptFile(string source, string destination, bool deleteSource)
		{
			using (var sourceFile = new FileStream(source, FileMode.Open))
			using (var destinationFile = new FileStream(destination, FileMode.Create))
			{
				EncryptStream(sourceFile, destinationFile);
			}

			if (deleteSource)
				File.Delete(source);
		}

		public static void EncryptStream(Stream source, Stream destination)
		{
			// Encryption always starts at the beginning of source, so the stream must be seekable.
			source.Seek(0, SeekOrigin.Begin);

			// Disposing this CryptoStream at method end writes the final padded block and closes
			// destination.
			using var encryption = new CryptoStream(destination, Crypt.CreateEncryptor(Bytes, Bytes), CryptoStreamMode.Write);

			source.CopyTo(encryption);
		}
	}
}
