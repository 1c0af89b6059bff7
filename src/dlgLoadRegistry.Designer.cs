using System.Windows.Forms;
namespace TalveRa.CMConfigure
{
	public partial class dlgLoadRegistry
	{
		private OpenFileDialog openXMLFile;

		private void InitializeComponent()
		{
			openXMLFile = new OpenFileDialog();
			SuspendLayout();
			//
			// openXMLFile
			//
			openXMLFile.DefaultExt = "xml";
			openXMLFile.Filter = "XML|*.xml";
			//
			//LabelControl4
			//
			LabelControl4.Text = "Registry File to load";
			//
			//dlgLoadRegistry
			//
			Name = "dlgLoadRegistry";
			Text = "Load TalveRa Registry";
			ResumeLayout(false);
		}
	}
}
