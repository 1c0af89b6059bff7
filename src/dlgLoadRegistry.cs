using System;
namespace TalveRa.CMConfigure
{
	public partial class dlgLoadRegistry
	{
		public dlgLoadRegistry()
		{
			InitializeComponent();
		}
		private void Cancel_Button_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}
		/// <summary>
		/// Opens the file as the settings and writes its connections into the registry, as /L does.
		/// </summary>
		private void OK_Button_Click(object sender, EventArgs e)
		{
			Classes.PSGlobals.appSettings = new Classes.AppSettings(txtFileToLoad.Text);
			Classes.PSGlobals.LoadRegistryFromFile();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			if (openXMLFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				txtFileToLoad.Text = openXMLFile.FileName;
			}
		}
	}
}
