/*
 * Builds the add-in's Outlook command-bar controls. addMenuBar first removes any popup carrying
 * the menu's tag, then adds the menu to the active explorer's menu bar with one caption button per
 * action; each button is wired to a lambda that creates a new controller on every click.
 * refreshMenuBar sets the enabled state of the menu buttons from the current login state, as it is
 * at the moment of the call. The context-menu methods add single buttons to a command bar that the
 * caller passes in. All state is held in static fields, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using GarleNix.Controllers;
using GarleNix.Models;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix
{
    /// <summary>
    /// The norvivoCRM menu in the explorer's menu bar and the add-in's buttons in the item and
    /// folder context menus. Each button starts its controller.
    /// </summary>
    class NorvivoCRMAddinMenu
    {
        // Buttons are held in static fields: a button object nobody references stops raising
        // Click.
        static CommandBarPopup menuBar;
        /// <summary>
        /// Keyed by the untranslated button name; refreshMenuBar picks out the Login button by this
        /// key.
        /// </summary>
        static Dictionary<string, CommandBarButton> menuButtons = new Dictionary<string, CommandBarButton>();
        static CommandBarButton attachEmailRightClickButton;
        static CommandBarButton syncRightClickButton;
        /// <summary>
        /// The sync lambda reads this field when the button is clicked, not when it is created. So
        /// a later right-click on another folder changes which module an earlier button syncs.
        /// </summary>
        static string rightClickSyncModule;

        public void addMenuBar()
        {
            // A menu left over from an earlier start is replaced.
            removeolAddinButtons();
            CommandBar activeMenuBar = Utils.getOutlookApplicationObj().ActiveExplorer().CommandBars.ActiveMenuBar;
            // With the last argument true, the popup is temporary and is not kept after Outlook
            // closes.
            menuBar = (CommandBarPopup)activeMenuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
            menuBar.Caption = LanguageTranslator.getTranslatedString(Config.menuBarName);
            // The untranslated tag is what removeolAddinButtons searches for, so the search does
            // not depend on the language.
            menuBar.Tag = Config.menuBarName;
            menuBar.Visible = true;
            menuButtons = new Dictionary<string, CommandBarButton>();
            addMenuButton(Config.loginMenuButtonName, (CommandBarButton button, ref bool cancel) => new LoginController().intializeLogin());
            addMenuButton(Config.attachEmaiMenuButtonName, (CommandBarButton button, ref bool cancel) => new EmailController().intializeAddEmail());
            addMenuButton(Config.synchronizeContactsMenuButtonName, (CommandBarButton button, ref bool cancel) => new SyncController("Contacts").intializeSync());
            addMenuButton(Config.synchronizeCalendarMenuButtonName, (CommandBarButton button, ref bool cancel) => new SyncController("Calendar").intializeSync());
            addMenuButton(Config.synchronizeTasksMenuButtonName, (CommandBarButton button, ref bool cancel) => new SyncController("Tasks").intializeSync());
            addMenuButton(Config.logOutMenuButtonName, (CommandBarButton button, ref bool cancel) => new LogoutController().doLogout());
        }

        /// <summary>
        /// Logged out, only Login is usable; logged in, every button but Login.
        /// </summary>
        public void refreshMenuBar()
        {
            bool isLogin = UserModel.getcurrentUserInfo().IsLogin;
            foreach (KeyValuePair<string, CommandBarButton> menuButton in menuButtons)
                menuButton.Value.Enabled = menuButton.Key == Config.loginMenuButtonName ? !isLogin : isLogin;
        }

        public void createAttachEmailRightClickMenuButton(CommandBar commandBar)
        {
            attachEmailRightClickButton = addButton(commandBar.Controls, Config.rightClickMenuAttachEmailButtonName, (CommandBarButton button, ref bool cancel) => new EmailController().intializeAddEmail());
            // Set only when the button is created; refreshMenuBar does not reach context-menu
            // buttons, because they are not in menuButtons.
            attachEmailRightClickButton.Enabled = UserModel.getcurrentUserInfo().IsLogin;
        }

        /// <summary>
        /// The button syncs the module whose sync folder was right-clicked.
        /// </summary>
        public void createSyncRightClickMenuButton(CommandBar commandBar, MAPIFolder folder)
        {
            UserModel currentUser = UserModel.getcurrentUserInfo();
            // The contacts folder is checked first. Any folder that matches neither the contacts
            // nor the calendar id, including one that is not a sync folder, syncs Tasks.
            if (folder.EntryID == currentUser.SyncContactsFolderId)
                rightClickSyncModule = "Contacts";
            else if (folder.EntryID == currentUser.SyncCalendarFolderId)
                rightClickSyncModule = "Calendar";
            else
                rightClickSyncModule = "Tasks";
            syncRightClickButton = addButton(commandBar.Controls, Config.rightClickSyncMenuButtonName, (CommandBarButton button, ref bool cancel) => new SyncController(rightClickSyncModule).intializeSync());
            syncRightClickButton.Enabled = currentUser.IsLogin;
        }

        public void removeolAddinButtons()
        {
            CommandBarControl addinMenu = Utils.getOutlookApplicationObj().ActiveExplorer().CommandBars.FindControl(Type.Missing, Type.Missing, Config.menuBarName, Type.Missing);
            // FindControl returns only the first match, so only one leftover menu is removed per
            // call.
            if (addinMenu != null)
                addinMenu.Delete(true);
            menuBar = null;
            menuButtons = new Dictionary<string, CommandBarButton>();
        }

        private void addMenuButton(string buttonName, _CommandBarButtonEvents_ClickEventHandler clickHandler)
        {
            menuButtons[buttonName] = addButton(menuBar.Controls, buttonName, clickHandler);
        }

        private CommandBarButton addButton(CommandBarControls controls, string buttonName, _CommandBarButtonEvents_ClickEventHandler clickHandler)
        {
            // Temporary like the popup; the caption is translated, while the tag keeps the plain
            // name.
            CommandBarButton button = (CommandBarButton)controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
            button.Caption = LanguageTranslator.getTranslatedString(buttonName);
            button.Tag = buttonName;
            button.Style = MsoButtonStyle.msoButtonCaption;
            button.Visible = true;
            button.Click += clickHandler;
            return button;
        }
    }
}
