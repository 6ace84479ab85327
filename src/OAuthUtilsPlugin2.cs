/*
 * Static helpers for the web layer: a new session id written to shared headers, JSON-described
 * cookies stored in and read from WLCookieManager's shared container, and the RSA modulus and
 * exponent pulled from a base64 DER public key. The async entry points run on thread-pool tasks
 * and turn exceptions into ERROR results. getCookies and deleteCookie run synchronously and let
 * exceptions escape.
 */
using Windows.Foundation.Metadata;
using Windows.Foundation;

using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using Windows.ApplicationModel;


using System.IO;
using Newtonsoft.Json.Linq;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;

namespace SoltaLix
{
	/// <summary>
	/// OAuthUtils public calls.
	/// </summary>
	internal sealed class OAuthUtilsPlugin2 : IOAuthUtilsPluginClass
	{
		private static string RESULT_ERROR = "result:error";

		/// <summary>
		/// Each call makes a new GUID and overwrites the X-WL-Session global header, so the headers
		/// carry the most recent id.
		/// </summary>
		public static string getWlSessionId()
		{
				var wlSessionId = Guid.NewGuid().ToString();
				HeaderRepository.getInstance().globalHeaders["X-WL-Session"] = wlSessionId;
				return wlSessionId;
		}



		public static IAsyncOperation<PluginResult2> setCookie([In] string cookieStr, [In] string url)
		{
			return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(() =>
			{
				try
				{
					var cookieObj = JObject.Parse(cookieStr);
					var cookie = jsonToCookie(cookieObj);
					// jsonToCookie returns null when name or value is missing. Invalid JSON or an
					// unparsable date throws instead and reaches the catch with its message.
					if (cookie == null)
					{
						return new PluginResult2(ResultCode.ERROR, RESULT_ERROR);
					}

					// The url must be absolute. A cookie the container rejects, such as one whose
					// domain does not fit the url, ends as ERROR with the exception message.
					WLCookieManager.cookieContainer.Add(new Uri(url), cookie);
					return new PluginResult2(ResultCode.OK);
				}
				catch (Exception e)
				{
					return new PluginResult2(ResultCode.ERROR, e.Message);
				}
			}, token));
		}

		public static string getCookies([In] string url)
		{
			var arrCookies = new JArray();

			var cookies = WLCookieManager.cookieContainer.GetCookies(new Uri(url));

			foreach (Cookie c in cookies)
			{
				// Secure and HttpOnly cookies are left out of the returned array. If nothing
				// qualifies, the result is "[]".
				if (!c.Secure && !c.HttpOnly)
				{
					arrCookies.Add(cookieToJson(c));
				}
			}

			return arrCookies.ToString();
		}

		/// <summary>
		/// Marks every cookie whose name matches exactly (case-sensitive) as expired rather than
		/// removing it.
		/// </summary>
		public static void deleteCookie([In] string name, [In] string url)
		{
			var cookies = WLCookieManager.cookieContainer.GetCookies(new Uri(url));
			foreach (Cookie c in cookies)
			{
				if (c.Name.Equals(name))
				{
					c.Expired = true;
				}
			}
		}

		public static IAsyncOperation<PluginResult2> getModulusAndExponent([In] string keyPair)
		{
			return AsyncInfo.Run<PluginResult2>(token => Task.Run<PluginResult2>(() =>
			{
				try
				{
					byte[] keyBytes;
					IBuffer iBuffer = CryptographicBuffer.DecodeFromBase64String(keyPair);
					CryptographicBuffer.CopyToByteArray(iBuffer, out keyBytes);
					var modAndExp = internalGetModulusAndExponent(keyBytes);
					return new PluginResult2(ResultCode.OK, modAndExp);
				}
				catch (Exception e)
				{
					return new PluginResult2(ResultCode.ERROR);
				}
			}, token));
		}

