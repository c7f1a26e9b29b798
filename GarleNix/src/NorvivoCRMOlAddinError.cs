using System;

namespace GarleNix
{
    /// <summary>
    /// An error of the add-in whose message is a language key (a CRM error code such as
    /// INVALID_USER_CREDENTIALS) or a plain text.
    /// </summary>
    class NorvivoCRMOlAddinError : Exception
    {
        public NorvivoCRMOlAddinError(string message) : base(message)
        {
        }

        public string getErrorLabel()
        {
            return LanguageTranslator.getTranslatedString(Message);
        }

        public void showExceptionDialog()
        {
            Utils.showErrorDialog(getErrorLabel());
        }
    }
}
