using System;
using Extensibility;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace GarleNix
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
    [GuidAttribute("E4520390-5ED1-4452-92ED-9A1C1FEA5048"), ProgId("garleNix.Connect")]
    public class Connect : Extensibility.IDTExtensibility2
    {
        object applicationObject;
        /// <summary>
        /// Static so other classes can reach the Outlook application without a reference to this
        /// add-in instance.
        /// </summary>
        public static Outlook.Application OutlookApp;
        object addInInstance;

        /// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
        public Connect()
        {
        }

        /// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
        /// <param term='application'>Root object of the host application.</param>
        /// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
        /// <param term='addInInst'>Object representing this Add-in.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            // Any exception thrown here would reach Outlook. It is caught so the failure is shown
            // and logged instead.
            try
            {
                applicationObject = application;

                Application.EnableVisualStyles();

                OutlookApp = (Outlook.Application)applicationObject;
                addInInstance = addInInst;


                // Outlook calls OnStartupComplete only when the add-in loads at Outlook startup.
                // For any other connect mode, such as a manual load afterwards, it is called here
                // so the same setup still runs.
                if (connectMode != ext_ConnectMode.ext_cm_Startup)
                {
                    OnStartupComplete(ref custom);
                }
            }
            catch (Exception ex)
            {
				Utils.showErrorDialog("ERROR_LOADING_ADDIN");

                // writeToDebug writes only when the current user has debug logging enabled.
                LogManager.writeToDebug(ex.Message);
                LogManager.writeToDebug(ex.StackTrace);
            }

        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {

        }
        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref System.Array custom)
        {

        }


		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
            try
            {
                var explorer = OutlookApp.ActiveExplorer();
                // With no active explorer window there is no UI to attach to, so all setup is
                // skipped, including the menu and event hooks.
                if (explorer == null) return;
                
                // Language strings must be loaded before any translated text is shown. If the
                // language file is missing this throws, and the catch below handles it.
                LanguageTranslator.intializeLanguageStrings(Models.UserModel.getcurrentUserInfo().CurrentLanguage);

                Utils updater = new Utils();
                updater.checkAndUpgardeVersion();

            }
            catch(Exception ex)
            {
				// These errors are written straight to the debug log file, bypassing the
				// EnableDebugLog check in writeToDebug.
				Utils.showErrorDialog(ex.Message);

                String errorLogFile = LogManager.getDebugLogFilePath();

                String message = LogManager.appendCurrentDateToMessage(ex.Message);
                String stackTrace = LogManager.appendCurrentDateToMessage(ex.StackTrace);

                LogManager.writeToFile(errorLogFile, message);
                LogManager.writeToFile(errorLogFile, stackTrace);
            }
            // This is a separate try block so the menu, event hooks and login actions are still
            // set up when language loading or the update check fails.
            try
            {
                NorvivoCRMAddinMenu menu = new NorvivoCRMAddinMenu();

                // The menu bar is added first and then refreshed.
                menu.addMenuBar();
                menu.refreshMenuBar();
                
                OutlookEvents olItemEvents = new OutlookEvents();
                olItemEvents.registerOutlookEvents();

                Controllers.LoginController loginController = new Controllers.LoginController();
                loginController.outlookStartActions();
                

            }
            catch (Exception ex)
            {
				Utils.showErrorDialog("ERROR_LOADING_ADDIN");

                String errorLogFile = LogManager.getDebugLogFilePath();

                String message = LogManager.appendCurrentDateToMessage(ex.Message);
                String stackTrace = LogManager.appendCurrentDateToMessage(ex.StackTrace);

                LogManager.writeToFile(errorLogFile, message);
                LogManager.writeToFile(errorLogFile, stackTrace);
            }
        }

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{

		}

    } //end class

} //end namespace
