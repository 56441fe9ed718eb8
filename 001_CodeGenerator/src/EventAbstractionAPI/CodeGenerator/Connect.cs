using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using R2ML;
namespace EventAbstractionAPI.CodeGenerator
{
    /// <summary>The object for implementing an Add-in.</summary>
    /// <seealso class='IDTExtensibility2' />
    public partial class Connect : IDTExtensibility2
    {
        private DTE2 _applicationObject;
        private AddIn _addInInstance;
        private BuildEvents _buildEvents;
        private SolutionEvents _solutionEvents;

        public Connect()
        {
        }
        /// <summary>
        /// Handles a project build start: the first item ending in ".r2ml" drives generation, and
        /// later rule files are ignored because of the break below.
        /// </summary>
        private void OnBuildProjBegin(string Project, string ProjectConfig, string Platform, string SolutionConfig)
        {
            Console.Out.WriteLine("Start");
            // Project here is the unique name passed by the build event, which Projects.Item
            // accepts.
            EnvDTE.Project proj = _applicationObject.Solution.Projects.Item(Project);
            foreach (ProjectItem projItem in proj.ProjectItems)
            {
                string[] fileName = projItem.Name.Split('.');
                string ext = fileName[fileName.Length - 1];
                #region R2ML File
                if (ext == "r2ml")
                {
                    string contents = "";
                    try
                    {
                        ((TextDocument)projItem.Document.Object("")).Selection.SelectAll();
                    }
                    catch (Exception)
                    {
                        // Selecting text needs an open document; when it is not open in code view
                        // the build is stopped with this message.
                        throw new Exception("Please open the Code View of the R2ML Document. This is a known bug");
                    }
                    contents = ((TextDocument)projItem.Document.Object("")).Selection.Text;
                    // Rules must be loaded before either builder runs, since both throw when
                    // RuleFactory is not initialized.
                    RuleFactory.Instance.LoadRules(contents);
                    bool fileExists = false;
                    //if the folder Event_Handling already exists...
                    foreach (ProjectItem sol_item in proj.ProjectItems)
                    {
                        if (sol_item.Name == "Event_Handling")
                        {
                            fileExists = true;
                            break;
                        }
                    }
                    // The folder is created only once; a second AddFolder with the same name would
                    // fail.
                    if (!fileExists)
                        proj.ProjectItems.AddFolder("Event_Handling", null);

                    // The C# class item template of the Visual Studio that runs the add-in, wherever it is installed.
                    string classTemplate = ((Solution2)_applicationObject.Solution).GetProjectItemTemplate("Class.zip", "CSharp");
                    EnvDTE.Document loop_doc = null;
                    try
                    {
                        // Item throws ArgumentException when the file is missing, which sends
                        // control to the catch that creates it; a null Document only means it is
                        // not open.
                        loop_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Document;
                        if (loop_doc == null)
                        {
                            proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Open(EnvDTE.Constants.vsViewKindCode);
                            loop_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Document;
                        }
                    }
                    catch (ArgumentException)
                    {
                        // Creates the file from the C# class template, then opens it so a Document
                        // exists to write into.
                        proj.ProjectItems.Item("Event_Handling").ProjectItems.AddFromTemplate(classTemplate, "Event_Loop.cs");
                        proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Open(EnvDTE.Constants.vsViewKindCode);
                        loop_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Document;


                    }


                    EventLoopBuilder eventLoopBuilder = new EventLoopBuilder();


                    UIEventInjection injection = new UIEventInjection();
                    // The event-loop file is fully regenerated from the rules on every build.
                    injection.OverwriteFileContents(eventLoopBuilder.GenerateCode(), loop_doc);


                    EnvDTE.Document act_doc = null;
                    try
                    {
                        // Same find-or-create sequence as the event-loop file, for Actions.cs.
                        act_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Document;
                        if (act_doc == null)
                        {
                            proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Open(EnvDTE.Constants.vsViewKindCode);
                            act_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Document;
                        }
                    }
                    catch (ArgumentException)
                    {
                        proj.ProjectItems.Item("Event_Handling").ProjectItems.AddFromTemplate(classTemplate, "Actions.cs");
                        proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Open(EnvDTE.Constants.vsViewKindCode);
                        act_doc = proj.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Document;

                    }


                    ActionsBuilder actionsBuilder = new ActionsBuilder();
                    injection.OverwriteFileContents(actionsBuilder.GenerateCode(), act_doc);

                    #endregion

                    #region Main Program

                    // Items with no dot or with children are walked as folders; other ".cs" files
                    // at the top level are inspected directly.
                    foreach (ProjectItem projitem in proj.ProjectItems)
                    {

                        string[] result = projitem.Name.Split('.');
                        if ((result.Length == 1 || projitem.ProjectItems.Count > 0))
                        {
                            injection.GetAFile(projitem);

                        }
                        else
                        {
                            if (result[result.Length - 1] == "cs")
                            {
                                injection.InspectFile(projitem);
                            }
                        }
                    }
                    #endregion
                    break;
                }

            }
            Console.Out.WriteLine("Finish");


        }


        private void OnBuildBegin(vsBuildScope Scope, vsBuildAction Action)
        {


        }

        /// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
        /// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
        }

        /// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />		
        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        /// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnStartupComplete(ref System.Array custom)
        {
        }

        /// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
        /// <param term='custom'>Array of parameters that are host application specific.</param>
        /// <seealso class='IDTExtensibility2' />
        public void OnBeginShutdown(ref System.Array custom)
        {
        }
    }


}
