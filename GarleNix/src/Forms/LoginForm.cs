/*
 * Shows a sign-in dialog, fills it from the stored user record, and passes the typed credentials
 * to the login controller. The constructor builds the controls, swaps their key texts for
 * translations, loads the saved values and images, and sets the access key only when auto-login is
 * saved. The login click checks the three fields, calls doLogin with ForceLogin on, and shows and
 * logs any error. On success it saves the auto-login choice, closes, and runs postLogin. Cancel
 * asks for confirmation, and three help icons show popups placed relative to the access-key box.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using GarleNix.Models;
using GarleNix.Controllers;

namespace GarleNix.Forms
{
     
    // This is used to handle Login.

    
    // So Basically this Form manages the following two type of entities.
    // 1.  Handling the User interface for Login.
    // 2.  Calling the corresponding Controllers in the event of any action performed 
    //      by the user.    
    public class LoginForm : Form
    {
        private bool optionPanelVisible;
        /// <summary>
        /// Used for the form icon and the help image path, while the banner logo comes from a
        /// static Utils method instead.
        /// </summary>
        private Utils olAddinUtils;

        public LoginForm()
        {
            // This must run first, because every later line reads or writes controls that it
            // creates.
            InitializeComponent();
            // Control texts hold translation keys such as LOGIN_USERNAME. The form is not in its
            // own Controls collection, so its caption is translated on the next line.
            LanguageTranslator.translateLangStrinsForAllControls(Controls);
            this.Text = LanguageTranslator.getTranslatedString(this.Text);
            olAddinUtils = new Utils();
            // The stored user record supplies the initial checkbox state, user name and server
            // address.
            UserModel user = UserModel.getcurrentUserInfo();
            autoLogin.Checked = user.AutoLogin;
            UserName.Text = user.VtUserName;
            Url.Text = user.VtUrl;
            // The stored access key is filled in only when auto-login was saved. Otherwise the
            // user has to type it again.
            if (autoLogin.Checked) AccessKey.Text = user.VtAccessKey;
            loadLogoPicture();
            loadIconPicture();
            loadHelpPicture();
        }

        private void loadLogoPicture()
        {
            pictureBox1.Image = Utils.getLogoPicture();
        }

        private void loadIconPicture()
        {
            this.Icon = olAddinUtils.getFormIconImage();
        }

        private void loadHelpPicture()
        {
            // The path comes from Config.loginHelpPicture, so only helpPicture gets a new image
            // here, while loginhelp and usernamehelp keep the designer's resource image.
            String imgPath = olAddinUtils.getImageFilePath(Config.loginHelpPicture);
            helpPicture.Image = ConvertImage.convertToImage(imgPath);

        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The form closes only when the user answers Yes.
            if (showConfirmExitDialogBox() == DialogResult.Yes)
                this.Close();
        }

        /// <summary>
        /// Button1 of a YesNo box is Yes, so pressing Enter in this dialog confirms the exit.
        /// </summary>
        private DialogResult showConfirmExitDialogBox()
        {
            String caption = LanguageTranslator.getTranslatedString("LOGIN_EXIT_CONFIRMATION_CAPTION");
            return MessageBox.Show(LanguageTranslator.getTranslatedString("LOGIN_EXIT_CONFIRMATION_TEXT"),
                    caption,System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Exclamation,
                    System.Windows.Forms.MessageBoxDefaultButton.Button1
                );
        }
        
        /// <summary>
        /// loginButton is the form's AcceptButton, so pressing Enter in any field also runs this
        /// handler.
        /// </summary>
        private void loginButton_Click(object sender, EventArgs e)
        {
            showBusyCursor();
            // On a missing field hasMandatoryFieldsFilled puts back the default cursor itself, so
            // this early return does not leave the wait cursor showing.
            if (!hasMandatoryFieldsFilled()) return;
            // The button is disabled before the call so the user cannot start a second attempt
            // while doLogin is running.
            loginButton.Enabled =false;
            // The user record is fetched again here, and the flags set below are written to this
            // object.
            UserModel user = UserModel.getcurrentUserInfo();
            LoginController loginController = new LoginController();
            // Every path through the try and its catch blocks assigns this, which lets the code
            // below read it.
            Boolean loginResult;                
            try {
                // ForceLogin is set before doLogin so that call runs with it on, and it is cleared
                // once doLogin is done, also when it throws.
                user.ForceLogin = true;
                loginResult = loginController.doLogin(UserName.Text, AccessKey.Text, Url.Text);

                LogManager.writeToLog("Login Sucessfull");
            }catch(NorvivoCRMOlAddinError error){ 
                loginResult = false;
                // For the add-in's own error type, the dialog shows that error's label under the
                // translated form caption.
                Utils.showInformationDialog(error.getErrorLabel(),LanguageTranslator.getTranslatedString("LOGIN_FORM_TEXT"));
                LogManager.writeToDebug(error.Message);
                LogManager.writeToDebug(error.StackTrace);

            } catch(Exception error){ 
                loginResult = false;
                // Any other exception is wrapped so the user sees the same error-label dialog, and
                // the attempt counts as failed.
                NorvivoCRMOlAddinError newError = new NorvivoCRMOlAddinError(error.Message);
                Utils.showInformationDialog(newError.getErrorLabel(), LanguageTranslator.getTranslatedString("LOGIN_FORM_TEXT"));
                LogManager.writeToDebug(newError.Message);
                LogManager.writeToDebug(newError.StackTrace);

            } finally {
                user.ForceLogin = false;
            }

             // The remember and auto-login choices are saved only after a successful sign-in. A
             // failed attempt keeps the stored values.
             if(loginResult) { 
                // RememberEnabled always ends up equal to the checkbox, so a checked box gives
                // true for both flags.
                if (autoLogin.Checked) user.RememberEnabled = true;
                else user.RememberEnabled = false;
                user.AutoLogin = autoLogin.Checked;
                this.Close();
                // postLogin runs after the dialog has been closed.
                loginController.postLogin();
             }else { 
                // The button is enabled again only on failure, because on success the form is
                // already closed.
                loginButton.Enabled = true;
             }
            // This runs on both branches, so the wait cursor is reset even after the form has
            // closed.
            showDefaultCursor();
            
        }

        /// <summary>
        /// Only empty text fails, so whitespace counts as filled. For example, a user name of two
        /// spaces has Length 2 and passes.
        /// </summary>
        private bool hasMandatoryFieldsFilled()
        {
            bool fieldsFilled = true;
            // The checks stop at the first empty field, and one shared message covers all three
            // fields.
            if (UserName.Text == null || UserName.Text.Length == 0)
            { 
                fieldsFilled = false;
            }else if (AccessKey.Text == null || AccessKey.Text.Length == 0) { 
                fieldsFilled = false;
            }else if (Url.Text == null || Url.Text.Length == 0) { 
                fieldsFilled = false;
            }
            if(!fieldsFilled)
            {
                showDefaultCursor();
                Utils.showErrorDialog("LOGIN_MISSING_FIELDS");
            }

            return fieldsFilled; 
        }
       
        private void showDefaultCursor()
        {
            this.Cursor = Cursors.Default;
        }

        private void showBusyCursor()
        {
            this.Cursor = Cursors.WaitCursor;
        }
        /// <summary>
        /// This raises the dialog above other windows once it is first shown.
        /// </summary>
        private void loginForm_Load(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        /// <summary>
        /// Every popup is attached to AccessKey. The throwaway label is never added to the form,
        /// and its Size.Width supplies the x offset.
        /// </summary>
        private void helpPicture_Click(object sender, EventArgs e)
        {

            String helpContent = LanguageTranslator.getTranslatedString("LOGIN_MYPREFERENCE_HELP");
            Label helpLabel = new Label();
            helpLabel.Text = helpContent;
            // Screen position comes from the form origin plus the access-key box. With Y 90 and a
            // banner height of 51, the y is Top + 51 + 145, which is Top + 196.
            Help.ShowPopup(AccessKey, helpContent, new Point(this.Location.X +AccessKey.Location.X+helpLabel.Size.Width, this.Top + pictureBox1.Size.Height + (AccessKey.Location.Y + 55)));
        }

        /// <summary>
        /// For example, with AccessKey at Y 90 and a banner height of 51, y = Top + 51 + 111 = Top
        /// + 162.
        /// </summary>
        private void usernamehelp_Click(object sender, EventArgs e)
        {
            String helpContent = LanguageTranslator.getTranslatedString("LOGIN_USERNAME_HELP");
            Label helpLabel = new Label();
            helpLabel.Text = helpContent;
            // The +21 offset places this popup higher than the access-key popup, near the
            // user-name row.
            Help.ShowPopup(AccessKey, helpContent, new Point(this.Location.X + AccessKey.Location.X + helpLabel.Size.Width,
                this.Top + pictureBox1.Size.Height + (AccessKey.Location.Y + 21)));
        }

        /// <summary>
        /// With the same numbers, y = Top + 51 + 70 = Top + 121, which is the highest of the three
        /// popups.
        /// </summary>
        private void loginhelp_Click(object sender, EventArgs e)
        {
            String helpContent = LanguageTranslator.getTranslatedString("LOGIN_URL_HELP");
            Label helpLabel = new Label();
            helpLabel.Text = helpContent;
            // The -20 offset and the extra 20 in x place this popup near the server-address row.
            Help.ShowPopup(AccessKey, helpContent, new Point(this.Location.X +20+ AccessKey.Location.X +helpLabel.Size.Width,
                this.Top + pictureBox1.Size.Height + (AccessKey.Location.Y - 20)));
        }

        /// <summary>
        /// Disposes the designer container when there is one, then lets the base Form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control with layout suspended. The credential fields sit inside
        /// credentialsPanel, which is placed at y 56, so their Y values are relative to that panel.
        /// Texts set here are translation keys, which the constructor replaces.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.UserLabel = new System.Windows.Forms.Label();
            this.UserName = new System.Windows.Forms.TextBox();
            this.AccessKeyLabel = new System.Windows.Forms.Label();
            this.AccessKey = new System.Windows.Forms.TextBox();
            this.UrlLabel = new System.Windows.Forms.Label();
            this.Url = new System.Windows.Forms.TextBox();
            this.loginButton = new System.Windows.Forms.Button();
            this.CancelLogin = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.autoLogin = new System.Windows.Forms.CheckBox();
            this.credentialsPanel = new System.Windows.Forms.Panel();
            this.loginhelp = new System.Windows.Forms.PictureBox();
            this.usernamehelp = new System.Windows.Forms.PictureBox();
            this.mandatoryUrlLabel = new System.Windows.Forms.Label();
            this.mandatoryAccessKeyLabel = new System.Windows.Forms.Label();
            this.mandatoryUsernameLabel = new System.Windows.Forms.Label();
            this.helpPicture = new System.Windows.Forms.PictureBox();
            this.buttonsPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.credentialsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loginhelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.usernamehelp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpPicture)).BeginInit();
            this.buttonsPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.ErrorImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.ErrorImage")));
            this.pictureBox1.Location = new System.Drawing.Point(0, -1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(371, 51);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // UserLabel
            // 
            this.UserLabel.AutoSize = true;
            this.UserLabel.Location = new System.Drawing.Point(13, 58);
            this.UserLabel.Name = "UserLabel";
            this.UserLabel.Size = new System.Drawing.Size(107, 13);
            this.UserLabel.TabIndex = 1;
            this.UserLabel.Text = "LOGIN_USERNAME";
            // 
            // UserName
            // 
            this.UserName.Location = new System.Drawing.Point(101, 55);
            this.UserName.Name = "UserName";
            this.UserName.Size = new System.Drawing.Size(222, 20);
            this.UserName.TabIndex = 4;
            // 
            // AccessKeyLabel
            // 
            this.AccessKeyLabel.AutoSize = true;
            this.AccessKeyLabel.Location = new System.Drawing.Point(12, 97);
            this.AccessKeyLabel.Name = "AccessKeyLabel";
            this.AccessKeyLabel.Size = new System.Drawing.Size(109, 13);
            this.AccessKeyLabel.TabIndex = 3;
            this.AccessKeyLabel.Text = "LOGIN_ACCESSKEY";
            // 
            // AccessKey
            // 
            this.AccessKey.Location = new System.Drawing.Point(101, 90);
            this.AccessKey.Name = "AccessKey";
            this.AccessKey.PasswordChar = '*';
            this.AccessKey.Size = new System.Drawing.Size(222, 20);
            this.AccessKey.TabIndex = 6;
            this.AccessKey.UseSystemPasswordChar = true;
            // 
            // UrlLabel
            // 
            this.UrlLabel.AutoSize = true;
            this.UrlLabel.Location = new System.Drawing.Point(13, 20);
            this.UrlLabel.Name = "UrlLabel";
            this.UrlLabel.Size = new System.Drawing.Size(114, 13);
            this.UrlLabel.TabIndex = 5;
            this.UrlLabel.Text = "LOGIN_NORVIVO_URL";
            // 
            // Url
            // 
            this.Url.Location = new System.Drawing.Point(101, 13);
            this.Url.Name = "Url";
            this.Url.Size = new System.Drawing.Size(222, 20);
            this.Url.TabIndex = 2;
            // 
            // loginButton
            // 
            this.loginButton.Location = new System.Drawing.Point(174, 38);
            this.loginButton.Name = "loginButton";
            this.loginButton.Size = new System.Drawing.Size(64, 23);
            this.loginButton.TabIndex = 21;
            this.loginButton.Text = "LOGIN_LOGIN_BUTTON";
            this.loginButton.UseVisualStyleBackColor = true;
            this.loginButton.Click += new System.EventHandler(this.loginButton_Click);
            // 
            // CancelLogin
            // 
            this.CancelLogin.Location = new System.Drawing.Point(254, 38);
            this.CancelLogin.Name = "CancelLogin";
            this.CancelLogin.Size = new System.Drawing.Size(68, 23);
            this.CancelLogin.TabIndex = 22;
            this.CancelLogin.Text = "LOGIN_CANCEL_BUTTON";
            this.CancelLogin.UseVisualStyleBackColor = true;
            this.CancelLogin.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(13, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(320, 2);
            this.label1.TabIndex = 10;
            this.label1.Text = "label1";
            // 
            // autoLogin
            // 
            this.autoLogin.AutoSize = true;
            this.autoLogin.Location = new System.Drawing.Point(15, 140);
            this.autoLogin.Name = "autoLogin";
            this.autoLogin.Size = new System.Drawing.Size(134, 17);
            this.autoLogin.TabIndex = 9;
            this.autoLogin.Text = "LOGIN_AUTO_LOGIN";
            this.autoLogin.UseVisualStyleBackColor = true;
            // 
            // credentialsPanel
            // 
            this.credentialsPanel.Controls.Add(this.loginhelp);
            this.credentialsPanel.Controls.Add(this.usernamehelp);
            this.credentialsPanel.Controls.Add(this.mandatoryUrlLabel);
            this.credentialsPanel.Controls.Add(this.mandatoryAccessKeyLabel);
            this.credentialsPanel.Controls.Add(this.mandatoryUsernameLabel);
            this.credentialsPanel.Controls.Add(this.UrlLabel);
            this.credentialsPanel.Controls.Add(this.helpPicture);
            this.credentialsPanel.Controls.Add(this.UserLabel);
            this.credentialsPanel.Controls.Add(this.UserName);
            this.credentialsPanel.Controls.Add(this.autoLogin);
            this.credentialsPanel.Controls.Add(this.AccessKeyLabel);
            this.credentialsPanel.Controls.Add(this.AccessKey);
            this.credentialsPanel.Controls.Add(this.Url);
            this.credentialsPanel.Location = new System.Drawing.Point(0, 56);
            this.credentialsPanel.Name = "credentialsPanel";
            this.credentialsPanel.Size = new System.Drawing.Size(371, 166);
            this.credentialsPanel.TabIndex = 15;
            // 
            // loginhelp
            // 
            this.loginhelp.Image = garleNix.Properties.Resources.help;
            this.loginhelp.Location = new System.Drawing.Point(325, 17);
            this.loginhelp.Name = "loginhelp";
            this.loginhelp.Size = new System.Drawing.Size(16, 16);
            this.loginhelp.TabIndex = 16;
            this.loginhelp.TabStop = false;
            this.loginhelp.Click += new System.EventHandler(this.loginhelp_Click);
            // 
            // usernamehelp
            // 
            this.usernamehelp.Image = garleNix.Properties.Resources.help;
            this.usernamehelp.Location = new System.Drawing.Point(325, 55);
            this.usernamehelp.Name = "usernamehelp";
            this.usernamehelp.Size = new System.Drawing.Size(16, 16);
            this.usernamehelp.TabIndex = 15;
            this.usernamehelp.TabStop = false;
            this.usernamehelp.Click += new System.EventHandler(this.usernamehelp_Click);
            // 
            // mandatoryUrlLabel
            // 
            this.mandatoryUrlLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mandatoryUrlLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.mandatoryUrlLabel.Location = new System.Drawing.Point(2, 14);
            this.mandatoryUrlLabel.Name = "mandatoryUrlLabel";
            this.mandatoryUrlLabel.Size = new System.Drawing.Size(13, 19);
            this.mandatoryUrlLabel.TabIndex = 14;
            this.mandatoryUrlLabel.Text = "*";
            // 
            // mandatoryAccessKeyLabel
            // 
            this.mandatoryAccessKeyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mandatoryAccessKeyLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.mandatoryAccessKeyLabel.Location = new System.Drawing.Point(2, 90);
            this.mandatoryAccessKeyLabel.Name = "mandatoryAccessKeyLabel";
            this.mandatoryAccessKeyLabel.Size = new System.Drawing.Size(13, 13);
            this.mandatoryAccessKeyLabel.TabIndex = 13;
            this.mandatoryAccessKeyLabel.Text = "*";
            // 
            // mandatoryUsernameLabel
            // 
            this.mandatoryUsernameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mandatoryUsernameLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            this.mandatoryUsernameLabel.Location = new System.Drawing.Point(2, 55);
            this.mandatoryUsernameLabel.Name = "mandatoryUsernameLabel";
            this.mandatoryUsernameLabel.Size = new System.Drawing.Size(13, 13);
            this.mandatoryUsernameLabel.TabIndex = 12;
            this.mandatoryUsernameLabel.Text = "*";
            // 
            // helpPicture
            // 
            this.helpPicture.Image = garleNix.Properties.Resources.help;
            this.helpPicture.Location = new System.Drawing.Point(325, 91);
            this.helpPicture.Name = "helpPicture";
            this.helpPicture.Size = new System.Drawing.Size(16, 16);
            this.helpPicture.TabIndex = 10;
            this.helpPicture.TabStop = false;
            this.helpPicture.Click += new System.EventHandler(this.helpPicture_Click);
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.label1);
            this.buttonsPanel.Controls.Add(this.loginButton);
            this.buttonsPanel.Controls.Add(this.CancelLogin);
            this.buttonsPanel.Location = new System.Drawing.Point(0, 219);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(371, 89);
            this.buttonsPanel.TabIndex = 17;
            // 
            // LoginForm
            // 
            this.AcceptButton = this.loginButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(372, 312);
            this.Controls.Add(this.buttonsPanel);
            this.Controls.Add(this.credentialsPanel);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "LOGIN_FORM_TEXT";
            this.Load += new System.EventHandler(this.loginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.credentialsPanel.ResumeLayout(false);
            this.credentialsPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loginhelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.usernamehelp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.helpPicture)).EndInit();
            this.buttonsPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// InitializeComponent never assigns this field, so Dispose finds it null and skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label UserLabel;
        private System.Windows.Forms.TextBox UserName;
        private System.Windows.Forms.Label AccessKeyLabel;
        /// <summary>
        /// This is a masked input whose location is the reference point for all three help popups.
        /// </summary>
        private System.Windows.Forms.TextBox AccessKey;
        private System.Windows.Forms.Label UrlLabel;
        private System.Windows.Forms.TextBox Url;
        private System.Windows.Forms.Button loginButton;
        private System.Windows.Forms.Button CancelLogin;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// The starting state comes from the stored AutoLogin value, and it is written back only
        /// after a successful login.
        /// </summary>
        private System.Windows.Forms.CheckBox autoLogin;
        private System.Windows.Forms.Panel credentialsPanel;
        private System.Windows.Forms.Panel buttonsPanel;
        private System.Windows.Forms.PictureBox helpPicture;
        private System.Windows.Forms.Label mandatoryAccessKeyLabel;
        private System.Windows.Forms.Label mandatoryUsernameLabel;
        private System.Windows.Forms.Label mandatoryUrlLabel;
        private System.Windows.Forms.PictureBox loginhelp;
        private System.Windows.Forms.PictureBox usernamehelp;
    }



}
