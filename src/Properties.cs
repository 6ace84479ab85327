/*
 * Loads a key-value text file from the app package into a dictionary when constructed and answers
 * lookups from it. The constructor blocks on the asynchronous load, so the object is either fully
 * populated or construction throws FenmetoException. GetValue returns null for absent keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;

namespace SoltaLix
{
    class Properties
    {

        private static String HASH = "#";
        private StreamReader fileStream;

        private Dictionary<String, String> values;

        internal Properties(String filename)
        {
            try
            {
                values = new Dictionary<string, string>();

                // Any load failure, including the parse-error FenmetoException thrown below, is
                // replaced here by one with WLCLIENT_ERROR and no inner exception.
                loadProperties(filename).Wait();

            }
            catch (Exception)
            {
                throw new FenmetoException(WLConsts.WLCLIENT_ERROR);
            }
        }

        internal String GetValue(String propertyName)
        {
            try
            {

                if (values.ContainsKey(propertyName))
                {
                    return values[propertyName];
                }
                else
                {
                    return null;
                }

            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        private async Task loadProperties(String filename)
        {
            try
            {
                StorageFile file = await Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync(filename);
                if (file == null)
                {
                    throw new FenmetoException(WLConsts.WLCLIENT_ERROR);
                }

                IList<String> lines = await FileIO.ReadLinesAsync(file, Windows.Storage.Streams.UnicodeEncoding.Utf8);
                foreach (String line in lines)
                {
                    // Only lines whose very first character is the hash are skipped as comments;
                    // an indented hash line is parsed like any other.
                    if (!line.StartsWith(HASH))
                    {
                        // Splits at the first separator only, so "a = b=c" yields key a and value
                        // b=c after trimming; lines without a separator are ignored.
                        String[] nameValuePair = line.Split(WLConsts.EQUALSIGN, 2);
                        if (nameValuePair.Length >= 2)
                        {
                            nameValuePair[0] = nameValuePair[0].Trim();
                            nameValuePair[1] = nameValuePair[1].Trim();
                            // Add throws on a repeated key, which fails the whole load.
                            values.Add(nameValuePair[0], nameValuePair[1]);
                        }
                    }
                }
                
            }
            catch (Exception e)
            {
                throw new FenmetoException(WLConsts.WLCLIENT_PARSE_ERROR, e);
            }
        }
    }
}
