namespace GarleNix.Forms
{
    partial class ProgressStatus
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar ProgressBar;
        private System.Windows.Forms.Label progressMessage;
        private System.Windows.Forms.Button stopSyncButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ProgressBar = new System.Windows.Forms.ProgressBar();
            this.progressMessage = new System.Windows.Forms.Label();
            this.stopSyncButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ProgressBar
            // 
            this.ProgressBar.Location = new System.Drawing.Point(12, 89);
            this.ProgressBar.Name = "ProgressBar";
            this.ProgressBar.Size = new System.Drawing.Size(263, 13);
            this.ProgressBar.TabIndex = 0;
            // 
            // progressMessage
            // 
            this.progressMessage.AutoSize = true;
            this.progressMessage.Location = new System.Drawing.Point(12, 21);
            this.progressMessage.Name = "progressMessage";
            this.progressMessage.Size = new System.Drawing.Size(0, 13);
            this.progressMessage.TabIndex = 1;
            // 
            // stopSyncButton
            // 
            this.stopSyncButton.Location = new System.Drawing.Point(281, 89);
            this.stopSyncButton.Name = "stopSyncButton";
            this.stopSyncButton.Size = new System.Drawing.Size(86, 23);
            this.stopSyncButton.TabIndex = 0;
            this.stopSyncButton.Text = "PRGS_STATUS_STOPSYNC_BUTTON";
            this.stopSyncButton.UseVisualStyleBackColor = true;
            this.stopSyncButton.Click += new System.EventHandler(this.stopSyncButton_Click);
            // 
            // ProgressStatus
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(379, 132);
            this.Controls.Add(this.stopSyncButton);
            this.Controls.Add(this.progressMessage);
            this.Controls.Add(this.ProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ProgressStatus";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PRGS_STATUS_FORM_TEXT";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formClosing);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
