using System;
using System.IO;
using System.Xml;

namespace TalveRa.CMConfigure.Classes
{
    /// <summary>
    /// The XML settings file. Its root element CMLoad holds one CMCompany element a company
    /// (attribute Company: the letter, or "@" for the system-wide entries). A CMCompany holds
    /// Connection elements (attribute ID) and named values (Setting elements, attributes Name and
    /// Value). The document has no XML declaration, so the root is its first child.
    /// </summary>
    public class AppSettings
    {
        public const string DefaultFileName = "CMConfigure.xml";

        private readonly string fileName;

        public XmlDocument AppDoc { get; } = new XmlDocument();

        /// <summary>
        /// Opens the program's default settings file, in the program's own folder.
        /// </summary>
        public AppSettings() : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultFileName))
        {
        }

        /// <summary>
        /// Opens the file, or starts an empty document when it does not exist yet.
        /// </summary>
        public AppSettings(string file)
        {
            fileName = file;
            if (File.Exists(file))
                AppDoc.Load(file);
            else
                AppDoc.AppendChild(AppDoc.CreateElement("CMLoad"));
        }

        public void SaveSettings()
        {
            AppDoc.Save(fileName);
        }

        public XmlNode GetConnection(string company, string id)
        {
            return FindChild(GetCompany(company, false), "Connection", "ID", id);
        }

        public XmlNode NewConnection(string id)
        {
            XmlNode node = AppDoc.CreateElement("Connection");
            AddAttribute(node, "ID", id);
            return node;
        }

        public void AddAttribute(XmlNode node, string name, string value)
        {
            ((XmlElement)node).SetAttribute(name, value);
        }

        /// <summary>
        /// Replaces the company's Connection with the same ID, else adds it, creating the CMCompany
        /// element when it is missing.
        /// </summary>
        public void SetConnection(string company, XmlNode node)
        {
            XmlNode companyNode = GetCompany(company, true);
            XmlNode old = FindChild(companyNode, "Connection", "ID", node.Attributes["ID"].Value);
            if (old != null)
                companyNode.ReplaceChild(node, old);
            else
                companyNode.AppendChild(node);
        }

        /// <summary>
        /// A named value of the company, or "" when it has none.
        /// </summary>
        public string GetValue(string company, string name)
        {
            return FindChild(GetCompany(company, false), "Setting", "Name", name)?.Attributes["Value"]?.Value ?? "";
        }

        public void SetValue(string company, string name, string value)
        {
            XmlNode companyNode = GetCompany(company, true);
            XmlNode node = FindChild(companyNode, "Setting", "Name", name);
            if (node == null)
            {
                node = companyNode.AppendChild(AppDoc.CreateElement("Setting"));
                AddAttribute(node, "Name", name);
            }
            AddAttribute(node, "Value", value);
        }

        private XmlNode GetCompany(string company, bool create)
        {
            XmlNode root = AppDoc.FirstChild;
            XmlNode node = FindChild(root, "CMCompany", "Company", company);
            if (node == null && create)
            {
                node = root.AppendChild(AppDoc.CreateElement("CMCompany"));
                AddAttribute(node, "Company", company);
            }
            return node;
        }

        private static XmlNode FindChild(XmlNode parent, string element, string attribute, string value)
        {
            if (parent == null)
                return null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                if (node.Name == element && node.Attributes?[attribute]?.Value == value)
                    return node;
            }
            return null;
        }
    }
}
