using Microsoft.VisualStudio.Shell;

using EnvDTE;

using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using EventAbstractionAPI.RuleTableCtrl;

namespace Company.Spike3
{
    /// <summary>
    /// Singleton that writes rule changes into Form1.cml of the first active project. It subscribes
    /// to the proxy when it is built.
    /// </summary>
    internal class Cml_Updater : IUpdate
    {
        private static readonly Cml_Updater instance = new Cml_Updater();

        /// <summary>
        /// The empty static constructor stops beforefieldinit, so the instance is created on first
        /// access to the type.
        /// </summary>
        static Cml_Updater() { }
        private Cml_Updater()
        {
            Sync_Proxy.Instance.Subscribe(this);
        }

        public static Cml_Updater Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Depends on at least one active project that contains Form1.cml; otherwise the casts or
        /// lookups throw.
        /// </summary>
        private static rulelist getRuleObject()
        {
            EnvDTE80.DTE2 dte2;
            dte2 = (EnvDTE80.DTE2)Package.GetGlobalService(typeof(EnvDTE.DTE));
            Array activeSolutionProjects = (Array)dte2.ActiveSolutionProjects;
            EnvDTE.Project dteProject = (EnvDTE.Project)activeSolutionProjects.GetValue(0);
            VSLangProj80.VSProject2 vsProject = (VSLangProj80.VSProject2)dteProject.Object;
            EnvDTE.ProjectItem cmlFile = vsProject.Project.ProjectItems.Item("Form1.cml");
            // The file is read from disk, so edits in the open editor that are not yet saved are
            // not seen.
            StreamReader reader = new StreamReader(cmlFile.Document.Path + "Form1.cml");
            XmlSerializer xs = new XmlSerializer(typeof(rulelist));
            MemoryStream memstream = new MemoryStream(
                         Encoding.UTF8.GetBytes(reader.ReadToEnd()));
            rulelist serializedobj = (rulelist)xs.Deserialize(memstream);

            return serializedobj; 
        }

        private static void setRuleObject(rulelist rules)
        {
            EnvDTE80.DTE2 dte2;

            dte2 = (EnvDTE80.DTE2)Package.GetGlobalService(typeof(EnvDTE.DTE));
            Array activeSolutionProjects = (Array)dte2.ActiveSolutionProjects;
            EnvDTE.Project dteProject = (EnvDTE.Project)activeSolutionProjects.GetValue(0);
            VSLangProj80.VSProject2 vsProject = (VSLangProj80.VSProject2)dteProject.Object;
            EnvDTE.ProjectItem cmlFile = vsProject.Project.ProjectItems.Item("Form1.cml");
            EnvDTE.TextDocument doc = (TextDocument)cmlFile.Document.Object("TextDocument");

            MemoryStream memstream = new MemoryStream();
            XmlSerializer xs = new XmlSerializer(typeof(rulelist));
            xs.Serialize(memstream, rules);

            // The new XML replaces the whole document through the selection.
            doc.Selection.SelectAll();

            memstream.Position = 0;
            string xml = new StreamReader(memstream).ReadToEnd();
            doc.Selection.Text = xml;
            
            // The same XML is then inserted again at the document start.
            doc.CreateEditPoint(doc.StartPoint).Insert(xml);
        }


        #region IUpdate methods

        public void CreateRule(int id) {

            rulelist rules = getRuleObject();
            rulelistRule Rule = new rulelistRule();
            Rule.id = id.ToString();
            // The array length equals id, so id must be at least 2 and rules must already hold two
            // items. With id=5, slots 2 and 3 stay null and the rule goes in slot 4.
            object[] ruleItems = new object[id];
            ruleItems[0] = (rulelistRule)rules.Items[0];
            ruleItems[1] = rules.Items[1];
            ruleItems[id-1] = Rule;
            rules.Items = ruleItems;

            setRuleObject(rules);

        }

        public void DeleteRule(int id) {

            rulelist rules = getRuleObject();

            // The file is read before the throw, so a missing project or file fails here first.
            throw new Exception("Not implemented yet");
        }

        public void ChangeRuleAttribute(int id, string attribute, string value) {

            rulelist rules = getRuleObject();

            throw new Exception("Not implemented yet");
        }

        #endregion
    }
}
