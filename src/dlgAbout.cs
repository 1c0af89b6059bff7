using System;
using System.Reflection;
using System.Windows.Forms;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// Help > About: the program's name, version and copyright, as a console run prints them.
    /// </summary>
    public class dlgAbout : Form
    {
        internal Label lblAbout;
        internal Button OK_Button;

        public dlgAbout()
        {
            InitializeComponent();
            lblAbout.Text = "TalveRa - CM Web Shop Link v" + Assembly.GetExecutingAssembly().GetName().Version + Environment.NewLine + Environment.NewLine
                + $"Copyright (c) Northwind Software Ltd 2011-{DateTime.Today.Year}";
        }

        private void InitializeComponent()
        {
            lblAbout = new Label();
            OK_Button = new Button();
            SuspendLayout();
            //
            //lblAbout
            //
            lblAbout.Location = new System.Drawing.Point(12, 12);
            lblAbout.Name = "lblAbout";
            lblAbout.Size = new System.Drawing.Size(300, 60);
            //
            //OK_Button
            //
            OK_Button.DialogResult = DialogResult.OK;
            OK_Button.Location = new System.Drawing.Point(245, 80);
            OK_Button.Name = "OK_Button";
            OK_Button.Size = new System.Drawing.Size(67, 23);
            OK_Button.TabIndex = 0;
            OK_Button.Text = "OK";
            //
            //dlgAbout
            //
            AcceptButton = OK_Button;
            CancelButton = OK_Button;
            AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(324, 115);
            Controls.Add(lblAbout);
            Controls.Add(OK_Button);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "dlgAbout";
            StartPosition = FormStartPosition.CenterParent;
            Text = "About";
            ResumeLayout(false);
        }
    }
}
