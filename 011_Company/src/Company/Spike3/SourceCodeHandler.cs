/*
 * Implements IUpdate by editing C# source through the Visual Studio automation model. One
 * instance, created by the static constructor, subscribes itself to Sync_Proxy in its private
 * constructor. CreateRule and DeleteRule forward to AddAttribute and RemoveAttribute with the
 * member name "test1". Both attribute methods activate Form1.cs in the first active solution
 * project, then find class Form1 inside the file's last top-level namespace and look up the named
 * member.
 */
using System;
using System.Collections.Generic;
using EventAbstractionAPI.RuleTableCtrl;
using EnvDTE;
using EnvDTE80;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using VSLangProj80;

namespace Company.Spike3 {
    class SourceCodeHandler : IUpdate{
        // The singleton instance
        static readonly SourceCodeHandler instance;
        // The static constructor
        static SourceCodeHandler() {
            // The runtime runs a static constructor once, before first use of the type, so the
            // Sync_Proxy subscription happens exactly once; CmlViewer's constructor triggers it by
            // reading Instance.
            instance = new SourceCodeHandler();
        }

        public static SourceCodeHandler Instance {
            get { return instance; }
        }

        private SourceCodeHandler() {
            Sync_Proxy proxy = Sync_Proxy.Instance;
            proxy.Subscribe(this);
        }

        #region IUpdate Members
        //Adds a new attribute to the method
        public void AddAttribute(int ruleID, string method) {
            try {
                DTE2 applicationObject = (DTE2)Package.GetGlobalService(typeof(DTE));
                Array projects = (Array)applicationObject.ActiveSolutionProjects;
                // Only index 0 is used; with no active project this throws and ends in the generic
                // exception below.
                Project project = (Project)projects.GetValue(0);
                VSProject2 vsProject = (VSProject2)project.Object;
                ProjectItem file = vsProject.Project.ProjectItems.Item("Form1.cs");
                file.Document.Activate();
                FileCodeModel fcm = file.FileCodeModel;
                System.Collections.IEnumerator iEnum = fcm.CodeElements.GetEnumerator();
                CodeNamespace codeNamespace = null;
                while (iEnum.MoveNext()) {
                    // The loop keeps overwriting, so the last namespace wins; with none, the
                    // Children lookup below throws on null and is rewrapped.
                    if (((CodeElement)iEnum.Current).Kind == vsCMElement.vsCMElementNamespace) {
                        codeNamespace = (CodeNamespace)iEnum.Current;
                    }
                }
                CodeClass codeClass = (CodeClass)codeNamespace.Children.Item("Form1");
                CodeFunction newFunction = (CodeFunction)codeClass.Members.Item(method);
                // For rule 7 this adds an attribute named "name" with the value "7" to the member.
                newFunction.AddAttribute("name", ruleID.ToString(), 0);
            } catch (Exception) {
                // The original exception is dropped, so callers learn only that generation failed,
                // not which lookup broke.
                throw new Exception("Source Code Generation for this rule failed");
            }
        }

        public void RemoveAttribute(int id, string method) {
            try {
                DTE2 applicationObject = (DTE2)Package.GetGlobalService(typeof(DTE));
                Array projects = (Array)applicationObject.ActiveSolutionProjects;
                Project project = (Project)projects.GetValue(0);
                VSProject2 vsProject = (VSProject2)project.Object;
                ProjectItem file = vsProject.Project.ProjectItems.Item("Form1.cs");
                file.Document.Activate();
                FileCodeModel fcm = file.FileCodeModel;
                System.Collections.IEnumerator iEnum = fcm.CodeElements.GetEnumerator();
                CodeNamespace codeNamespace = null;
                while (iEnum.MoveNext()) {
                    if (((CodeElement)iEnum.Current).Kind == vsCMElement.vsCMElementNamespace) {
                        codeNamespace = (CodeNamespace)iEnum.Current;
                    }
                }
                CodeClass codeClass = (CodeClass)codeNamespace.Children.Item("Form1");
                CodeFunction newFunction = (CodeFunction)codeClass.Members.Item(method);
            } catch (Exception) {
                throw new Exception("Source Code Generation for this rule failed");
            }
        }

        public void EditAttribute(int id, string attribute, string value) {
            throw new Exception("The method or operation is not implemented.");
        }

        public void CreateRule(int id) {
            // The rule id becomes the attribute value on member "test1" of Form1.
            AddAttribute(id, "test1");
        }

        public void DeleteRule(int id) {
            RemoveAttribute(id, "test1");
        }

        public void ChangeRuleAttribute(int id, string attribute, string value) {
            EditAttribute(id, attribute, value);
        }
        #endregion
    }
}
