/*
 * Edits one set of database connection settings: server, database, failover server, trusted flag,
 * user name and password. The caller seeds it with InitDialog, which fills both the public fields
 * and the controls, then shows it. OK copies the trimmed control values back into the fields,
 * while Cancel sets m_blnCancelled and leaves the fields as seeded. SaveDsn passes the fields, not
 * the controls, to PSGlobals.SaveDsn.
 */
using TalveRa.CMConfigure.Classes;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// OK and Cancel hide the form instead of closing it, so the caller reads the public fields
    /// afterwards and m_blnCancelled tells which button ended it. They set DialogResult as well,
    /// which under Mono is what enables the owner again after ShowDialog.
    /// </summary>
    public class dlgSetDSN : Form
    {
        /// <summary>
        /// These fields are the dialog's result and stay readable after it hides; if m_blnCancelled
        /// is true they still hold the InitDialog values.
        /// </summary>
        public string m_strFailOver;
        public string m_strDatabase;
        public string m_strServer;
        public bool m_blnTrusted;
        public string m_strUID;
        public string m_strPwd;
        public bool m_blnCancelled;

        public dlgSetDSN()
        {
            InitializeComponent();
        }
        public void InitDialog(string strFailOver, string strDatabase, string strServer, bool blnTrusted, string strUID, string strPwd)
        {
            m_strFailOver = strFailOver;
            m_strDatabase = strDatabase;
            m_strServer = strServer;
            m_blnTrusted = blnTrusted;
            m_strUID = strUID;
            m_strPwd = strPwd;
            // Cleared on each InitDialog so a reused instance does not keep reporting an earlier
            // Cancel.
            m_blnCancelled = false;
            txtServerName.Text = strServer;
            txtDatabaseName.Text = strDatabase;
            txtUserName.Text = strUID;
            txtPassword.Text = strPwd;
            txtFailoverServer.Text = strFailOver;
            // Checking the box here fires chkTrusted_CheckedChanged, so for a trusted connection
            // the user and password boxes open disabled; unchecked leaves them enabled.
            chkTrusted.Checked = m_blnTrusted;
        }
        public void cmdOK_Click(object sender, System.EventArgs e)
        {
            m_strServer = txtServerName.Text.Trim();
            m_strDatabase = txtDatabaseName.Text.Trim();
            m_strUID = txtUserName.Text.Trim();
            // The password is trimmed too, so leading or trailing spaces typed into it are not
            // kept.
            m_strPwd = txtPassword.Text.Trim();
            m_strFailOver = txtFailoverServer.Text.Trim();
            // User and password are copied even when trusted is checked, because disabling a box
            // does not clear its text.
            m_blnTrusted = chkTrusted.Checked;
            m_blnCancelled = false;
            this.Hide();
            DialogResult = DialogResult.OK;
        }
        public void cmdCancel_Click(object sender, System.EventArgs e)
        {
            m_blnCancelled = true;
            this.Hide();
            DialogResult = DialogResult.Cancel;
        }
        public void chkTrusted_CheckedChanged(object sender, System.EventArgs e)
        {
            // Both boxes are disabled while a trusted connection is chosen and enabled otherwise;
            // their text is left as it was.
            txtUserName.Enabled = !chkTrusted.Checked;
            txtPassword.Enabled = !chkTrusted.Checked;
        }
        /// <summary>
        /// Saves the values that OK took where PSGlobals.LoadDsn reads them.
        /// </summary>
        protected void SaveDsn(string companyletter, string sourceName, string provider, string autoTranslate)
        {
            // Sends the field values, so it must run after OK to save what was entered; before
            // that it saves what InitDialog supplied.
            PSGlobals.SaveDsn(companyletter, sourceName, m_strServer, m_strFailOver, m_strDatabase, m_strUID, m_strPwd, m_blnTrusted, provider, autoTranslate);
        }
        private void dlgSetDSN_Load(object sender, EventArgs e)
        {
            this.BringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        private System.ComponentModel.Container components;
        internal System.Windows.Forms.Label Label1;
        internal System.Windows.Forms.TextBox txtServerName;
        internal System.Windows.Forms.TextBox txtDatabaseName;
        internal System.Windows.Forms.Label Label2;
        internal System.Windows.Forms.CheckBox chkTrusted;
        internal System.Windows.Forms.TextBox txtUserName;
        internal System.Windows.Forms.Label Label3;
        internal System.Windows.Forms.TextBox txtPassword;
        internal System.Windows.Forms.Label Label4;
        internal System.Windows.Forms.TextBox txtFailoverServer;
        internal System.Windows.Forms.Label Label5;
        internal System.Windows.Forms.Button cmdOK;
        internal System.Windows.Forms.Button cmdCancel;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        [DebuggerStepThrough()]
        private void InitializeComponent()
        {
            Label1 = new System.Windows.Forms.Label();
            txtServerName = new System.Windows.Forms.TextBox();
            txtDatabaseName = new System.Windows.Forms.TextBox();
            Label2 = new System.Windows.Forms.Label();
            chkTrusted = new System.Windows.Forms.CheckBox();
            txtUserName = new System.Windows.Forms.TextBox();
            Label3 = new System.Windows.Forms.Label();
            txtPassword = new System.Windows.Forms.TextBox();
            Label4 = new System.Windows.Forms.Label();
            txtFailoverServer = new System.Windows.Forms.TextBox();
            Label5 = new System.Windows.Forms.Label();
            cmdOK = new System.Windows.Forms.Button();
            cmdOK.Click += new System.EventHandler(cmdOK_Click);
            cmdCancel = new System.Windows.Forms.Button();
            cmdCancel.Click += new System.EventHandler(cmdCancel_Click);
            SuspendLayout();
            //
            //Label1
            //
            Label1.AutoSize = true;
            Label1.Location = new System.Drawing.Point(9, 15);
            Label1.Name = "Label1";
            Label1.Size = new System.Drawing.Size(72, 13);
            Label1.TabIndex = 0;
            Label1.Text = "Server Name:";
            //
            //txtServerName
            //
            txtServerName.Location = new System.Drawing.Point(103, 12);
            txtServerName.Name = "txtServerName";
            txtServerName.Size = new System.Drawing.Size(159, 20);
            txtServerName.TabIndex = 1;
            //
            //txtDatabaseName
            //
            txtDatabaseName.Location = new System.Drawing.Point(103, 38);
            txtDatabaseName.Name = "txtDatabaseName";
            txtDatabaseName.Size = new System.Drawing.Size(159, 20);
            txtDatabaseName.TabIndex = 3;
            //
            //Label2
            //
            Label2.AutoSize = true;
            Label2.Location = new System.Drawing.Point(9, 41);
            Label2.Name = "Label2";
            Label2.Size = new System.Drawing.Size(87, 13);
            Label2.TabIndex = 2;
            Label2.Text = "Database Name:";
            //
            //chkTrusted
            //
            chkTrusted.AutoSize = true;
            chkTrusted.Location = new System.Drawing.Point(12, 64);
            chkTrusted.Name = "chkTrusted";
            chkTrusted.Size = new System.Drawing.Size(119, 17);
            chkTrusted.TabIndex = 4;
            chkTrusted.Text = "Trusted Connection";
            chkTrusted.UseVisualStyleBackColor = true;
            chkTrusted.CheckedChanged += new System.EventHandler(chkTrusted_CheckedChanged);
            //
            //txtUserName
            //
            txtUserName.Location = new System.Drawing.Point(103, 87);
            txtUserName.Name = "txtUserName";
            txtUserName.Size = new System.Drawing.Size(159, 20);
            txtUserName.TabIndex = 6;
            //
            //Label3
            //
            Label3.AutoSize = true;
            Label3.Location = new System.Drawing.Point(9, 90);
            Label3.Name = "Label3";
            Label3.Size = new System.Drawing.Size(63, 13);
            Label3.TabIndex = 5;
            Label3.Text = "User Name:";
            //
            //txtPassword
            //
            txtPassword.Location = new System.Drawing.Point(103, 113);
            txtPassword.Name = "txtPassword";
            txtPassword.PasswordChar = '*';
            txtPassword.Size = new System.Drawing.Size(159, 20);
            txtPassword.TabIndex = 8;
            //
            //Label4
            //
            Label4.AutoSize = true;
            Label4.Location = new System.Drawing.Point(9, 116);
            Label4.Name = "Label4";
            Label4.Size = new System.Drawing.Size(56, 13);
            Label4.TabIndex = 7;
            Label4.Text = "Password:";
            //
            //txtFailoverServer
            //
            txtFailoverServer.Location = new System.Drawing.Point(103, 139);
            txtFailoverServer.Name = "txtFailoverServer";
            txtFailoverServer.Size = new System.Drawing.Size(159, 20);
            txtFailoverServer.TabIndex = 13;
            //
            //Label5
            //
            Label5.AutoSize = true;
            Label5.Location = new System.Drawing.Point(9, 142);
            Label5.Name = "Label5";
            Label5.Size = new System.Drawing.Size(81, 13);
            Label5.TabIndex = 12;
            Label5.Text = "Failover Server:";
            //
            //cmdOK
            //
            cmdOK.Location = new System.Drawing.Point(121, 171);
            cmdOK.Name = "cmdOK";
            cmdOK.Size = new System.Drawing.Size(67, 23);
            cmdOK.TabIndex = 14;
            cmdOK.Text = "OK";
            cmdOK.UseVisualStyleBackColor = true;
            //
            //cmdCancel
            //
            cmdCancel.Location = new System.Drawing.Point(195, 171);
            cmdCancel.Name = "cmdCancel";
            cmdCancel.Size = new System.Drawing.Size(67, 23);
            cmdCancel.TabIndex = 15;
            cmdCancel.Text = "Cancel";
            cmdCancel.UseVisualStyleBackColor = true;
            //
            //dlgSetDSN
            //
            AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(279, 203);
            Controls.Add(cmdCancel);
            Controls.Add(cmdOK);
            Controls.Add(txtFailoverServer);
            Controls.Add(Label5);
            Controls.Add(txtPassword);
            Controls.Add(Label4);
            Controls.Add(txtUserName);
            Controls.Add(Label3);
            Controls.Add(chkTrusted);
            Controls.Add(txtDatabaseName);
            Controls.Add(Label2);
            Controls.Add(txtServerName);
            Controls.Add(Label1);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgSetDSN";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Set DSN";
            Load += new System.EventHandler(dlgSetDSN_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
