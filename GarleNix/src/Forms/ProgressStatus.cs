/*
 * Shows a dialog with a message label and a progress bar whose style, range and value callers set
 * through constructor arguments and properties, and exposes a StopSync flag. The flag is raised
 * when the user confirms the stop button's prompt or whenever the form closes; nothing in this
 * class ever lowers it again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GarleNix.Forms
{
    public partial class ProgressStatus : Form
    {
        private bool _stopSync = false;
        private Utils olAddinUtils;

        public ProgressStatus(ProgressBarStyle progressBarStyle)
        {
            InitializeComponent();

            // Runs after InitializeComponent so the placeholder keys set there, such as the stop
            // button's text, exist to be translated; the form's own title is not in Controls and
            // is translated on the next line.
            LanguageTranslator.translateLangStrinsForAllControls(Controls);
            this.Text = LanguageTranslator.getTranslatedString(this.Text);

            olAddinUtils = new Utils();

            this.ProgressBar.Style = progressBarStyle;
            loadIconPicture();
        }

        /// <summary>
        /// Label — displayed near progressbar
        /// </summary>
        public string Message 
        { 
            get { return this.progressMessage.Text; } 
            set { this.progressMessage.Text = value; }
        }

        public int Value
        {
            get { return this.ProgressBar.Value; }
            // The progress bar rejects a value outside MinimumValue to MaximumValue with
            // ArgumentOutOfRangeException.
            set { this.ProgressBar.Value = value; }
        }

        public int MaximumValue
        {
            get { return this.ProgressBar.Maximum; }
            set { this.ProgressBar.Maximum = value; }
        }

        public int MinimumValue
        {
            get { return this.ProgressBar.Minimum; }
            set { this.ProgressBar.Minimum = value; }
        }

        public bool StopSync
        {
            get { return this._stopSync; }
            set { this._stopSync = value; }
        }

        private void loadIconPicture()
        {
            Icon = olAddinUtils.getFormIconImage();
        }

        public ProgressStatus(ProgressBarStyle progressBarStyle, int minimum, int maximum, int value = 0)
        {
            InitializeComponent();

            LanguageTranslator.translateLangStrinsForAllControls(Controls);
            this.Text = LanguageTranslator.getTranslatedString(this.Text);

            olAddinUtils = new Utils();
            loadIconPicture();
            
            this.ProgressBar.Style = progressBarStyle;
            ProgressBar.Minimum = minimum;
            ProgressBar.Maximum = maximum;
            // Value is assigned after the range, so with the default 0 and a minimum of 5 this
            // assignment throws.
            ProgressBar.Value = value;
        }

        /// <summary>
        /// checkForSyncStop — asks the user to confirm stopping the sync
        /// </summary>
        private DialogResult checkForSyncStop()
        {
            return System.Windows.Forms.MessageBox.Show(LanguageTranslator.getTranslatedString("PRGS_STATUS_SYNC_STOP_CONFIRMATION_TEXT"), LanguageTranslator.getTranslatedString("PRGS_STATUS_SYNC_STOP_CONFIRMATION_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
        }

        private void stopSyncButton_Click(object sender, EventArgs e)
        {
            // Only an explicit Yes raises the flag; No leaves it unchanged and the form open.
            if (checkForSyncStop() == DialogResult.Yes)
                StopSync = true;
        }

        private void formClosing(object sender, FormClosingEventArgs e)
        {
            // Any close, including the title bar's close box, raises the flag without asking, and
            // the close is not cancelled.
            StopSync = true;
        }
    }
}
