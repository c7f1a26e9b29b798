/*
 * Drives sign-in through the shared user model that UserModel.getcurrentUserInfo returns. The
 * login form is shown modally, and doLogin sets credentials on that model before calling its
 * login. postLogin saves the user and records the active user id. It refreshes the add-in menu
 * only when the model reports IsLogin. outlookStartActions logs in automatically with the stored
 * user name, access key and URL when AutoLogin is set, and runs postLogin only after a successful
 * login.
 */
using System;
using GarleNix.Forms;
using GarleNix.Models;

namespace GarleNix.Controllers
{
    class LoginController
    {
        private Utils outlookUtils = new Utils();

        /// <summary>
        /// The result is whatever login returns for the credentials just placed on the shared
        /// model.
        /// </summary>
        public bool doLogin(string userName, string password, string Url)
        {
            UserModel currentUserInfo = UserModel.getcurrentUserInfo();
            currentUserInfo.setCredentials(userName, password, Url);
            return currentUserInfo.login();
        }

        public void intializeLogin()
        {
            try
            {
                LogManager.writeToLog("Intializing the login operation");

                LoginForm loginForm = new LoginForm();
                loginForm.BringToFront();
                // The form blocks until closed, and any exception raised while it runs is logged
                // and ends in an error dialog.
                loginForm.ShowDialog();
            }
            catch (Exception E)
            {
                Utils.showErrorDialog("UNKNOWN_ERROR");
                LogManager.writeToDebug(E.Message);
                LogManager.writeToDebug(E.StackTrace);
            }
        }

        public void saveUserInformation()
        {
            UserModel currentUserInfo = UserModel.getcurrentUserInfo();
            currentUserInfo.save();
        }

        public void postLogin()
        {
            UserModel currentUserInfo = UserModel.getcurrentUserInfo();
            saveUserInformation();
            currentUserInfo.saveCurrentActiveUserId();

            if (currentUserInfo.IsLogin) new NorvivoCRMAddinMenu().refreshMenuBar();
        }

        public void outlookStartActions()
        {
            UserModel currentUserInfo = UserModel.getcurrentUserInfo();
            if (currentUserInfo.AutoLogin)
            {
                Boolean loginSucess = false;
                try
                {
                    LogManager.writeToLog("Intializing the login operation ");
                    // ForceLogin is raised only for this automatic login, and lowered again even
                    // when it throws. Only NorvivoCRMOlAddinError is handled here; other
                    // exceptions reach the caller.
                    currentUserInfo.ForceLogin = true;
                     loginSucess = doLogin(currentUserInfo.VtUserName, currentUserInfo.VtAccessKey, currentUserInfo.VtUrl);
                    LogManager.writeToLog("Login Sucessfull");
                }
                catch (NorvivoCRMOlAddinError error)
                {
                    loginSucess = false;
                    error.showExceptionDialog();
                }
                finally
                {
                    currentUserInfo.ForceLogin = false;
                }
                // loginSucess stays false when NorvivoCRMOlAddinError was handled, so postLogin
                // and the menu refresh are skipped.
                if (loginSucess)
                    postLogin();
            }
        }

    }
}
