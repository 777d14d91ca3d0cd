/*
 * Wraps PlayerPrefs behind one lock and adds optional AES-CBC encryption of stored values. Every
 * getter first tries the hashed-key encrypted entry through ReadEncrypted, then the plain
 * PlayerPrefs entry, then the default. Every setter goes through Write, which picks the encrypted
 * or plain form by the encrypt flag. The cipher key is derived from the device id and cached, so
 * entries written under another id generally fail to decrypt and read as missing.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace QUADETRA.QUADETRAExtendedPlayerPrefs
{
	/// <summary>
	/// PlayerPrefs with longs (as text) and bools (as 0/1). After EnableEncryption() values are
	/// written AES-encrypted under a hashed key, with a key derived from the device id; reads
	/// prefer the encrypted entry and fall back to the plain one, so values stored before still
	/// read the same. A write keeps only one of the two entries.
	/// </summary>
	public static class ExtendedPlayerPrefs
	{
		private static readonly object prefsLock = new object();
		/// <summary>
		/// Stays false until EnableEncryption is called, and nothing here resets it, so every later
		/// write is encrypted.
		/// </summary>
		private static bool encrypt;
		/// <summary>
		/// Device id the cached key was derived from; CipherKey recomputes the key when the current
		/// id differs.
		/// </summary>
		private static string cipherOwner;
		private static byte[] cipherKey;

		public static void EnableEncryption()
		{
			encrypt = true;
		}

		public static void Flush()
		{
			lock (prefsLock)
			{
				PlayerPrefs.Save();
			}
		}

		public static bool HasKey(string key)
		{
			lock (prefsLock)
			{
				// True for either form, since a key may exist plain (written before encryption) or
				// encrypted.
				return PlayerPrefs.HasKey(key) || PlayerPrefs.HasKey(EncryptedKey(key));
			}
		}

		public static string GetString(string key, string defaultValue)
		{
			lock (prefsLock)
			{
				string text = ReadEncrypted(key);
				return text ?? PlayerPrefs.GetString(key, defaultValue);
			}
		}

		public static void SetString(string key, string value)
		{
			Write(key, value, delegate { PlayerPrefs.SetString(key, value); });
		}

		public static int GetInt(string key, int defaultValue)
		{
			lock (prefsLock)
			{
				int value;
				string text = ReadEncrypted(key);
				// An encrypted entry that does not parse as an int is ignored, and the plain int
				// is read instead.
				if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					return value;
				}
				return PlayerPrefs.GetInt(key, defaultValue);
			}
		}

		public static void SetInt(string key, int value)
		{
			Write(key, value.ToString(CultureInfo.InvariantCulture), delegate { PlayerPrefs.SetInt(key, value); });
		}

		public static long GetLong(string key, long defaultValue)
		{
			lock (prefsLock)
			{
				long value;
				// Longs have no native PlayerPrefs type, so both forms are text; for example, 42
				// is stored as "42".
				string text = ReadEncrypted(key) ?? PlayerPrefs.GetString(key, null);
				if (text != null && long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
				{
					return value;
				}
				return defaultValue;
			}
		}

		public static void SetLong(string key, long value)
		{
			string text = value.ToString(CultureInfo.InvariantCulture);
			Write(key, text, delegate { PlayerPrefs.SetString(key, text); });
		}

		public static float GetFloat(string key, float defaultValue)
		{
			lock (prefsLock)
			{
				float value;
				string text = ReadEncrypted(key);
				if (text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					return value;
				}
				return PlayerPrefs.GetFloat(key, defaultValue);
			}
		}

		public static void SetFloat(string key, float value)
		{
			// "R" gives round-trip text, so the float parsed back equals the one stored.
			Write(key, value.ToString("R", CultureInfo.InvariantCulture), delegate { PlayerPrefs.SetFloat(key, value); });
		}

		public static bool GetBool(string key, bool defaultValue)
		{
			// Any non-zero stored int reads as true; the default maps to 1 or 0, so a missing key
			// returns it unchanged.
			return GetInt(key, defaultValue ? 1 : 0) != 0;
		}

		public static void SetBool(string key, bool value)
		{
			SetInt(key, value ? 1 : 0);
		}

		private static void Write(string key, string text, Action writePlain)
		{
			lock (prefsLock)
			{
				string encryptedKey = EncryptedKey(key);
				if (encrypt)
				{
					PlayerPrefs.SetString(encryptedKey, Encrypt(text));
					PlayerPrefs.DeleteKey(key);
				}
				else
				{
					writePlain();
					PlayerPrefs.DeleteKey(encryptedKey);
				}
			}
		}

		private static string EncryptedKey(string key)
		{
			// The entry name is "x_" plus the 64 hex digits of the key's SHA-256, so the stored
			// name does not show the key.
			return "x_" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key)));
		}

		/// <summary>
		/// The decrypted text of the key's encrypted entry; null when there is none or it cannot be
		/// read (e.g. written on another device).
		/// </summary>
		private static string ReadEncrypted(string key)
		{
			string encryptedKey = EncryptedKey(key);
			if (!PlayerPrefs.HasKey(encryptedKey))
			{
				return null;
			}
			try
			{
				byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(encryptedKey, string.Empty));
				using (Aes aes = Aes.Create())
				{
					aes.Key = CipherKey();
					// The first 16 bytes are the IV written by Encrypt and the rest is ciphertext;
					// shorter data throws and is caught below.
					byte[] iv = new byte[16];
					Array.Copy(data, iv, 16);
					return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(16), iv));
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		private static string Encrypt(string text)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = CipherKey();
				// A fresh random IV is made for each write and stored ahead of the ciphertext, so
				// ReadEncrypted can recover it.
				aes.GenerateIV();
				byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
				byte[] data = new byte[aes.IV.Length + cipher.Length];
				aes.IV.CopyTo(data, 0);
				cipher.CopyTo(data, aes.IV.Length);
				return Convert.ToBase64String(data);
			}
		}

		private static byte[] CipherKey()
		{
			string owner = SystemInfo.deviceUniqueIdentifier;
			if (cipherKey == null || owner != cipherOwner)
			{
				// SHA-256 yields 32 bytes, which makes an AES-256 key.
				cipherKey = SHA256.HashData(Encoding.UTF8.GetBytes("QUADETRA.ExtendedPlayerPrefs/" + owner));
				cipherOwner = owner;
			}
			return cipherKey;
		}
	}
}