		/// <summary>
		/// Walks a DER public key by hand: the outer SEQUENCE, the algorithm SEQUENCE with its OID,
		/// a BIT STRING, then a SEQUENCE holding the modulus and exponent INTEGERs. Each tag check
		/// consumes its byte whether or not it matches, and a missing tag leaves that key out of
		/// the result.
		/// </summary>
		private static JObject internalGetModulusAndExponent(byte[] key)
		{
			JObject jsonObj = new JObject();
			MemoryStream ms = new MemoryStream(key);
			BinaryReader reader = new BinaryReader(ms);
			if (reader.ReadByte() == 0x30) ReadASNLength(reader);
			int sequenceLength = 0;
			if (reader.ReadByte() == 0x30) sequenceLength = ReadASNLength(reader);
			if (reader.ReadByte() == 0x06)
			{
				int oidLength = ReadASNLength(reader);

				byte[] oid = new byte[oidLength];
				reader.Read(oid, 0, oid.Length);

				// Skips the rest of the algorithm SEQUENCE, where the 2 counts the OID tag and its
				// length byte. For example, a SEQUENCE length of 13 and a 9-byte OID leave 2
				// bytes.
				int remSeqLen = sequenceLength - 2 - oid.Length;
				reader.ReadBytes(remSeqLen);
			}
			if (reader.ReadByte() == 0x03)
			{
				ReadASNLength(reader);
				reader.ReadByte();
				if (reader.ReadByte() == 0x30)
				{
					ReadASNLength(reader);
					if (reader.ReadByte() == 0x02)
					{
						int modulusLength = ReadASNLength(reader);
						byte[] modulus = new byte[modulusLength];
						reader.Read(modulus, 0, modulus.Length);

						// DER prefixes a zero byte when the top bit is set. That byte is dropped
						// before base64.
						if (modulus[0] == 0x00)
						{
							byte[] newModulus = new byte[modulus.Length - 1];
							Array.Copy(modulus, 1, newModulus, 0, modulus.Length - 1);
							jsonObj.Add("modulus", Convert.ToBase64String(newModulus));

						}
						else
						{
							jsonObj.Add("modulus", Convert.ToBase64String(modulus));
						}

						if (reader.ReadByte() == 0x02)
						{
							int exponentLength = ReadASNLength(reader);
							byte[] exponent = new byte[exponentLength];
							reader.Read(exponent, 0, exponent.Length);
							jsonObj.Add("exponent", Convert.ToBase64String(exponent));
						}


					}
				}

			}
			return jsonObj;
		}

		// Wrapper for reading int values in ASN byte arrays
		private static int ReadASNLength(BinaryReader reader)
		{
			// Note: this method reads ASN lengths from binary streams that only encode the length
			//       values up to 32-bit integers. If your particular byte stream contains values
			//       larger than this, please adjust your use of this method accordingly.
			int length = reader.ReadByte();
			// Long form: the low bits give the number of length bytes that follow. For example,
			// 0x82 0x01 0x0F fills positions 2 and 3, and after reversing for little-endian
			// BitConverter gives 0x010F = 271.
			if ((length & 0x80) == 0x80)
			{
				int bytes = length & 0x0F;
				byte[] lengthArray = new byte[4];
				reader.Read(lengthArray, 4 - bytes, bytes);
				Array.Reverse(lengthArray);
				length = BitConverter.ToInt32(lengthArray, 0);
			}

			return length;
		}

		private static Cookie jsonToCookie(JObject json)
		{
            if ((string)json.GetValue("name", StringComparison.OrdinalIgnoreCase) != null && (string)json.GetValue("value", StringComparison.OrdinalIgnoreCase) != null)
            {
                var cookie = new Cookie((string)json.GetValue("name", StringComparison.OrdinalIgnoreCase),
                                        (string)json.GetValue("value", StringComparison.OrdinalIgnoreCase));
                cookie.Domain = (string)json.GetValue("domain", StringComparison.OrdinalIgnoreCase);
                cookie.Path = (string)json.GetValue("path", StringComparison.OrdinalIgnoreCase);
                string dateString = (string)json.GetValue("expires", StringComparison.OrdinalIgnoreCase);
                // A missing expires gives DateTime.MinValue, and unparsable text throws
                // FormatException to the caller.
                DateTime date = Convert.ToDateTime(dateString);
                cookie.Expires = date;
                return cookie;
            }
			return null;
		}

		/// <summary>
		/// Writes the same key names that jsonToCookie reads, so objects from getCookies use the
		/// shape setCookie accepts.
		/// </summary>
		private static JObject cookieToJson(Cookie cookie)
		{
			JObject json = new JObject();
			json.Add("name", cookie.Name);
			json.Add("value", cookie.Value);
			json.Add("domain", cookie.Domain);
			json.Add("path", cookie.Path);
			json.Add("expires", cookie.Expires);
			return json;
		}
	}

	class WLCookieManager
	{
		internal static CookieContainer cookieContainer = new CookieContainer();
		private static string cookieString;

		internal static string getCookieString()
		{
			return cookieString;
		}

		internal static void setCookieString(string cookieStr)
		{
			cookieString = cookieStr;
		}

		internal static void clearCookies()
		{
			// Replaces the container instead of emptying it, so later reads of cookieContainer see
			// no cookies.
			cookieContainer = new CookieContainer();
		}
	}
}
