using System;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using R2ML;
using NVelocityTemplateEngine;

namespace CodeGenerator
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
        /// Runs for each project build; only the first item with extension "cml" is processed,
        /// because of the break at the end of the branch.
        /// </summary>
        private void OnBuildProjBegin(string Project, string ProjectConfig, string Platform, string SolutionConfig)
        {
            Console.Out.WriteLine("Start");
            Project project = _applicationObject.Solution.Projects.Item(Project);
            foreach (ProjectItem item in project.ProjectItems)
            {
                string[] arrName = item.Name.Split(new char[] { '.' });
                string ext = arrName[arrName.Length - 1];
                if (ext == "cml")
                {
                    string text = "";
                    try
                    {
                        ((TextDocument)item.Document.Object("")).Selection.SelectAll();
                    }
                    catch (Exception)
                    {
                        throw new Exception("Cml Document may have a bad encoding. To fix, copy to Notepad and copy back to visual studio.");
                    }
                    text = ((TextDocument)item.Document.Object("")).Selection.Text;
                    // Rules must be loaded before either builder runs, because both throw if the
                    // rule factory has not been initialised.
                    RuleFactory.Instance.LoadRules(text);
              
                    bool hasComponent = false;
                    foreach (ProjectItem pi in project.ProjectItems)
                    {
                        if (pi.Name == "Event_Handling")
                        {
                            hasComponent = true;
                            break;
                        }
                    }
                    // Creates the output folder if it is absent, with Event_Loop.cs and Actions.cs from
                    // the C# class item template of the Visual Studio that runs the add-in.
                    if (!hasComponent)
                    {
                        string classTemplate = ((Solution2)_applicationObject.Solution).GetProjectItemTemplate("Class.zip", "CSharp");
                        ProjectItems folder = project.ProjectItems.AddFolder("Event_Handling", null).ProjectItems;
                        folder.AddFromTemplate(classTemplate, "Event_Loop.cs");
                        folder.AddFromTemplate(classTemplate, "Actions.cs");
                    }
            
                    Document doc = project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Document;
                    // Document is null while the file is not open in the editor, so it is opened
                    // as text first and then fetched again.
                    if (doc == null)
                    {
                        project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Open(Constants.vsViewKindTextView);
                        doc = project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Event_Loop.cs").Document;

                    }

                    EventLoopBuilder eventLoopBuilder = new EventLoopBuilder();
                    UIEventInjection injection = new UIEventInjection();
                    // The generated code replaces the whole file, so any hand edits in
                    // Event_Loop.cs and Actions.cs are lost on each build.
                    injection.OverwriteFileContents(eventLoopBuilder.GenerateCode(), doc);

                    doc = project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Document;
                    // Opened as text first when it is not open in the editor, as Event_Loop.cs is.
                    if (doc == null)
                    {
                        project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Open(Constants.vsViewKindTextView);
                        doc = project.ProjectItems.Item("Event_Handling").ProjectItems.Item("Actions.cs").Document;
                    }

                    ActionsBuilder actionsBuilder = new ActionsBuilder();
                    injection.OverwriteFileContents(actionsBuilder.GenerateCode(), doc);

                    foreach (ProjectItem itemInProject in project.ProjectItems)
                    {
                        //Process sub folders and files
                        string[] arrFileName = itemInProject.Name.Split(new char[] { '.' });
                        // Items with no dot, or with child items, are treated as folders and
                        // walked recursively.
                        if (arrFileName.Length == 1 || itemInProject.ProjectItems.Count > 0)
                        {
                            injection.GetAFile(itemInProject);

                        }
                        else
                        {
                            if (arrFileName[arrFileName.Length - 1] == "cs")
                            {
                                injection.InspectFile(itemInProject);

                            }
                        }
                    }
                    break;
                }
            }

            Console.Out.WriteLine("Finish");
        }
        
        private void OnBuildBegin(EnvDTE.vsBuildScope Scope, EnvDTE.vsBuildAction Action)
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
