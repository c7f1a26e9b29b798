/*
 * The constructor translates each control's text key and the form title, fills the four count
 * labels from the given SyncModel, and presets the three direction choices from the current user's
 * settings. OK hands the chosen direction flags to putSyncRecords on that same SyncModel and then
 * reads its StopSync flag. The dialog closes after the write whether it succeeded or threw; an
 * exception's message is shown in an error dialog.
 */
using System;
using System.Windows.Forms;
using GarleNix.Models;

namespace GarleNix.Forms
{
    /// <summary>
    /// Shows what a sync run found on each side and writes the changes the user chooses to
    /// apply. Cancel closes it without writing anything.
    /// </summary>
    public class SyncStatus : Form
    {
        /// <summary>
        /// Set once in the constructor and used again in okButton_Click for the write.
        /// </summary>
        private SyncModel syncModel;
        private Utils olAddinUtils;

        public SyncStatus(SyncModel syncModel)
        {
            // Must run first, because the controls are null until it creates them, and their Text
            // holds keys that the translator call then replaces.
            InitializeComponent();
            LanguageTranslator.translateLangStrinsForAllControls(Controls);
            this.Text = LanguageTranslator.getTranslatedString(this.Text);
            olAddinUtils = new Utils();
            this.Icon = olAddinUtils.getFormIconImage();
            this.syncModel = syncModel;
            // The ol pair sits on the Outlook row at y 36 and the vt pair on the Norvivo row at y
            // 60, under the Changed and Deleted columns.
            olChangedCount.Text = syncModel.OlChangedCount.ToString();
            olDeletedCount.Text = syncModel.OlDeletedCount.ToString();
            vtChangedCount.Text = syncModel.VtChangedCount.ToString();
            vtDeletedCount.Text = syncModel.VtDeletedCount.ToString();

            // Only the directions the user syncs can be chosen, and the preference is the default.
            UserModel user = UserModel.getcurrentUserInfo();
            acceptNorvivo.Checked = user.norvivoToOutlook;
            acceptOutlook.Checked = user.outlookToNorvivo;
            acceptBoth.Checked = user.bothWay;
            // Because the radio buttons share applyGroup, checking one clears the others, so when
            // several flags are true the later assignment wins. For example, with only
            // norvivoToOutlook true, acceptNorvivo is checked and enabled, while acceptOutlook and
            // acceptBoth are disabled.
            acceptNorvivo.Enabled = !user.outlookToNorvivo;
            acceptOutlook.Enabled = !user.norvivoToOutlook;
            acceptBoth.Enabled = user.bothWay;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Both buttons are disabled so no second click or cancel is handled while
            // putSyncRecords runs on the UI thread.
            okButton.Enabled = cancelButton.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Since the buttons share one group, at most one flag is true; all three are false
                // when nothing was preset or chosen.
                syncModel.putSyncRecords(acceptNorvivo.Checked, acceptOutlook.Checked, acceptBoth.Checked);
                // A sync the user stopped in a progress window is not reported as done.
                if (!syncModel.StopSync)
                    Utils.showSucessDialog("SYNC_STATUS_SUCCESS", LanguageTranslator.getTranslatedString("SUCCESS_CAPTION"));
            }
            catch (Exception exception)
            {
                // Only the message is shown, and the form still closes below.
                Utils.showErrorDialog(exception.Message);
            }
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// InitializeComponent never assigns components, so it stays null here and only the base
        /// disposal runs.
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
        /// Enter triggers OK and Esc triggers Cancel through AcceptButton and CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.changedLabel = new System.Windows.Forms.Label();
            this.deletedLabel = new System.Windows.Forms.Label();
            this.outlookLabel = new System.Windows.Forms.Label();
            this.norvivoLabel = new System.Windows.Forms.Label();
            this.olChangedCount = new System.Windows.Forms.Label();
            this.olDeletedCount = new System.Windows.Forms.Label();
            this.vtChangedCount = new System.Windows.Forms.Label();
            this.vtDeletedCount = new System.Windows.Forms.Label();
            this.applyGroup = new System.Windows.Forms.GroupBox();
            this.acceptNorvivo = new System.Windows.Forms.RadioButton();
            this.acceptOutlook = new System.Windows.Forms.RadioButton();
            this.acceptBoth = new System.Windows.Forms.RadioButton();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.applyGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // changedLabel
            // 
            this.changedLabel.Location = new System.Drawing.Point(150, 12);
            this.changedLabel.Name = "changedLabel";
            this.changedLabel.Size = new System.Drawing.Size(90, 13);
            this.changedLabel.TabIndex = 0;
            this.changedLabel.Text = "SYNC_STATUS_CHANGED";
            this.changedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // deletedLabel
            // 
            this.deletedLabel.Location = new System.Drawing.Point(250, 12);
            this.deletedLabel.Name = "deletedLabel";
            this.deletedLabel.Size = new System.Drawing.Size(90, 13);
            this.deletedLabel.TabIndex = 1;
            this.deletedLabel.Text = "SYNC_STATUS_DELETED";
            this.deletedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // outlookLabel
            // 
            this.outlookLabel.Location = new System.Drawing.Point(12, 36);
            this.outlookLabel.Name = "outlookLabel";
            this.outlookLabel.Size = new System.Drawing.Size(130, 13);
            this.outlookLabel.TabIndex = 2;
            this.outlookLabel.Text = "SYNC_STATUS_OUTLOOK";
            // 
            // norvivoLabel
            // 
            this.norvivoLabel.Location = new System.Drawing.Point(12, 60);
            this.norvivoLabel.Name = "norvivoLabel";
            this.norvivoLabel.Size = new System.Drawing.Size(130, 13);
            this.norvivoLabel.TabIndex = 3;
            this.norvivoLabel.Text = "SYNC_STATUS_NORVIVO";
            // 
            // olChangedCount
            // 
            this.olChangedCount.Location = new System.Drawing.Point(150, 36);
            this.olChangedCount.Name = "olChangedCount";
            this.olChangedCount.Size = new System.Drawing.Size(90, 13);
            this.olChangedCount.TabIndex = 4;
            this.olChangedCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // olDeletedCount
            // 
            this.olDeletedCount.Location = new System.Drawing.Point(250, 36);
            this.olDeletedCount.Name = "olDeletedCount";
            this.olDeletedCount.Size = new System.Drawing.Size(90, 13);
            this.olDeletedCount.TabIndex = 5;
            this.olDeletedCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // vtChangedCount
            // 
            this.vtChangedCount.Location = new System.Drawing.Point(150, 60);
            this.vtChangedCount.Name = "vtChangedCount";
            this.vtChangedCount.Size = new System.Drawing.Size(90, 13);
            this.vtChangedCount.TabIndex = 6;
            this.vtChangedCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // vtDeletedCount
            // 
            this.vtDeletedCount.Location = new System.Drawing.Point(250, 60);
            this.vtDeletedCount.Name = "vtDeletedCount";
            this.vtDeletedCount.Size = new System.Drawing.Size(90, 13);
            this.vtDeletedCount.TabIndex = 7;
            this.vtDeletedCount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // applyGroup
            // 
            this.applyGroup.Controls.Add(this.acceptNorvivo);
            this.applyGroup.Controls.Add(this.acceptOutlook);
            this.applyGroup.Controls.Add(this.acceptBoth);
            this.applyGroup.Location = new System.Drawing.Point(12, 88);
            this.applyGroup.Name = "applyGroup";
            this.applyGroup.Size = new System.Drawing.Size(328, 96);
            this.applyGroup.TabIndex = 8;
            this.applyGroup.TabStop = false;
            this.applyGroup.Text = "SYNC_STATUS_APPLY";
            // 
            // acceptNorvivo
            // 
            this.acceptNorvivo.Location = new System.Drawing.Point(12, 20);
            this.acceptNorvivo.Name = "acceptNorvivo";
            this.acceptNorvivo.Size = new System.Drawing.Size(300, 20);
            this.acceptNorvivo.TabIndex = 0;
            this.acceptNorvivo.Text = "SYNC_STATUS_ACCEPT_NORVIVO";
            this.acceptNorvivo.UseVisualStyleBackColor = true;
            // 
            // acceptOutlook
            // 
            this.acceptOutlook.Location = new System.Drawing.Point(12, 44);
            this.acceptOutlook.Name = "acceptOutlook";
            this.acceptOutlook.Size = new System.Drawing.Size(300, 20);
            this.acceptOutlook.TabIndex = 1;
            this.acceptOutlook.Text = "SYNC_STATUS_ACCEPT_OUTLOOK";
            this.acceptOutlook.UseVisualStyleBackColor = true;
            // 
            // acceptBoth
            // 
            this.acceptBoth.Location = new System.Drawing.Point(12, 68);
            this.acceptBoth.Name = "acceptBoth";
            this.acceptBoth.Size = new System.Drawing.Size(300, 20);
            this.acceptBoth.TabIndex = 2;
            this.acceptBoth.Text = "SYNC_STATUS_ACCEPT_BOTH";
            this.acceptBoth.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(184, 196);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 9;
            this.okButton.Text = "SYNC_STATUS_OK_BUTTON";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(265, 196);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 10;
            this.cancelButton.Text = "SYNC_STATUS_CANCEL_BUTTON";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // SyncStatus
            // 
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(352, 231);
            this.Controls.Add(this.changedLabel);
            this.Controls.Add(this.deletedLabel);
            this.Controls.Add(this.outlookLabel);
            this.Controls.Add(this.norvivoLabel);
            this.Controls.Add(this.olChangedCount);
            this.Controls.Add(this.olDeletedCount);
            this.Controls.Add(this.vtChangedCount);
            this.Controls.Add(this.vtDeletedCount);
            this.Controls.Add(this.applyGroup);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SyncStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SYNC_STATUS_FORM_TEXT";
            this.applyGroup.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label changedLabel;
        private System.Windows.Forms.Label deletedLabel;
        private System.Windows.Forms.Label outlookLabel;
        private System.Windows.Forms.Label norvivoLabel;
        private System.Windows.Forms.Label olChangedCount;
        private System.Windows.Forms.Label olDeletedCount;
        private System.Windows.Forms.Label vtChangedCount;
        private System.Windows.Forms.Label vtDeletedCount;
        private System.Windows.Forms.GroupBox applyGroup;
        private System.Windows.Forms.RadioButton acceptNorvivo;
        private System.Windows.Forms.RadioButton acceptOutlook;
        private System.Windows.Forms.RadioButton acceptBoth;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
    }
}
