/*
 * Encrypts and decrypts strings with Rijndael, exchanging the ciphertext as Base64 text. Both
 * directions build the key and the IV from the same cached string, taken from the executing
 * assembly's full name. Text produced by encrypt can therefore be read back by decrypt only under
 * an assembly whose full name begins with the same 16 characters.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace Lornerel.Dali
{
	internal class Util
	{
		private static string es_ = null;
		private static string es
		{
			get
			{
				if(es_ == null)
				{
					// Sixteen ASCII-encoded characters give 16 bytes, which is a 128-bit key and a
					// block-sized IV; a full name shorter than 16 characters makes Substring
					// throw.
					es_ = Assembly.GetExecutingAssembly().FullName.Substring(0, 16);
				}
				return es_;
			}
		}

		internal static string encrypt(string message)
		{
			StreamWriter sw = null;
            CryptoStream cs = null;
			MemoryStream ms = new System.IO.MemoryStream();
            
			try
			{
				RijndaelManaged cipher = new RijndaelManaged();

				cipher.Key = System.Text.Encoding.ASCII.GetBytes(es);
				cipher.IV  = System.Text.Encoding.ASCII.GetBytes(es);

				cs = new CryptoStream(ms, cipher.CreateEncryptor(), CryptoStreamMode.Write);
				sw = new StreamWriter(cs);
				// AutoFlush pushes the written text into the crypto stream before FlushFinalBlock
				// pads and writes the last block, so none of it is left in the writer's buffer.
				sw.AutoFlush = true;
				sw.Write(message);
				cs.FlushFinalBlock();
				ms.Flush();
				
				Byte [] bytes = ms.ToArray();
				string result = Convert.ToBase64String(bytes, 0, bytes.Length);

				return result;
			}
			catch(Exception e)
			{
				// Any failure is rethrown as ApplicationException, with the original exception
				// kept as the inner exception.
				throw new ApplicationException("Error encrypting data.", e);
			}
			finally
			{
				if(sw != null)
					sw.Close();
				if(cs != null)
					cs.Close();
				ms.Close();
			}
		}

		internal static string decrypt(string cipherText)
		{
			CryptoStream cs = null;
			StreamReader sw = null;
            MemoryStream   ms = null;

			// This runs outside the try, so input that is not valid Base64 throws FormatException
			// directly and is not wrapped.
			Byte[] bytes = Convert.FromBase64String(cipherText);         
			try
			{
				ms = new System.IO.MemoryStream(bytes);
				RijndaelManaged cipher = new RijndaelManaged();

				cipher.Key = System.Text.Encoding.ASCII.GetBytes(es);
				cipher.IV  = System.Text.Encoding.ASCII.GetBytes(es);

				cs = new CryptoStream(ms, cipher.CreateDecryptor(), CryptoStreamMode.Read);
				sw = new StreamReader(cs);
				
				string result = sw.ReadToEnd();
				
				return result;
			}
			catch(Exception e)
			{
				// A wrong key or bad padding surfaces here, wrapped like the other failures.
				throw new ApplicationException("Error decrypting data.", e);
			}
			finally
			{
				if(sw != null)
					sw.Close();
				if(cs != null)
					cs.Close();
				if(ms != null)
					ms.Close();
			}
		}
	}
}
