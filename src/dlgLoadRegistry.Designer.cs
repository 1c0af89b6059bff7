using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace TalveRa.CMConfigure
{
	public partial class dlgLoadRegistry : Form
	{
		// Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			// components stays null unless the designer adds container-owned parts, so the check
			// keeps Dispose from failing.
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		//Required by the Windows Form Designer
		private System.ComponentModel.IContainer components;
		
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		private System.Windows.Forms.Button button1;
		internal System.Windows.Forms.Button OK_Button;
		/// <summary>
		/// Whatever this box holds when OK is clicked, typed or picked through button1, becomes the
		/// file to load.
		/// </summary>
		internal System.Windows.Forms.TextBox txtFileToLoad;
		internal System.Windows.Forms.Label LabelControl4;
		internal System.Windows.Forms.Button Cancel_Button;
	    private OpenFileDialog openXMLFile;
		
		private void InitializeComponent()
		{
			button1 = new System.Windows.Forms.Button();
			OK_Button = new System.Windows.Forms.Button();
			OK_Button.Click += new System.EventHandler(OK_Button_Click);
			txtFileToLoad = new System.Windows.Forms.TextBox();
			LabelControl4 = new System.Windows.Forms.Label();
			Cancel_Button = new System.Windows.Forms.Button();
			Cancel_Button.Click += new System.EventHandler(Cancel_Button_Click);
		    openXMLFile = new OpenFileDialog();
			SuspendLayout();
			//
			//button1
			//
			button1.Location = new System.Drawing.Point(469, 27);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(28, 20);
			button1.TabIndex = 13;
			button1.Text = "...";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(this.button1_Click);
			//
			//OK_Button
			//
			OK_Button.Location = new System.Drawing.Point(356, 59);
			OK_Button.Name = "OK_Button";
			OK_Button.Size = new System.Drawing.Size(67, 23);
			OK_Button.TabIndex = 11;
			OK_Button.Text = "OK";
			//
			//txtFileToLoad
			//
			txtFileToLoad.Location = new System.Drawing.Point(148, 27);
			txtFileToLoad.Name = "txtFileToLoad";
			txtFileToLoad.Size = new System.Drawing.Size(317, 20);
			txtFileToLoad.TabIndex = 10;
			//
			//LabelControl4
			//
			LabelControl4.Location = new System.Drawing.Point(20, 30);
			LabelControl4.Name = "LabelControl4";
			LabelControl4.Size = new System.Drawing.Size(106, 20);
			LabelControl4.TabIndex = 9;
			LabelControl4.Text = "Registry File to load";
			//
			//Cancel_Button
			//
			Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Cancel_Button.Location = new System.Drawing.Point(429, 59);
			Cancel_Button.Name = "Cancel_Button";
			Cancel_Button.Size = new System.Drawing.Size(67, 23);
			Cancel_Button.TabIndex = 12;
			Cancel_Button.Text = "Cancel";
		    //
		    // openXMLFile
		    //
		    openXMLFile.DefaultExt = "xml";
		    openXMLFile.Filter = "XML|*.xml";
			//
			//dlgLoadRegistry
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(525, 115);
			Controls.Add(button1);
			Controls.Add(OK_Button);
			Controls.Add(txtFileToLoad);
			Controls.Add(LabelControl4);
			Controls.Add(Cancel_Button);
			Name = "dlgLoadRegistry";
			Text = "Load TalveRa Registry";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
