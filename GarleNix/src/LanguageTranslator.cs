/*
 * Loads each language's strings once, caches them by language name and makes one language current
 * for lookups. getTranslatedString maps a code to its text, and translateLangStrinsForAllControls
 * applies that mapping across a whole control tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace GarleNix
{
    class LanguageTranslator
    {
        /// <summary>
        /// Per-language cache keyed by language name; nothing ever removes entries.
        /// </summary>
        static Dictionary<String, Dictionary<String, String>> loadedLanguages = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// The current language's strings, shared by every lookup and replaced on each
        /// intializeLanguageStrings call.
        /// </summary>
        static Dictionary<String, String> languageStringHolder = new Dictionary<string, string>();
        static Utils olAddinUtils = new Utils();
        public static String langFileExtension = "ini";

        public static void intializeLanguageStrings(String languageName)
        {
            if (loadedLanguages.ContainsKey(languageName))
            {
                languageStringHolder = loadedLanguages[languageName];
                return;
            }
            String languageFolderPath = olAddinUtils.getLanguageDirPath();
            string languageFileName = getLanguageFileName(languageName);
            String languageFilePath = Path.Combine(languageFolderPath, languageFileName);

            // A missing file throws before anything is cached, so the previously current language
            // stays in use.
            if(!File.Exists(languageFilePath))
                throw new Exception("The Specified Language doest not exist");
            languageStringHolder = LanguageFileOperator.readLanguageStrings(languageFilePath);
            loadedLanguages.Add(languageName, languageStringHolder);
        }

        /// <summary>
        /// Unknown codes come back unchanged, so text with no entry stays as written.
        /// </summary>
        public static string getTranslatedString(string messageCode)
        {
            if(languageStringHolder.ContainsKey(messageCode))
            return languageStringHolder[messageCode];
            return messageCode;
        }
        public static string getLanguageFileName(string languageName)
        {
            return languageName + "." + langFileExtension;
        }

        /// <summary>
        /// Recurses into children before setting the parent's own Text, treating each control's
        /// current text as a message code.
        /// </summary>
        public static void translateLangStrinsForAllControls(Control.ControlCollection controlCollections)
        {
            foreach (Control control in controlCollections)
            {
                if (control.Controls.Count > 0)
                {
                    translateLangStrinsForAllControls(control.Controls);
                }
                control.Text = getTranslatedString(control.Text);
            }
        }
    }
}
