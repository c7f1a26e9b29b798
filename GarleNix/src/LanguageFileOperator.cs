/*
 * Parses a language file into a key-to-text dictionary, reading lines of the form key=value and
 * skipping section headers that begin with '['.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Globalization;
using System.Windows.Forms;

namespace GarleNix
{
    class LanguageFileOperator
    {
        private static char keyValueSeperator = '=';

        public static Dictionary<string, string> readLanguageStrings(string filePath)
        {
            Dictionary<string, string> languageStringHolder = new Dictionary<string, string>();

            String line;
            string languageName = Path.GetFileNameWithoutExtension(filePath);
            StreamReader streamReader;
            try
            {
                // The file name without its extension is taken as a culture name, so 'de-DE.ini'
                // gives 'de-DE' and that culture's ANSI code page. An unknown name throws here,
                // and the reader falls back to its default encoding.
                CultureInfo ci = new CultureInfo(languageName);
                streamReader = new StreamReader(filePath, Encoding.GetEncoding(ci.TextInfo.ANSICodePage));
            }
            catch (Exception)
            {
                streamReader = new StreamReader(filePath);
            }
            try
            {
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Keys and values are not trimmed, so 'A = b' stores key 'A ' with value ' b'.
                    if (line.Contains(keyValueSeperator) && !line.StartsWith("["))
                    {
                        String[] wordsArray = line.Split(keyValueSeperator);
                        // Only the first two parts are used, so "A=b=c" stores "b" for "A". A
                        // repeated key makes Add throw, and the file is still closed.
                        languageStringHolder.Add(wordsArray[0], wordsArray[1]);
                    }
                }
            }
            finally
            {
                streamReader.Close();
            }
            return languageStringHolder;
        }

    }
}
