/*
 * Edits project files through the Visual Studio automation model. OverwriteFileContents replaces a
 * document's whole text. GetAFile walks nested project items down to .cs files, and InspectCode
 * reads each file's code model for classes at the top level or one namespace deep. For a class
 * whose first base is named Window, InspectClass appends an EventLoop creation line to the
 * constructor body unless one is present, then restores the selection. InspectClass relies on the
 * _document field that InspectCode sets first.
 */
using System;
using System.Linq;
using EnvDTE;
using EnvDTE80;

namespace EventAbstractionAPI.CodeGenerator
{
    public class UIEventInjection
    {
        #region Public Methods

        #region InspectFile()
        //Inspect the document of a ProjectItem, if it has one
        internal void InspectFile(ProjectItem item)
        {
            if (item.Document != null)
            {
                InspectCode(item.Document);
            }
        }
        #endregion

        internal void OverwriteFileContents(string newText, Document doc)
        {
            TextDocument textDoc = (TextDocument)doc.Object("");

            EditPoint start = textDoc.StartPoint.CreateEditPoint();
            EditPoint end = textDoc.EndPoint.CreateEditPoint();

            // Replacing from the start point to the end point covers the whole text, and the
            // option converts the newlines in newText to the document's style.
            start.ReplaceText(end, newText, (int)vsEPReplaceTextOptions.vsEPReplaceTextNormalizeNewlines);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Recurses into items whose name has no dot or that hold items of their own, such as a
        /// window's markup with its code-behind; only names ending in ".cs" are inspected.
        /// </summary>
        internal void GetAFile(ProjectItem item)
        {
            string[] fileName;
            foreach (ProjectItem i in item.ProjectItems)
            {
                fileName = i.Name.Split('.');
                if (fileName.Length == 1 || i.ProjectItems.Count > 0)
                {
                    GetAFile(i);
                }
                else
                {
                    if (fileName[fileName.Length - 1] == "cs")
                    {
                        InspectFile(i);
                    }
                }
            }
        }

        internal void InspectCode(Document doc)
        {
            _document = doc;
            _codeElements = doc.ProjectItem.FileCodeModel.CodeElements;
            // Code model collections are 1-based, so the loop runs from 1 to Count inclusive.
            for (int i = 1; i <= _codeElements.Count; i++)
            {
                if (_codeElements.Item(i).Kind == vsCMElement.vsCMElementNamespace)
                {
                    // Only classes directly inside a namespace are reached; nested namespaces and
                    // nested classes are not searched.
                    foreach (CodeElement child in _codeElements.Item(i).Children)
                    {
                        if (child.Kind == vsCMElement.vsCMElementClass)
                        {
                            InspectClass((CodeClass2)child);
                        }
                    }
                }
                else
                {
                    if (_codeElements.Item(i).Kind == vsCMElement.vsCMElementClass)
                    {
                        InspectClass((CodeClass2)_codeElements.Item(i));
                    }
                }
            }
            if (_codeElements.Count > 0)
                _codeElements.Item(_codeElements.Count);
        }

        private bool InspectClass(CodeClass2 element)
        {
            CodeFunction2 constructor;
            if (element.Bases.Item(1).Name == "Window")
                foreach (CodeElement ce in element.Members)
                {
                    // The constructor is taken to be a function member named like the class. Only
                    // the first one found is edited, because the method returns inside the loop.
                    if (ce.Name == element.Name && ce.Kind == vsCMElement.vsCMElementFunction)
                    {
                        constructor = (CodeFunction2)ce;
                        _document.Activate();
                        TextSelection selection = (TextSelection)_document.Selection;
                        // The current selection's corners are saved so the edit leaves the user's
                        // cursor where it was.
                        int oldAnchor = selection.TopPoint.LineCharOffset;
                        int oldLine = selection.TopPoint.Line;
                        int bottomPoint = selection.BottomPoint.LineCharOffset;
                        int bottomLine = selection.BottomPoint.Line;
                        selection.MoveToLineAndOffset(constructor.StartPoint.Line + 2, 1, false);
                        selection.MoveToLineAndOffset(constructor.EndPoint.Line, 1, true);
                        // FindDeclaration drops spaces and splits on semicolons, so the line added
                        // below reads as EventLoopc=newEventLoop() and is found on the next run,
                        // so no second copy is added.
                        if (!FindDeclaration(selection, "newEventLoop"))
                        {
                            // Appending to the selected text puts the declaration after the body's
                            // last selected line, just above the closing line.
                            selection.Text += "EventLoop c = new EventLoop();\n";
                        }

                        selection.MoveToLineAndOffset(oldLine, oldAnchor, false);
                        selection.MoveToLineAndOffset(bottomLine, bottomPoint, true);
                        return true;
                    }
                }
            return false;
        }

        private bool FindDeclaration(TextSelection text, string declaration)
        {
            string[] sentence = text.Text.Split(';');
            bool foundMatch = false;
            foreach (string s in sentence)
            {
                if (s.Replace(" ", "").Contains(declaration))
                {
                    foundMatch = true;
                    break;
                }
            }
            return foundMatch;
        }
        #endregion
        #region Private Fields
        private CodeElements _codeElements;
        private Document _document;
        private string _namespace = "";
        private string _class = "";
        #endregion

    }

}
