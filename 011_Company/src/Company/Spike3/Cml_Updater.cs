/*
 * Keeps the rules in the active project's Form1.cml in step with rule events by acting as a single
 * subscriber to Sync_Proxy. Its one instance registers itself with the proxy as it is built, so
 * reading Instance once is enough to start receiving calls. Each handler first loads the rules: it
 * reads the file from disk and deserializes it into a rulelist. CreateRule then appends a rule and
 * writes the XML back through the open editor document, replacing all of its text.
 */
using Microsoft.VisualStudio.Shell;

using EnvDTE;

using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;

using EventAbstractionAPI.RuleTableCtrl;

namespace Company.Spike3
{
    internal class Cml_Updater : IUpdate
    {
        /// <summary>
        /// Created together with the class, and its constructor subscribes it to Sync_Proxy, so the
        /// subscription exists as soon as the class is first used.
        /// </summary>
        private static readonly Cml_Updater instance = new Cml_Updater();

        /// <summary>
        /// The empty static constructor makes the field above initialize at first use of the class
        /// rather than at an earlier point the runtime may choose.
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
        /// Uses the first entry of the DTE's active solution projects and that project's Form1.cml
        /// item. It reads the saved file on disk, so edits not yet saved in the editor are not
        /// seen.
        /// </summary>
        private static rulelist getRuleObject()
        {
            EnvDTE80.DTE2 dte2;
            dte2 = (EnvDTE80.DTE2)Package.GetGlobalService(typeof(EnvDTE.DTE));
            Array activeSolutionProjects = (Array)dte2.ActiveSolutionProjects;
            EnvDTE.Project dteProject = (EnvDTE.Project)activeSolutionProjects.GetValue(0);
            VSLangProj80.VSProject2 vsProject = (VSLangProj80.VSProject2)dteProject.Object;
            EnvDTE.ProjectItem cmlFile = vsProject.Project.ProjectItems.Item("Form1.cml");
            MemoryStream memstream;
            // The text is re-encoded as UTF-8 into memory so the reader can be closed before
            // deserializing.
            using (StreamReader reader = new StreamReader(cmlFile.Document.Path + "Form1.cml"))
            {
                memstream = new MemoryStream(
                         Encoding.UTF8.GetBytes(reader.ReadToEnd()));
            }
            XmlSerializer xs = new XmlSerializer(typeof(rulelist));
            return (rulelist)xs.Deserialize(memstream);
        }

        /// <summary>
        /// Writes through the editor's TextDocument rather than the file. The new XML therefore
        /// lands in the open buffer, and saving it is left to the editor.
        /// </summary>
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

            // The whole document is selected and emptied.
            doc.Selection.SelectAll();

            // Serialize leaves the stream at its end, so without rewinding ReadToEnd would return
            // an empty string and the document would be left blank.
            memstream.Position = 0;
            string xml = new StreamReader(memstream).ReadToEnd();
            doc.Selection.Delete();
            
            // The new XML is then written once, at the document start.
            doc.CreateEditPoint(doc.StartPoint).Insert(xml);
        }


        #region IUpdate methods

        public void CreateRule(int id) {

            rulelist rules = getRuleObject();
            rulelistRule Rule = new rulelistRule();
            Rule.id = id.ToString();
            // Every rule already in the file is kept, and the new rule follows them.
            object[] ruleItems = new object[rules.Items.Length + 1];
            rules.Items.CopyTo(ruleItems, 0);
            ruleItems[ruleItems.Length - 1] = Rule;
            rules.Items = ruleItems;

            // The rule is created with only its id set, so the other fields are serialized in
            // their default state.
            setRuleObject(rules);

        }

        public void DeleteRule(int id) {

            rulelist rules = getRuleObject();

            throw new Exception("Not implemented yet");
        }

        public void ChangeRuleAttribute(int id, string attribute, string value) {

            rulelist rules = getRuleObject();

            throw new Exception("Not implemented yet");
        }

        #endregion
    }
}
