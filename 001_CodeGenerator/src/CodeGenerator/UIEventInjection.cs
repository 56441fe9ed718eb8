/*
 * Edits documents of a Visual Studio project through the EnvDTE automation model.
 * OverwriteFileContents replaces a document's whole text with generated code. The other methods
 * walk project items to find C# files whose classes derive from Window, then append a line
 * creating an EventLoop to the constructor body unless one already appears there. InspectCode
 * stores the document in a field that InspectClass then activates and edits, and the user's
 * selection is restored after each edit.
 */
using System;
using EnvDTE;
using EnvDTE80;
using System.Diagnostics;

namespace CodeGenerator
{
    public class UIEventInjection
    {
        CodeElements _codeElements;
        Document _document;

        internal void InspectFile(ProjectItem item)
        {
            // Items that are not open in the editor have no Document and are skipped.
            if (item.Document != null)
            {
                this.InspectCode(item.Document);
            }
        }
        internal void OverwriteFileContents(string newText, Document doc)
        {
            TextDocument objTextDoc;

            objTextDoc = (TextDocument)doc.Object("");

            EditPoint objEditPoint = objTextDoc.StartPoint.CreateEditPoint();
            EditPoint objEndPoint = objTextDoc.EndPoint.CreateEditPoint();

            // Replacing from the start point to the end point covers the entire text, and line
            // endings in newText are normalized to the document's.
            objEditPoint.ReplaceText(objEndPoint, newText, (int)vsEPReplaceTextOptions.vsEPReplaceTextNormalizeNewlines);
        }

        /// <summary>
        /// Recurses into items whose name has no dot or that hold items of their own, such as a
        /// window's markup with its code-behind; only names ending in ".cs" are inspected.
        /// </summary>
        internal void GetAFile(ProjectItem item)
        {
            foreach (ProjectItem citemInProject in item.ProjectItems)
            {
                //Process sub folders and files
                string[] arrFileName = citemInProject.Name.Split(new char[] { '.' });
                if (arrFileName.Length == 1 || citemInProject.ProjectItems.Count > 0)
                {
                    GetAFile(citemInProject);
                }
                else
                {
                    if (arrFileName[arrFileName.Length - 1] == "cs")
                    {
                        InspectFile(citemInProject);
                    }
                }
            }
        }


        internal void InspectCode(Document doc)
        {
            this._document = doc;
            this._codeElements = doc.ProjectItem.FileCodeModel.CodeElements;

            // CodeElements is 1-based in the automation model, hence the loop from 1 to Count.
            // Only top-level classes and classes directly inside a top-level namespace are
            // inspected; nested namespaces are not entered.
            for (int i = 1; i <= this._codeElements.Count; i++)
            {
                if (this._codeElements.Item(i).Kind == vsCMElement.vsCMElementNamespace)
                {
                    foreach (CodeElement e in this._codeElements.Item(i).Children)
                    {
                        if (e.Kind == vsCMElement.vsCMElementClass)
                        {
                            this.InspectClass((CodeClass2)e);
                        }
                    }
                }
                else if (this._codeElements.Item(i).Kind == vsCMElement.vsCMElementClass)
                {
                    this.InspectClass((CodeClass2)this._codeElements.Item(i));
                }
            }

            if (this._codeElements.Count > 0)
            {
                this._codeElements.Item(this._codeElements.Count);
            }
        }

        private string _namespace = "";
        private string _class = "";

        private bool InspectClass(CodeClass2 element)
        {
            CodeFunction2 function = null;

            // Only the first listed base is compared, and only by its simple name.
            if (element.Bases.Item(1).Name == "Window")
            {
                foreach (CodeElement e in element.Members)
                {
                    if (e.Name == element.Name && e.Kind == vsCMElement.vsCMElementFunction)
                    {
                        function = (CodeFunction2)e;
                        _document.Activate();
                        TextSelection sel = (TextSelection)_document.Selection;

                        // The current selection is saved here so it can be put back at the end.
                        int topOffset = sel.TopPoint.LineCharOffset;
                        int topLine = sel.TopPoint.Line;
                        int bottomOffset = sel.BottomPoint.LineCharOffset;
                        int bottomLine = sel.BottomPoint.Line;

                        // Selects from the start of the line two below the constructor's first
                        // line to the start of its last line.
                        sel.MoveToLineAndOffset(function.StartPoint.Line + 2, 1, false);
                        sel.MoveToLineAndOffset(function.EndPoint.Line, 1, true);

                        // FindDeclaration removes spaces, so EventLoop c = new EventLoop();
                        // matches newEventLoop and the line is not added a second time.
                        if (!FindDeclaration(sel, "newEventLoop"))
                        {
                            // Assigning Text replaces the selection with its old text plus the new
                            // line.
                            sel.Text = sel.Text + "\nEventLoop c = new EventLoop();";
                        }

                        sel.MoveToLineAndOffset(topLine, topOffset, false);
                        sel.MoveToLineAndOffset(bottomLine, bottomOffset, true);
                        return true;
                    }
                }
            }
            return false;
        }

        private bool FindDeclaration(TextSelection text, string declaration)
        {
            // Splits on semicolons and checks each statement with spaces removed; tabs and line
            // breaks are kept, so they still separate words.
            string[] lines = text.Text.Split(new char[] { ';' });
            bool found = false;

            foreach (string s in lines)
            {
                if (s.Replace(" ", "").Contains(declaration))
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
