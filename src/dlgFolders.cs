using TalveRa.CMConfigure.Classes;

namespace TalveRa.CMConfigure
{
    /// <summary>
    /// One folder of the company: shows the folder that PSGlobals.LoadPath reads for the entry and
    /// saves the one set on OK where LoadPath reads it.
    /// </summary>
    public class dlgFolderPath : dlgValues
    {
        protected readonly string companyLetter;
        private readonly string sourceName;

        public dlgFolderPath(string title, string sourceName, string companyLetter) : base(title + " - " + companyLetter, "Folder")
        {
            this.companyLetter = companyLetter;
            this.sourceName = sourceName;
            txtValues[0].Text = PSGlobals.LoadPath(companyLetter, sourceName, PSGlobals.LookUpRegistryName(sourceName));
            AddFolderButton(0);
        }

        protected override void SaveValues()
        {
            PSGlobals.SavePath(companyLetter, sourceName, txtValues[0].Text.Trim());
        }
    }

    /// <summary>
    /// Setup Internet Services Path. After OK the WebShop, Temp, Orders and VanStock folders are
    /// made under the saved folder.
    /// </summary>
    public class dlgInternetServices : dlgFolderPath
    {
        public dlgInternetServices(string companyLetter) : base("Setup Internet Services Path", "Internet Services", companyLetter)
        {
        }

        protected override void SaveValues()
        {
            base.SaveValues();
            PSGlobals.LoadInternetServicesPath(companyLetter);
        }
    }

    /// <summary>
    /// The reports folders: 0 Overriding Reports, 1 Custom Reports, 2 Auto Reports.
    /// </summary>
    public class dlgOverriding : dlgFolderPath
    {
        private static readonly string[] Titles = { "Overriding Reports", "Custom Reports", "Auto Reports" };
        private static readonly string[] SourceNames = { "OverRidingReports", "CustomReports", "AutoReports" };

        public dlgOverriding(int folder, string companyLetter) : base(Titles[folder], SourceNames[folder], companyLetter)
        {
        }
    }

    /// <summary>
    /// Setup Images Path: the images folder, and the answer images folder with its four flags.
    /// </summary>
    public class dlgImagesPath : dlgValues
    {
        private readonly string companyLetter;
        internal System.Windows.Forms.CheckBox chkByRep;
        internal System.Windows.Forms.CheckBox chkByAccount;
        internal System.Windows.Forms.CheckBox chkByQuestion;
        internal System.Windows.Forms.CheckBox chkByQuestionID;

        public dlgImagesPath(string companyLetter) : base("Setup Images Path - " + companyLetter, "Images Folder", "Answer Images Folder")
        {
            this.companyLetter = companyLetter;
            PSGlobals.LoadImagesPath(companyLetter);
            PSGlobals.LoadAnswerImagesPath(companyLetter);
            txtValues[0].Text = PSGlobals.ImagePath;
            txtValues[1].Text = PSGlobals.AnswerImagePath;
            AddFolderButton(0);
            AddFolderButton(1);
            chkByRep = AddCheckBox("Answer images by rep", PSGlobals.AnswerImagePathByRep);
            chkByAccount = AddCheckBox("Answer images by account", PSGlobals.AnswerImagePathByAccount);
            chkByQuestion = AddCheckBox("Answer images by question", PSGlobals.AnswerImagePathByQN);
            chkByQuestionID = AddCheckBox("Answer images by question ID", PSGlobals.AnswerImagePathByQID);
        }

        protected override void SaveValues()
        {
            PSGlobals.SavePath(companyLetter, "Images Folder", txtValues[0].Text.Trim());
            PSGlobals.SavePath(companyLetter, "Answer Images Folder", txtValues[1].Text.Trim(),
                ("Folder_ByRep", chkByRep.Checked), ("Folder_ByAccount", chkByAccount.Checked),
                ("Folder_ByQuestion", chkByQuestion.Checked), ("Folder_ByQuestionID", chkByQuestionID.Checked));
        }
    }
}
