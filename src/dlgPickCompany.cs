using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalveRa.CMConfigure.Classes;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// Lists the companies of the system database. OK puts the chosen letter into strSelLetter and
    /// closes with DialogResult.OK; with nothing chosen it stays open and says so.
    /// </summary>
    public class dlgPickCompany : Form
    {
        public string strSelLetter;
        private readonly List<KeyValuePair<string, string>> companies;
        internal ListBox lstCompanies;
        internal Label lblMessage;
        internal Button OK_Button;
        internal Button Cancel_Button;

        public dlgPickCompany()
        {
            InitializeComponent();
            companies = UtilityFunctions.LoadCompanies(PSGlobals.SystemDSN);
            foreach (KeyValuePair<string, string> company in companies)
                lstCompanies.Items.Add(company.Key + " - " + company.Value);
        }

        private void OK_Button_Click(object sender, EventArgs e)
        {
            if (lstCompanies.SelectedIndex < 0)
            {
                lblMessage.Text = "A company must be chosen";
                return;
            }
            strSelLetter = companies[lstCompanies.SelectedIndex].Key;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void InitializeComponent()
        {
            lstCompanies = new ListBox();
            lblMessage = new Label();
            OK_Button = new Button();
            OK_Button.Click += new EventHandler(OK_Button_Click);
            Cancel_Button = new Button();
            Cancel_Button.Click += new EventHandler(Cancel_Button_Click);
            SuspendLayout();
            //
            //lstCompanies
            //
            lstCompanies.Location = new System.Drawing.Point(12, 12);
            lstCompanies.Name = "lstCompanies";
            lstCompanies.Size = new System.Drawing.Size(260, 160);
            lstCompanies.TabIndex = 0;
            lstCompanies.DoubleClick += new EventHandler(OK_Button_Click);
            //
            //lblMessage
            //
            lblMessage.Location = new System.Drawing.Point(12, 180);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new System.Drawing.Size(260, 20);
            //
            //OK_Button
            //
            OK_Button.Location = new System.Drawing.Point(132, 205);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(67, 23);
            OK_Button.TabIndex = 1;
            OK_Button.Text = "OK";
            //
            //Cancel_Button
            //
            Cancel_Button.DialogResult = DialogResult.Cancel;
            Cancel_Button.Location = new System.Drawing.Point(205, 205);
            Cancel_Button.Name = "Cancel_Button";
            Cancel_Button.Size = new System.Drawing.Size(67, 23);
            Cancel_Button.TabIndex = 2;
            Cancel_Button.Text = "Cancel";
            //
            //dlgPickCompany
            //
            AcceptButton = OK_Button;
            CancelButton = Cancel_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(284, 240);
            Controls.Add(lstCompanies);
            Controls.Add(lblMessage);
            Controls.Add(OK_Button);
            Controls.Add(Cancel_Button);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgPickCompany";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Select Company";
            ResumeLayout(false);
        }
    }
}
