/*
 * Logs the shared current user out, refreshes the add-in menu to match, then shows a success
 * notice.
 */
using GarleNix.Models;

namespace GarleNix.Controllers
{
    class LogoutController
    {
        public void doLogout()
        {
            UserModel currentUserInfo = UserModel.getcurrentUserInfo();
            currentUserInfo.logout();
            new NorvivoCRMAddinMenu().refreshMenuBar();
            Utils.showSucessDialog("LOGOUT_SUCCESSFULL", LanguageTranslator.getTranslatedString("SUCCESS_CAPTION"));
        }
    }
}
