/*
 * Collects static helpers for form encoding, JSON extraction, platform detection, RSA public-key
 * parsing and a content checksum of the app's www folder. getModulusAndExponent walks a
 * DER-encoded public key with ReadASNLength and returns the modulus and exponent as Base64 in a
 * JObject. listFilesAndFolders walks the www folder recursively and feeds every file not excluded
 * by extension into one MD5 hash held in a static field, returning its uppercase hex digest. That
 * hash state is shared across calls and is reset only when a digest is read, so one listing must
 * finish before another starts.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.ApplicationModel;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.Storage;

namespace SoltaLix
{
    class WLUtils
    {
        private static readonly string AMPERSAND = "&";
        private const string FOLDER_PREFIX = "\\";
        private const int PADDING_FACTOR = 3;
        private static readonly string EQUALS = "=";
        private const char SPACE = ' ';
        private static readonly char DOUBLEQUOTES = '"';
        /// <summary>
        /// Read once when the class is first used; every folder walk starts from this install
        /// location.
        /// </summary>
        private static Package package = Package.Current;
        private static StorageFolder installedLocation = package.InstalledLocation;

        /// <summary>
        /// Keys are written as given and only values are URL-encoded, for example {a: "x y", b:
        /// "1"} gives "a=x+y&amp;b=1"; an empty dictionary gives "".
        /// </summary>
        internal static string UrlEncode(Dictionary<string, string> parms)
        {
            string postData = "";
            bool isFirst = true;

            foreach (KeyValuePair<string, string> pair in parms)
            {
                if (!isFirst)
                {
                    postData += AMPERSAND;
                }
                else
                {
                    isFirst = false;
                }
                postData += pair.Key + EQUALS + WebUtility.UrlEncode(pair.Value);
            }

            return postData;
        }

        internal static string trimDoubleQuotes(string str)
        {
            // Removes every leading and trailing double quote, not just one pair.
            return str.Trim(DOUBLEQUOTES);
        }

        /**
         *  Private Logging method
         */
        internal static void LOG(string str)
        {
        }

        /**
         *  Private Logging method with exception parameter
         */
        internal static void LOG(string str, Exception e)
        {
        }

        internal static bool isWindowsPhone()
        {
            EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
            // The test is > 0, so a name that begins with "Phone" at index 0 is not counted as a
            // phone.
            return deviceInfo.OperatingSystem.IndexOf("Phone") > 0;
        }

        internal static JObject parseResponseTextToJSON(string responseText)
        {
            // Keeps the text from the first '{' through the last '}', so "cb({\"a\":1});" yields
            // {"a":1}; no braces or a parse failure returns null.
            int start = responseText.IndexOf('{');
            int end = responseText.LastIndexOf('}') + 1;

            if (start == -1 || end <= start)
            {
                return null;
            }

            string responseTextSubstring = responseText.Substring(start, end - start);
            try
            {
                return JObject.Parse(responseTextSubstring);
            }
            catch (Exception e)
            {
                LOG("Could not read JSON from response with text " + responseTextSubstring + ". Error is " + e.Message);
                return null;
            }
        }

        //Modulus and Exponent
        //http://stackoverflow.com/questions/3533050/how-to-obtain-the-modulus-and-exponent-of-rsa-public-key

        public static JObject getModulusAndExponent(Windows.Storage.Streams.IBuffer publicKeyBuffer)
        {
            // Any failure while copying or parsing the key gives null instead of throwing.
            try
            {
                byte[] publicKey;
                CryptographicBuffer.CopyToByteArray(publicKeyBuffer, out publicKey);

                return internalGetModulusAndExponent(publicKey);
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Walks a DER SubjectPublicKeyInfo: outer SEQUENCE (0x30), algorithm SEQUENCE holding an
        /// OID (0x06), BIT STRING (0x03), then a SEQUENCE of two INTEGERs (0x02). A byte that fails
        /// a tag check is consumed anyway, so parsing goes on from the next byte and the result may
        /// lack either key.
        /// </summary>
        private static JObject internalGetModulusAndExponent(byte[] key)
        {
            JObject response = new JObject();
            MemoryStream stream = new MemoryStream(key);
            BinaryReader reader = new BinaryReader(stream);
            if (reader.ReadByte() == 0x30)
                ReadASNLength(reader);
            int innerSeqLength = 0;

            if (reader.ReadByte() == 0x30)
            {
                innerSeqLength = WLUtils.ReadASNLength(reader);
            }

            if (reader.ReadByte() == 0x06)
            {
                int oidLength = WLUtils.ReadASNLength(reader);
                byte[] oid = new byte[oidLength];
                reader.Read(oid, 0, oid.Length);

                // The 2 covers the OID tag and its one-byte length; for rsaEncryption the inner
                // length 13 minus 2 minus 9 OID bytes skips the 2-byte NULL parameters.
                int remainingBytes = innerSeqLength - 2 - oid.Length;
                reader.ReadBytes(remainingBytes);
            }

            if (reader.ReadByte() == 0x03)
            {
                WLUtils.ReadASNLength(reader);
                // Skips the BIT STRING's unused-bits count before the key sequence.
                reader.ReadByte();
                if (reader.ReadByte() == 0x30)
                {
                    WLUtils.ReadASNLength(reader);

                    //read modulus
                    if (reader.ReadByte() == 0x02)
                    {
                        int modulusLength = WLUtils.ReadASNLength(reader);
                        byte[] modulus = new byte[modulusLength];
                        reader.Read(modulus, 0, modulus.Length);

                        // A leading zero is DER's sign padding, so a 257-byte modulus is trimmed
                        // to its 256 significant bytes.
                        if (modulus[0] == 0)
                        {
                            byte[] newModulus = new byte[modulus.Length - 1];
                            Array.Copy(modulus, 1, newModulus, 0, modulus.Length - 1);
                            response.Add("modulus", Convert.ToBase64String(newModulus));//Convert modulus to base64

                        }
                        else
                        {
                            response.Add("modulus", Convert.ToBase64String(modulus));
                        }

                        //read Exponent
                        if (reader.ReadByte() == 0x02)
                        {
                            int exponentLength = WLUtils.ReadASNLength(reader);
                            byte[] exponent = new byte[exponentLength];
                            reader.Read(exponent, 0, exponent.Length);
                            // Kept as raw big-endian bytes, so the common exponent 01 00 01
                            // encodes as "AQAB".
                            response.Add("exponent", Convert.ToBase64String(exponent));//convert exponent to base64
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Short form returns the byte itself; long form uses the low four bits as a count of
        /// following big-endian bytes. For 82 01 0F the bytes land at positions 2 and 3, reversal
        /// gives 0F 01 00 00, and the little-endian ToInt32 reads 271.
        /// </summary>
        private static int ReadASNLength(BinaryReader reader)
        {
            int length = reader.ReadByte();
            if ((length & 0x80) == 0x80)
            {
                int lengthSize = length & 0xf;

                byte[] lengthBytes = new byte[4];
                reader.Read(lengthBytes, 4 - lengthSize, lengthSize);

                Array.Reverse(lengthBytes);
                length = BitConverter.ToInt32(lengthBytes, 0);
            }
            return length;
        }

        //Code for calculating hash value
        private static StringBuilder folderContents;
        /// <summary>
        /// One MD5 hash instance is shared by every file read in a walk; GetValueAndReset empties
        /// it for the next walk.
        /// </summary>
        private static StringBuilder md5buff = new StringBuilder();
        private static String hashText;
        private static HashAlgorithmProvider alg = HashAlgorithmProvider.OpenAlgorithm("MD5");
        private static CryptographicHash hash = alg.CreateHash();

        /// <summary>
        /// The comma-separated extensions are compared as written, without trimming spaces; null
        /// means no file is skipped.
        /// </summary>
        public async static Task<String> listFilesAndFolders(String ignoredExtensions)
        {
            String[] ignoredExt = null;
            if (ignoredExtensions != null)
            {
                ignoredExt = ignoredExtensions.Split(',');
            }
            folderContents = new StringBuilder();
            folderContents.AppendLine(FOLDER_PREFIX + installedLocation.Name);
            StorageFolder www = await StorageFolder.GetFolderFromPathAsync(WLUtils.installedLocation.Path + "\\www");
            await RecurListFilesInFolder(www, 1, ignoredExt);

            // The digest covers file bytes only, in walk order; MD5's 16 bytes give 32 uppercase
            // hex characters.
            hashText = CryptographicBuffer.EncodeToHexString(hash.GetValueAndReset()).ToUpper();
            return hashText;
        }

        private async static Task RecurListFilesInFolder(StorageFolder folder, int indentLevel, String[] ignoreValues)
        {
            // Three spaces per level, so level 2 indents by six.
            var indent = String.Empty.PadRight(indentLevel * PADDING_FACTOR, SPACE);
            // Subfolders are walked fully before this folder's files, which fixes the order bytes
            // enter the hash.
            foreach (var subFolder in await folder.GetFoldersAsync()) // List folders first
            {
                int indentLevelForSubFolder = indentLevel + 1;
                folderContents.AppendLine(indent + FOLDER_PREFIX + subFolder.Name);
                await RecurListFilesInFolder(subFolder, indentLevelForSubFolder, ignoreValues);
            }
            foreach (var file in await folder.GetFilesAsync()) // Then file name
            {
                if (isMediaFile(file.Name, ignoreValues))
                {
                    continue;
                }
                folderContents.AppendLine(indent + file.Name);
                using (var fs = (await file.OpenStreamForReadAsync()))
                using (var inputStream = fs.AsInputStream())
                {
                    // Reads at most 1000 bytes at a time and appends each chunk until a read
                    // returns zero bytes.
                    UInt32 capacity = 1000;
                    var buffer = new Windows.Storage.Streams.Buffer(capacity);
                    while ((await inputStream.ReadAsync(buffer, capacity, Windows.Storage.Streams.InputStreamOptions.None)).Length > 0)
                    {
                        hash.Append(buffer);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text after the last dot and matches it case-insensitively, so "photo.PNG"
        /// matches "png"; a name without a dot is compared whole.
        /// </summary>
        private static bool isMediaFile(String file, String[] mediaExtensions)
        {
            Boolean isMedia = false;
            if (mediaExtensions != null)
            {
                int i = file.LastIndexOf(".");
                String ext = file.Substring(i + 1);
                for (int index = 0; index < mediaExtensions.Length; index++)
                {
                    if (ext.ToLowerInvariant().Equals(mediaExtensions[index].ToLowerInvariant()))
                    {
                        isMedia = true;
                        break;
                    }
                }
            }
            return isMedia;
        }
    }
}
