namespace GarleNix.Forms
{
    partial class AttachEmailForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttachEmailForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.AddvtigerCRM = new System.Windows.Forms.Button();
            this.cancel = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.label4 = new System.Windows.Forms.Label();
            this.emailSubjectPanels = new System.Windows.Forms.Panel();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.searchPicturePanel = new System.Windows.Forms.Panel();
            this.pleaseWaitLabel = new System.Windows.Forms.Label();
            this.searchLabel = new System.Windows.Forms.Label();
            this.searchPicture = new System.Windows.Forms.PictureBox();
            this.ShowFields = new System.Windows.Forms.Button();
            this.moduleList = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.SerachButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SearchPattern = new System.Windows.Forms.TextBox();
            this.selectedRecordDetails = new System.Windows.Forms.Panel();
            this.GridView = new System.Windows.Forms.DataGridView();
            this.label2 = new System.Windows.Forms.Label();
            this.emailUpdatePanel = new System.Windows.Forms.Panel();
            this.emailUpdateLabel = new System.Windows.Forms.Label();
            this.emailUpdatedetailsPanel = new System.Windows.Forms.Panel();
            this.cancelEmailUpdateButton = new System.Windows.Forms.Button();
            this.emailSelectionLabel = new System.Windows.Forms.Label();
            this.acceptUpdateEmailButton = new System.Windows.Forms.Button();
            this.emailAddressSelectionLabel = new System.Windows.Forms.Label();
            this.listOfEmailAddress = new System.Windows.Forms.ComboBox();
            this.listOfEmailFields = new System.Windows.Forms.ComboBox();
            this.FieldsPanel = new System.Windows.Forms.Panel();
            this.deSelectAllFields = new System.Windows.Forms.LinkLabel();
            this.label5 = new System.Windows.Forms.Label();
            this.selectAllFields = new System.Windows.Forms.LinkLabel();
            this.selectedFields = new System.Windows.Forms.Button();
            this.SelectFieldLabel = new System.Windows.Forms.Label();
            this.FieldsSelectionPanel = new System.Windows.Forms.Panel();
            this.EmailDetailsTab = new System.Windows.Forms.TabControl();
            this.sendAttachments = new System.Windows.Forms.CheckBox();
            this.Create = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.tabPage2.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.searchPicturePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchPicture)).BeginInit();
            this.selectedRecordDetails.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridView)).BeginInit();
            this.emailUpdatePanel.SuspendLayout();
            this.emailUpdatedetailsPanel.SuspendLayout();
            this.FieldsPanel.SuspendLayout();
            this.EmailDetailsTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(-1, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(499, 50);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // AddvtigerCRM
            // 
            this.AddvtigerCRM.BackColor = System.Drawing.SystemColors.MenuBar;
            this.AddvtigerCRM.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.AddvtigerCRM.Location = new System.Drawing.Point(69, 448);
            this.AddvtigerCRM.Name = "AddvtigerCRM";
            this.AddvtigerCRM.Size = new System.Drawing.Size(94, 24);
            this.AddvtigerCRM.TabIndex = 5;
            this.AddvtigerCRM.Text = "ATTACH_EMAIL_ATTACH_BUTTON";
            this.AddvtigerCRM.UseVisualStyleBackColor = false;
            this.AddvtigerCRM.Click += new System.EventHandler(this.AddvtigerCRM_Click);
            // 
            // cancel
            // 
            this.cancel.Location = new System.Drawing.Point(324, 449);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(94, 24);
            this.cancel.TabIndex = 6;
            this.cancel.Text = "ATTACH_EMAIL_CANCEL_BUTTON";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.emailSubjectPanels);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(484, 326);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "ATTACH_EMAIL_EDIT_MESSAGE_TAB";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(8, 14);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(241, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "ATTACH_EMAIL_EDIT_MESSAGE_TEXT";
            // 
            // emailSubjectPanels
            // 
            this.emailSubjectPanels.AutoScroll = true;
            this.emailSubjectPanels.Location = new System.Drawing.Point(0, 53);
            this.emailSubjectPanels.Name = "emailSubjectPanels";
            this.emailSubjectPanels.Size = new System.Drawing.Size(484, 273);
            this.emailSubjectPanels.TabIndex = 3;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.searchPicturePanel);
            this.tabPage1.Controls.Add(this.ShowFields);
            this.tabPage1.Controls.Add(this.moduleList);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.SerachButton);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.SearchPattern);
            this.tabPage1.Controls.Add(this.selectedRecordDetails);
            this.tabPage1.Controls.Add(this.emailUpdatePanel);
            this.tabPage1.Controls.Add(this.FieldsPanel);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(484, 326);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "ATTACH_EMAIL_MODULE_RECORD_TAB";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // searchPicturePanel
            // 
            this.searchPicturePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.searchPicturePanel.Controls.Add(this.pleaseWaitLabel);
            this.searchPicturePanel.Controls.Add(this.searchLabel);
            this.searchPicturePanel.Controls.Add(this.searchPicture);
            this.searchPicturePanel.Location = new System.Drawing.Point(115, 90);
            this.searchPicturePanel.Name = "searchPicturePanel";
            this.searchPicturePanel.Size = new System.Drawing.Size(199, 60);
            this.searchPicturePanel.TabIndex = 6;
            this.searchPicturePanel.Visible = false;
            // 
            // pleaseWaitLabel
            // 
            this.pleaseWaitLabel.AutoSize = true;
            this.pleaseWaitLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pleaseWaitLabel.Location = new System.Drawing.Point(73, 29);
            this.pleaseWaitLabel.Name = "pleaseWaitLabel";
            this.pleaseWaitLabel.Size = new System.Drawing.Size(122, 13);
            this.pleaseWaitLabel.TabIndex = 23;
            this.pleaseWaitLabel.Text = "LBL_PLEASE_WAIT";
            // 
            // searchLabel
            // 
            this.searchLabel.AutoSize = true;
            this.searchLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Italic))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.searchLabel.ForeColor = System.Drawing.Color.DarkGreen;
            this.searchLabel.Location = new System.Drawing.Point(73, 9);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Size = new System.Drawing.Size(157, 20);
            this.searchLabel.TabIndex = 22;
            this.searchLabel.Text = "LBL_SEARCHING";
            // 
            // searchPicture
            // 
            this.searchPicture.Location = new System.Drawing.Point(0, 0);
            this.searchPicture.Name = "searchPicture";
            this.searchPicture.Size = new System.Drawing.Size(66, 56);
            this.searchPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.searchPicture.TabIndex = 21;
            this.searchPicture.TabStop = false;
            // 
            // ShowFields
            // 
            this.ShowFields.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.ShowFields.Location = new System.Drawing.Point(247, 14);
            this.ShowFields.Name = "ShowFields";
            this.ShowFields.Size = new System.Drawing.Size(83, 24);
            this.ShowFields.TabIndex = 14;
            this.ShowFields.Text = "ATTACH_EMAIL_SELECT_FIELD_BUTTON";
            this.ShowFields.UseVisualStyleBackColor = true;
            this.ShowFields.Click += new System.EventHandler(this.ShowFields_Click);
            // 
            // moduleList
            // 
            this.moduleList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.moduleList.FormattingEnabled = true;
            this.moduleList.Items.AddRange(new object[] {
            "Organizations",
            "Contacts",
            "Leads"});
            this.moduleList.Location = new System.Drawing.Point(93, 17);
            this.moduleList.Name = "moduleList";
            this.moduleList.Size = new System.Drawing.Size(138, 21);
            this.moduleList.TabIndex = 18;
            this.moduleList.SelectedIndexChanged += new System.EventHandler(this.moduleList_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(3, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(187, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "ATTACH_EMAIL_SELECT_MODULE";
            // 
            // SerachButton
            // 
            this.SerachButton.Location = new System.Drawing.Point(320, 95);
            this.SerachButton.Name = "SerachButton";
            this.SerachButton.Size = new System.Drawing.Size(161, 24);
            this.SerachButton.TabIndex = 3;
            this.SerachButton.Text = "ATTACH_EMAIL_SEARCH_NORVIVO_CRM";
            this.SerachButton.UseVisualStyleBackColor = true;
            this.SerachButton.Click += new System.EventHandler(this.SerachButton_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 70);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(197, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "ATTACH_EMAIL_SEARCH_RECORDS";
            // 
            // SearchPattern
            // 
            this.SearchPattern.Location = new System.Drawing.Point(3, 97);
            this.SearchPattern.Name = "SearchPattern";
            this.SearchPattern.Size = new System.Drawing.Size(311, 20);
            this.SearchPattern.TabIndex = 2;
            // 
            // selectedRecordDetails
            // 
            this.selectedRecordDetails.Controls.Add(this.GridView);
            this.selectedRecordDetails.Controls.Add(this.label2);
            this.selectedRecordDetails.Location = new System.Drawing.Point(0, 131);
            this.selectedRecordDetails.Name = "selectedRecordDetails";
            this.selectedRecordDetails.Size = new System.Drawing.Size(481, 200);
            this.selectedRecordDetails.TabIndex = 20;
            // 
            // GridView
            // 
            this.GridView.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
            this.GridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.GridView.Location = new System.Drawing.Point(0, 44);
            this.GridView.MultiSelect = false;
            this.GridView.Name = "GridView";
            this.GridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.GridView.Size = new System.Drawing.Size(481, 150);
            this.GridView.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 11);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(187, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "ATTACH_EMAIL_SELECT_RECORD";
            // 
            // emailUpdatePanel
            // 
            this.emailUpdatePanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.emailUpdatePanel.Controls.Add(this.emailUpdateLabel);
            this.emailUpdatePanel.Controls.Add(this.emailUpdatedetailsPanel);
            this.emailUpdatePanel.Location = new System.Drawing.Point(52, 70);
            this.emailUpdatePanel.Name = "emailUpdatePanel";
            this.emailUpdatePanel.Size = new System.Drawing.Size(386, 161);
            this.emailUpdatePanel.TabIndex = 19;
            this.emailUpdatePanel.Visible = false;
            // 
            // emailUpdateLabel
            // 
            this.emailUpdateLabel.AutoSize = true;
            this.emailUpdateLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.emailUpdateLabel.Location = new System.Drawing.Point(5, 7);
            this.emailUpdateLabel.Name = "emailUpdateLabel";
            this.emailUpdateLabel.Size = new System.Drawing.Size(243, 13);
            this.emailUpdateLabel.TabIndex = 7;
            this.emailUpdateLabel.Text = "ATTACH_EMAIL_UPDATE_EMAIL_FIELD";
            // 
            // emailUpdatedetailsPanel
            // 
            this.emailUpdatedetailsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.emailUpdatedetailsPanel.Controls.Add(this.cancelEmailUpdateButton);
            this.emailUpdatedetailsPanel.Controls.Add(this.emailSelectionLabel);
            this.emailUpdatedetailsPanel.Controls.Add(this.acceptUpdateEmailButton);
            this.emailUpdatedetailsPanel.Controls.Add(this.emailAddressSelectionLabel);
            this.emailUpdatedetailsPanel.Controls.Add(this.listOfEmailAddress);
            this.emailUpdatedetailsPanel.Controls.Add(this.listOfEmailFields);
            this.emailUpdatedetailsPanel.Location = new System.Drawing.Point(-2, 27);
            this.emailUpdatedetailsPanel.Name = "emailUpdatedetailsPanel";
            this.emailUpdatedetailsPanel.Size = new System.Drawing.Size(387, 134);
            this.emailUpdatedetailsPanel.TabIndex = 6;
            // 
            // cancelEmailUpdateButton
            // 
            this.cancelEmailUpdateButton.Location = new System.Drawing.Point(212, 97);
            this.cancelEmailUpdateButton.Name = "cancelEmailUpdateButton";
            this.cancelEmailUpdateButton.Size = new System.Drawing.Size(75, 23);
            this.cancelEmailUpdateButton.TabIndex = 5;
            this.cancelEmailUpdateButton.Text = "ATTACH_EMAIL_UPDATE_EMAIL_CANCEL_BUTTON";
            this.cancelEmailUpdateButton.UseVisualStyleBackColor = true;
            this.cancelEmailUpdateButton.Click += new System.EventHandler(this.cancelEmailUpdateButton_Click);
            // 
            // emailSelectionLabel
            // 
            this.emailSelectionLabel.AutoSize = true;
            this.emailSelectionLabel.Location = new System.Drawing.Point(43, 21);
            this.emailSelectionLabel.Name = "emailSelectionLabel";
            this.emailSelectionLabel.Size = new System.Drawing.Size(221, 13);
            this.emailSelectionLabel.TabIndex = 0;
            this.emailSelectionLabel.Text = "ATTACH_EMAIL_UPDATE_SELECT_FIELD";
            // 
            // acceptUpdateEmailButton
            // 
            this.acceptUpdateEmailButton.Location = new System.Drawing.Point(119, 97);
            this.acceptUpdateEmailButton.Name = "acceptUpdateEmailButton";
            this.acceptUpdateEmailButton.Size = new System.Drawing.Size(75, 23);
            this.acceptUpdateEmailButton.TabIndex = 4;
            this.acceptUpdateEmailButton.Text = "ATTACH_EMAIL_UPDATE_EMAIL_OK_BUTTON";
            this.acceptUpdateEmailButton.UseVisualStyleBackColor = true;
            this.acceptUpdateEmailButton.Click += new System.EventHandler(this.acceptUpdateEmailButton_Click);
            // 
            // emailAddressSelectionLabel
            // 
            this.emailAddressSelectionLabel.AutoSize = true;
            this.emailAddressSelectionLabel.Location = new System.Drawing.Point(43, 59);
            this.emailAddressSelectionLabel.Name = "emailAddressSelectionLabel";
            this.emailAddressSelectionLabel.Size = new System.Drawing.Size(281, 13);
            this.emailAddressSelectionLabel.TabIndex = 2;
            this.emailAddressSelectionLabel.Text = "ATTACH_EMAIL_UPDATE_SELECT_EMAIL_ADDRESS";
            // 
            // listOfEmailAddress
            // 
            this.listOfEmailAddress.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listOfEmailAddress.FormattingEnabled = true;
            this.listOfEmailAddress.Location = new System.Drawing.Point(195, 53);
            this.listOfEmailAddress.Name = "listOfEmailAddress";
            this.listOfEmailAddress.Size = new System.Drawing.Size(121, 21);
            this.listOfEmailAddress.TabIndex = 3;
            // 
            // listOfEmailFields
            // 
            this.listOfEmailFields.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.listOfEmailFields.FormattingEnabled = true;
            this.listOfEmailFields.Location = new System.Drawing.Point(195, 13);
            this.listOfEmailFields.Name = "listOfEmailFields";
            this.listOfEmailFields.Size = new System.Drawing.Size(121, 21);
            this.listOfEmailFields.TabIndex = 1;
            // 
            // FieldsPanel
            // 
            this.FieldsPanel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.FieldsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FieldsPanel.Controls.Add(this.deSelectAllFields);
            this.FieldsPanel.Controls.Add(this.label5);
            this.FieldsPanel.Controls.Add(this.selectAllFields);
            this.FieldsPanel.Controls.Add(this.selectedFields);
            this.FieldsPanel.Controls.Add(this.SelectFieldLabel);
            this.FieldsPanel.Controls.Add(this.FieldsSelectionPanel);
            this.FieldsPanel.Location = new System.Drawing.Point(71, 23);
            this.FieldsPanel.Name = "FieldsPanel";
            this.FieldsPanel.Size = new System.Drawing.Size(367, 262);
            this.FieldsPanel.TabIndex = 17;
            this.FieldsPanel.Visible = false;
            // 
            // deSelectAllFields
            // 
            this.deSelectAllFields.AutoSize = true;
            this.deSelectAllFields.Location = new System.Drawing.Point(299, 4);
            this.deSelectAllFields.Name = "deSelectAllFields";
            this.deSelectAllFields.Size = new System.Drawing.Size(193, 13);
            this.deSelectAllFields.TabIndex = 20;
            this.deSelectAllFields.TabStop = true;
            this.deSelectAllFields.Text = "ATTACH_EMAIL_DESELECT_FIELDS";
            this.deSelectAllFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deSelectAllFields_LinkClicked);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(293, 4);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(9, 13);
            this.label5.TabIndex = 19;
            this.label5.Text = "|";
            // 
            // selectAllFields
            // 
            this.selectAllFields.AutoSize = true;
            this.selectAllFields.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.selectAllFields.Location = new System.Drawing.Point(244, 4);
            this.selectAllFields.Name = "selectAllFields";
            this.selectAllFields.Size = new System.Drawing.Size(178, 13);
            this.selectAllFields.TabIndex = 18;
            this.selectAllFields.TabStop = true;
            this.selectAllFields.Text = "ATTACH_EMAIL_SELECT_FIELDS";
            this.selectAllFields.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.selectAllFields_LinkClicked);
            // 
            // selectedFields
            // 
            this.selectedFields.Location = new System.Drawing.Point(285, 235);
            this.selectedFields.Name = "selectedFields";
            this.selectedFields.Size = new System.Drawing.Size(75, 22);
            this.selectedFields.TabIndex = 17;
            this.selectedFields.Text = "ATTACH_EMAIL_DONE_BUTTON";
            this.selectedFields.UseVisualStyleBackColor = true;
            this.selectedFields.Click += new System.EventHandler(this.selectedFields_Click);
            // 
            // SelectFieldLabel
            // 
            this.SelectFieldLabel.AutoSize = true;
            this.SelectFieldLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelectFieldLabel.Location = new System.Drawing.Point(3, 4);
            this.SelectFieldLabel.Name = "SelectFieldLabel";
            this.SelectFieldLabel.Size = new System.Drawing.Size(243, 13);
            this.SelectFieldLabel.TabIndex = 16;
            this.SelectFieldLabel.Text = "ATTACH_EMAIL_SELECT_FIELDS_TEXT";
            // 
            // FieldsSelectionPanel
            // 
            this.FieldsSelectionPanel.AutoScroll = true;
            this.FieldsSelectionPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.FieldsSelectionPanel.Location = new System.Drawing.Point(-1, 23);
            this.FieldsSelectionPanel.Name = "FieldsSelectionPanel";
            this.FieldsSelectionPanel.Size = new System.Drawing.Size(365, 209);
            this.FieldsSelectionPanel.TabIndex = 15;
            // 
            // EmailDetailsTab
            // 
            this.EmailDetailsTab.Controls.Add(this.tabPage1);
            this.EmailDetailsTab.Controls.Add(this.tabPage2);
            this.EmailDetailsTab.Location = new System.Drawing.Point(6, 60);
            this.EmailDetailsTab.Name = "EmailDetailsTab";
            this.EmailDetailsTab.SelectedIndex = 0;
            this.EmailDetailsTab.Size = new System.Drawing.Size(492, 352);
            this.EmailDetailsTab.TabIndex = 17;
            // 
            // sendAttachments
            // 
            this.sendAttachments.AutoSize = true;
            this.sendAttachments.Location = new System.Drawing.Point(6, 426);
            this.sendAttachments.Name = "sendAttachments";
            this.sendAttachments.Size = new System.Drawing.Size(247, 17);
            this.sendAttachments.TabIndex = 18;
            this.sendAttachments.Text = "ATTACH_EMAIL_INCLUDE_ATTACHMENTS";
            this.sendAttachments.UseVisualStyleBackColor = true;
            // 
            // Create
            // 
            this.Create.Enabled = false;
            this.Create.Location = new System.Drawing.Point(198, 450);
            this.Create.Name = "Create";
            this.Create.Size = new System.Drawing.Size(91, 23);
            this.Create.TabIndex = 19;
            this.Create.Text = "CREATE_RECORD_CREATE_BUTTON";
            this.Create.UseVisualStyleBackColor = true;
            this.Create.Click += new System.EventHandler(this.Create_Click);
            // 
            // AttachEmailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(497, 493);
            this.Controls.Add(this.Create);
            this.Controls.Add(this.sendAttachments);
            this.Controls.Add(this.EmailDetailsTab);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.AddvtigerCRM);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.ForeColor = System.Drawing.SystemColors.ControlText;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttachEmailForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ATTACH_EMAIL_FORM_TEXT";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.searchPicturePanel.ResumeLayout(false);
            this.searchPicturePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchPicture)).EndInit();
            this.selectedRecordDetails.ResumeLayout(false);
            this.selectedRecordDetails.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.GridView)).EndInit();
            this.emailUpdatePanel.ResumeLayout(false);
            this.emailUpdatePanel.PerformLayout();
            this.emailUpdatedetailsPanel.ResumeLayout(false);
            this.emailUpdatedetailsPanel.PerformLayout();
            this.FieldsPanel.ResumeLayout(false);
            this.FieldsPanel.PerformLayout();
            this.EmailDetailsTab.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button cancel;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Panel emailSubjectPanels;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.Panel FieldsPanel;
        private System.Windows.Forms.Label SelectFieldLabel;
        private System.Windows.Forms.Panel FieldsSelectionPanel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DataGridView GridView;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button ShowFields;
        private System.Windows.Forms.Button SerachButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox SearchPattern;
        private System.Windows.Forms.Panel emailUpdatePanel;
        private System.Windows.Forms.Panel emailUpdatedetailsPanel;
        private System.Windows.Forms.Button acceptUpdateEmailButton;
        private System.Windows.Forms.ComboBox listOfEmailAddress;
        private System.Windows.Forms.Label emailSelectionLabel;
        private System.Windows.Forms.Label emailAddressSelectionLabel;
        private System.Windows.Forms.ComboBox listOfEmailFields;
        private System.Windows.Forms.TabControl EmailDetailsTab;
        private System.Windows.Forms.Label emailUpdateLabel;
        private System.Windows.Forms.CheckBox sendAttachments;
        private System.Windows.Forms.Button selectedFields;
        private System.Windows.Forms.Button cancelEmailUpdateButton;
        private System.Windows.Forms.LinkLabel deSelectAllFields;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.LinkLabel selectAllFields;
        private System.Windows.Forms.Panel selectedRecordDetails;
        private System.Windows.Forms.Panel searchPicturePanel;
        private System.Windows.Forms.PictureBox searchPicture;
        private System.Windows.Forms.Label pleaseWaitLabel;
        private System.Windows.Forms.Label searchLabel;
        private System.Windows.Forms.Button Create;
    }
}
