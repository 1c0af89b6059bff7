using System;
namespace TalveRa.CMConfigure
{
	/// <summary>
	/// The other half of dlgSaveRegistry: the same path box, "..." button, OK and Cancel, but it
	/// picks an existing file and loads it into the registry.
	/// </summary>
	public partial class dlgLoadRegistry : dlgSaveRegistry
	{
		public dlgLoadRegistry()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Opens the file as the settings and writes its connections into the registry, as /L does.
		/// </summary>
		protected override void OK_Button_Click(object sender, EventArgs e)
		{
			Classes.PSGlobals.appSettings = new Classes.AppSettings(txtFileToLoad.Text);
			Classes.PSGlobals.LoadRegistryFromFile();
			DialogResult = System.Windows.Forms.DialogResult.OK;
			Close();
		}

		protected override void button1_Click(object sender, EventArgs e)
		{
			if (openXMLFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				txtFileToLoad.Text = openXMLFile.FileName;
			}
		}
	}
}
