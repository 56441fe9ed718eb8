using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Xml.Designers;

namespace EventAbstractionAPI.RuleEditor
{
    [Guid("233FC21C-D6C7-4af3-B353-3B1E758B50F8")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [DefaultRegistryRoot(@"Software\Microsoft\VisualStudio\8.0Exp")]
    [ProvideAutoLoad("{f1536ef8-92ec-443c-9ed7-fdadf150da82}")]
    [ProvideEditorExtension(typeof(EditorFactory), ".r2ml", 32, ProjectGuid = "{A2FE74E1-B743-11d0-AE1A-00A0C90FFFC3}", TemplateDir = "..\\Templates", NameResourceID = 107)]
    [ProvideEditorExtension(typeof(EditorFactory), ".r2ml", 32, ProjectGuid = "{2150E333-8FDC-42a3-9474-1A3956D46DE8}", TemplateDir = "..\\Templates", NameResourceID = 107)]
    [ProvideEditorExtension(typeof(EditorFactory), ".r2ml", 32, ProjectGuid = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", TemplateDir = "..\\Templates", NameResourceID = 107)]
    [ProvideEditorLogicalView(typeof(EditorFactory), "{7651a702-06e5-11d1-8ebd-00a0c90f26ea}")]
    [ProvideXmlView(typeof(EditorFactory), "{7651a702-06e5-11d1-8ebd-00a0c90f26ea}", Name = "Rule Editor",
        Namespace = "http://www.ruleml.org/dtd/0.83/ruleml-oodatalog.dtd", Extension = "r2ml", MatchBoth = false)]
    public partial class RuleEditorPackage : Package
    {
        /// <summary>
        /// Created and registered in Initialize, and kept in a field for the package's lifetime.
        /// </summary>
        private EditorFactory editorFactory;

        private EnvDTE.ProjectItemsEvents projectItemsEvents;

        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public RuleEditorPackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for class {0}.", GetType().Name));
        }
        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initialization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", ToString()));
            // base.Initialize runs first because the factory and the DTE lookups below depend on
            // the package being sited.
            base.Initialize();



            editorFactory = new EditorFactory(this);
            
            // Registration hands the factory to the shell. Its file extension, project types and
            // XML view come from the attributes on this class.
            base.RegisterEditorFactory(editorFactory);

            AdviseProjectItemEvents();
        }


        protected override void Dispose(bool disposing)
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Dispose() of: {0}", ToString()));

            base.Dispose(disposing);
            UnAdviseProjectItemEvents();
        }


        #endregion

        /// <summary>
        /// Fetched once and cached. Keeping the EnvDTE events object in a field keeps it from being
        /// collected, so handlers attached to it keep firing. If DTE is unavailable, the first read
        /// throws a NullReferenceException.
        /// </summary>
        private EnvDTE.ProjectItemsEvents ProjectItemsEvents {
            get {
                if (projectItemsEvents == null) {
                    EnvDTE.DTE dte = GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
                    projectItemsEvents = dte.Events.GetObject("ProjectItemsEvents") as EnvDTE.ProjectItemsEvents;
                }
                return projectItemsEvents;
            }
        }

        private void ProjectItemsEvents_ItemRenamed(EnvDTE.ProjectItem item, string oldName) {
        }

        private void ProjectItemsEvents_ItemRemoved(EnvDTE.ProjectItem item) {
        }

        private void ProjectItemsEvents_ItemAdded(EnvDTE.ProjectItem item) {
        }

    }
}
