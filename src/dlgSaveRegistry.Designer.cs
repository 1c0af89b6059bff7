using System;
namespace TalveRa.CMConfigure
{
	public partial class dlgSaveRegistry
	{
		public dlgSaveRegistry()
		{
			InitializeComponent();
		}
		private void Cancel_Button_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
		protected virtual void OK_Button_Click(object sender, EventArgs e)
		{
			Classes.PSGlobals.appSettings = new Classes.AppSettings(txtFileToLoad.Text);
			Classes.PSGlobals.SaveRegistryToFile();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		protected virtual void button1_Click(object sender, EventArgs e)
		{
			if (saveXMLFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				txtFileToLoad.Text = saveXMLFile.FileName;
			}
		}
	}
}
