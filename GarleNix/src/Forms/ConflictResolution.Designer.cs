namespace GarleNix.Forms
{
    partial class ConflictResolution
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.conflictTable = new System.Windows.Forms.DataGridView();
            this.olwin = new System.Windows.Forms.RadioButton();
            this.vtWin = new System.Windows.Forms.RadioButton();
            this.acceptButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.sameAction = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.conflictTable)).BeginInit();
            this.SuspendLayout();
            // 
            // conflictTable
            // 
            this.conflictTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.conflictTable.BackgroundColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.conflictTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.conflictTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.conflictTable.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.conflictTable.Location = new System.Drawing.Point(0, 0);
            this.conflictTable.MultiSelect = false;
            this.conflictTable.Name = "conflictTable";
            this.conflictTable.ReadOnly = true;
            this.conflictTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.conflictTable.Size = new System.Drawing.Size(377, 250);
            this.conflictTable.TabIndex = 0;
            // 
            // olwin
            // 
            this.olwin.Checked = true;
            this.olwin.Location = new System.Drawing.Point(12, 256);
            this.olwin.Name = "olwin";
            this.olwin.Size = new System.Drawing.Size(104, 24);
            this.olwin.TabIndex = 1;
            this.olwin.TabStop = true;
            this.olwin.Text = "CNFLT_RESOLUTION_OL_WIN";
            this.olwin.UseVisualStyleBackColor = true;
            this.olwin.CheckedChanged += new System.EventHandler(this.conflictOptionChanged);
            // 
            // vtWin
            // 
            this.vtWin.Location = new System.Drawing.Point(200, 256);
            this.vtWin.Name = "vtWin";
            this.vtWin.Size = new System.Drawing.Size(104, 24);
            this.vtWin.TabIndex = 2;
            this.vtWin.TabStop = true;
            this.vtWin.Text = "CNFLT_RESOLUTION_VT_WIN";
            this.vtWin.UseVisualStyleBackColor = true;
            this.vtWin.CheckedChanged += new System.EventHandler(this.conflictOptionChanged);
            // 
            // acceptButton
            // 
            this.acceptButton.Location = new System.Drawing.Point(277, 351);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(75, 23);
            this.acceptButton.TabIndex = 3;
            this.acceptButton.Text = "CNFLT_RESOLUTION_OK_BUTTON";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.Click += new System.EventHandler(this.acceptButton_Click);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label1.Location = new System.Drawing.Point(0, 298);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(377, 2);
            this.label1.TabIndex = 4;
            // 
            // sameAction
            // 
            this.sameAction.AutoSize = true;
            this.sameAction.Location = new System.Drawing.Point(13, 315);
            this.sameAction.Name = "sameAction";
            this.sameAction.Size = new System.Drawing.Size(218, 17);
            this.sameAction.TabIndex = 5;
            this.sameAction.Text = "CNFLT_RESOLUTION_SAME_ACTION";
            this.sameAction.UseVisualStyleBackColor = true;
            this.sameAction.CheckedChanged += new System.EventHandler(this.sameActionStateChanged);
            // 
            // ConflictResolution
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(376, 386);
            this.Controls.Add(this.sameAction);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.vtWin);
            this.Controls.Add(this.olwin);
            this.Controls.Add(this.conflictTable);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConflictResolution";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "CNFLT_RESOLUTION_FORM_TEXT";
            ((System.ComponentModel.ISupportInitialize)(this.conflictTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView conflictTable;
        private System.Windows.Forms.RadioButton olwin;
        private System.Windows.Forms.RadioButton vtWin;
        private System.Windows.Forms.Button acceptButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox sameAction;
    }
}
