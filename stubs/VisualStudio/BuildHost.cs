// Stand-in for Visual Studio (devenv.exe): devenv.exe FOLDER /build loads the code generator add-in,
// opens FOLDER as a project (its files and folders as project items, every file open as a document over
// its text), raises a build of that project and writes back the files the add-in changed or added.
// Its automation objects implement EnvDTE with the members the add-in calls; the code model of a .cs
// file is read from its current text with Roslyn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using EnvDTE80;
using Extensibility;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Moq;

namespace VisualStudio
{
    public class BuildHost
    {
        private readonly Mock<BuildEvents> _buildEvents = new Mock<BuildEvents>();
        private readonly Mock<DTE2> _dte = new Mock<DTE2>();
        private readonly ProjectFile _root;

        public BuildHost(string folder)
        {
            _root = new ProjectFile(Path.GetFullPath(folder), true);
            Mock<Project> project = new Mock<Project>();
            project.Setup(p => p.Name).Returns(_root.Name);
            project.Setup(p => p.ProjectItems).Returns(Items(_root));
            _dte.Setup(d => d.Events.BuildEvents).Returns(_buildEvents.Object);
            // This SolutionEvents is a bare mock that never raises any event, while Visual Studio
            // raises them as a solution opens and closes.
            _dte.Setup(d => d.Events.SolutionEvents).Returns(new Mock<SolutionEvents>().Object);
            Mock<Solution> solution = new Mock<Solution>();
            // Only the project's folder name is matched; an integer index, which Visual Studio's
            // Projects.Item also takes, throws here.
            solution.Setup(s => s.Projects.Item(It.IsAny<object>())).Returns((object name) =>
            {
                if (!Equals(name, _root.Name)) throw new ArgumentException("No project " + name);
                return project.Object;
            });
            // Item templates are kept under the host's install folder, as Visual Studio keeps its own.
            solution.As<Solution2>().Setup(s => s.GetProjectItemTemplate(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string name, string language) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ItemTemplates", language, name));
            _dte.Setup(d => d.Solution).Returns(solution.Object);
        }

        /// <summary>Connects the add-in, builds the project and saves what changed.</summary>
        public void Build()
        {
            IDTExtensibility2 addIn = new EventAbstractionAPI.CodeGenerator.Connect();
            Array custom = new object[0];
            addIn.OnConnection(_dte.Object, ext_ConnectMode.ext_cm_CommandLine, new Mock<AddIn>().Object, ref custom);
            _buildEvents.Raise(b => b.OnBuildBegin += null, vsBuildScope.vsBuildScopeProject, vsBuildAction.vsBuildActionBuild);
            _buildEvents.Raise(b => b.OnBuildProjConfigBegin += null, _root.Name, "Debug", "Any CPU", "Debug");
            // Only the two begin events are raised, and no compile runs: OnBuildProjConfigDone and
            // OnBuildDone, which Visual Studio raises after a build, never come.
            _root.Save();
            addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
        }

        /// <summary>A file or folder of the project, read from the disk when first asked for.</summary>
        private class ProjectFile
        {
            internal readonly string Path;
            internal readonly bool IsFolder;
            private List<ProjectFile> _children;
            private string _text;
            private bool _changed;
            internal ProjectItem Item;

            internal ProjectFile(string path, bool isFolder)
            {
                Path = path;
                IsFolder = isFolder;
            }

            internal string Name
            {
                get { return System.IO.Path.GetFileName(Path); }
            }

            /// <summary>
            /// As in Visual Studio, a file's code-behind (Window1.xaml.cs for Window1.xaml) is an item
            /// of that file rather than of the folder.
            /// </summary>
            internal List<ProjectFile> Children
            {
                get
                {
                    if (_children == null)
                    {
                        string folder = IsFolder ? Path : System.IO.Path.GetDirectoryName(Path);
                        _children = !Directory.Exists(folder) ? new List<ProjectFile>()
                            : (IsFolder ? Directory.GetDirectories(Path).Select(d => new ProjectFile(d, true)) : Enumerable.Empty<ProjectFile>())
                                .Concat(Directory.GetFiles(folder).Where(f => Owner(f) == (IsFolder ? null : Path)).Select(f => new ProjectFile(f, false))).ToList();
                    }
                    return _children;
                }
            }

            private static string Owner(string file)
            {
                string owner = System.IO.Path.ChangeExtension(file, null);
                return File.Exists(owner) ? owner : null;
            }

            internal string Text
            {
                get
                {
                    if (_text == null)
                        _text = File.Exists(Path) ? File.ReadAllText(Path).Replace("\r\n", "\n") : "";
                    return _text;
                }
                set
                {
                    _text = value.Replace("\r\n", "\n");
                    _changed = true;
                }
            }

            internal void Save()
            {
                if (IsFolder)
                    Directory.CreateDirectory(Path);
                else if (_changed)
                    File.WriteAllText(Path, _text.Replace("\n", Environment.NewLine));
                if (_children != null)
                    foreach (ProjectFile child in _children)
                        child.Save();
            }
        }

        private ProjectItems Items(ProjectFile folder)
        {
            Mock<ProjectItems> items = new Mock<ProjectItems>();
            items.Setup(i => i.Count).Returns(() => folder.Children.Count);
            items.Setup(i => i.GetEnumerator()).Returns(() => folder.Children.Select(Item).ToList().GetEnumerator());
            items.Setup(i => i.Item(It.IsAny<object>())).Returns((object index) =>
            {
                ProjectFile found = index is int ? folder.Children.ElementAtOrDefault((int)index - 1)
                    : folder.Children.FirstOrDefault(c => c.Name == (string)index);
                if (found == null) throw new ArgumentException("No item " + index + " in " + folder.Path);
                return Item(found);
            });
            // The kind argument is ignored, and the new folder reaches the disk only when Save
            // runs.
            items.Setup(i => i.AddFolder(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string name, string kind) => Add(folder, new ProjectFile(Path.Combine(folder.Path, name), true)));
            // The template is copied when it is there; the host ships none, and the item starts empty.
            items.Setup(i => i.AddFromTemplate(It.IsAny<string>(), It.IsAny<string>()))
                .Returns((string template, string name) =>
                {
                    ProjectFile file = new ProjectFile(Path.Combine(folder.Path, name), false);
                    file.Text = File.Exists(template) ? File.ReadAllText(template) : "";
                    return Add(folder, file);
                });
            return items.Object;
        }

        private ProjectItem Add(ProjectFile folder, ProjectFile file)
        {
            folder.Children.Add(file);
            return Item(file);
        }

        private ProjectItem Item(ProjectFile file)
        {
            if (file.Item != null) return file.Item;
            Mock<ProjectItem> item = new Mock<ProjectItem>();
            file.Item = item.Object;
            item.Setup(i => i.Name).Returns(file.Name);
            item.Setup(i => i.ProjectItems).Returns(Items(file));
            if (!file.IsFolder)
            {
                Mock<FileCodeModel> codeModel = new Mock<FileCodeModel>();
                codeModel.Setup(m => m.CodeElements).Returns(() => Elements(CSharpSyntaxTree.ParseText(file.Text).GetCompilationUnitRoot().Members));
                item.Setup(i => i.FileCodeModel).Returns(codeModel.Object);
                item.Setup(i => i.Document).Returns(new TextEditor(file, item.Object).Document);
            }
            return file.Item;
        }

        private static CodeElements Elements(IEnumerable<SyntaxNode> nodes)
        {
            List<CodeElement> elements = nodes.Select(Element).ToList();
            Mock<CodeElements> collection = new Mock<CodeElements>();
            collection.Setup(c => c.Count).Returns(elements.Count);
            collection.Setup(c => c.Item(It.IsAny<object>())).Returns((object index) => elements[(int)index - 1]);
            collection.Setup(c => c.GetEnumerator()).Returns(() => elements.GetEnumerator());
            return collection.Object;
        }

        /// <summary>Namespaces, classes and their constructors and methods; other members are vsCMElementOther.</summary>
        private static CodeElement Element(SyntaxNode node)
        {
            Mock<CodeElement> element;
            string name = "";
            vsCMElement kind = vsCMElement.vsCMElementOther;
            BaseNamespaceDeclarationSyntax space = node as BaseNamespaceDeclarationSyntax;
            ClassDeclarationSyntax type = node as ClassDeclarationSyntax;
            BaseMethodDeclarationSyntax method = node as BaseMethodDeclarationSyntax;
            if (type != null)
            {
                Mock<CodeClass2> codeClass = new Mock<CodeClass2>();
                name = type.Identifier.Text;
                kind = vsCMElement.vsCMElementClass;
                // A class that names no base derives from Object.
                Mock<CodeElement> first = new Mock<CodeElement>();
                // Bases.Item(1) is the first entry of the base list even when that is an
                // interface, whereas Visual Studio lists only the base class in Bases and puts
                // interfaces under ImplementedInterfaces; no other Bases member is set up.
                TypeSyntax baseType = type.BaseList == null ? null : type.BaseList.Types[0].Type;
                first.Setup(b => b.Name).Returns(baseType == null ? "Object" : baseType.ToString().Split('.').Last());
                codeClass.Setup(c => c.Name).Returns(name);
                codeClass.Setup(c => c.Bases.Item(1)).Returns(first.Object);
                codeClass.Setup(c => c.Members).Returns(Elements(type.Members));
                element = codeClass.As<CodeElement>();
            }
            else if (method != null)
            {
                Mock<CodeFunction2> function = new Mock<CodeFunction2>();
                name = method is ConstructorDeclarationSyntax ? ((ConstructorDeclarationSyntax)method).Identifier.Text
                    : method is MethodDeclarationSyntax ? ((MethodDeclarationSyntax)method).Identifier.Text : "";
                kind = vsCMElement.vsCMElementFunction;
                FileLinePositionSpan lines = method.GetLocation().GetLineSpan();
                function.Setup(f => f.StartPoint.Line).Returns(lines.StartLinePosition.Line + 1);
                function.Setup(f => f.EndPoint.Line).Returns(lines.EndLinePosition.Line + 1);
                element = function.As<CodeElement>();
            }
            else
            {
                element = new Mock<CodeElement>();
                if (space != null)
                {
                    name = space.Name.ToString();
                    kind = vsCMElement.vsCMElementNamespace;
                    element.Setup(e => e.Children).Returns(Elements(space.Members));
                }
            }
            element.Setup(e => e.Name).Returns(name);
            element.Setup(e => e.Kind).Returns(kind);
            return element.Object;
        }

        /// <summary>An open document: its text, one selection, and edit points.</summary>
        private class TextEditor
        {
            private readonly ProjectFile _file;
            private int _anchor;
            private int _active;

            internal TextEditor(ProjectFile file, ProjectItem item)
            {
                _file = file;
                Mock<TextSelection> selection = new Mock<TextSelection>();
                selection.Setup(s => s.SelectAll()).Callback(() => { _anchor = 0; _active = _file.Text.Length; });
                selection.Setup(s => s.Text).Returns(() => _file.Text.Substring(Top, Bottom - Top));
                selection.SetupSet(s => s.Text = It.IsAny<string>()).Callback((string value) =>
                {
                    int top = Top;
                    _file.Text = _file.Text.Substring(0, top) + value + _file.Text.Substring(Bottom);
                    _anchor = _active = top + value.Replace("\r\n", "\n").Length;
                });
                selection.Setup(s => s.TopPoint).Returns(() => Point(Top));
                selection.Setup(s => s.BottomPoint).Returns(() => Point(Bottom));
                selection.Setup(s => s.MoveToLineAndOffset(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<bool>()))
                    .Callback((int line, int offset, bool extend) =>
                    {
                        _active = Offset(line, offset);
                        if (!extend) _anchor = _active;
                    });

                Mock<TextDocument> textDocument = new Mock<TextDocument>();
                textDocument.Setup(t => t.Selection).Returns(selection.Object);
                // Each edit point keeps the offset it was made at and does not move when text is
                // edited before it, unlike Visual Studio's edit points; the end point's offset is
                // the text length when CreateEditPoint is called.
                textDocument.Setup(t => t.StartPoint.CreateEditPoint()).Returns(() => EditAt(0));
                textDocument.Setup(t => t.EndPoint.CreateEditPoint()).Returns(() => EditAt(_file.Text.Length));

                Mock<Document> document = new Mock<Document>();
                // The kind string is ignored and the text document is always returned, where
                // Visual Studio's Document.Object gives an object that depends on the kind asked
                // for.
                document.Setup(d => d.Object(It.IsAny<string>())).Returns(textDocument.Object);
                document.Setup(d => d.Selection).Returns(selection.Object);
                document.Setup(d => d.ProjectItem).Returns(item);
                Document = document.Object;
            }

            internal Document Document { get; private set; }

            private int Top
            {
                get { return Math.Min(_anchor, _active); }
            }

            private int Bottom
            {
                get { return Math.Max(_anchor, _active); }
            }

            /// <summary>The offset of a 1-based line and character, kept inside the text.</summary>
            private int Offset(int line, int character)
            {
                return Math.Min(TextBuffer.Offset(_file.Text, line - 1, character - 1), _file.Text.Length);
            }

            private VirtualPoint Point(int offset)
            {
                string before = _file.Text.Substring(0, offset);
                Mock<VirtualPoint> point = new Mock<VirtualPoint>();
                point.Setup(p => p.Line).Returns(before.Count(c => c == '\n') + 1);
                point.Setup(p => p.LineCharOffset).Returns(offset - before.LastIndexOf('\n'));
                return point.Object;
            }

            /// <summary>ReplaceText replaces the text between this point and another edit point.</summary>
            private EditPoint EditAt(int offset)
            {
                Mock<EditPoint> point = new Mock<EditPoint>();
                point.Setup(p => p.AbsoluteCharOffset).Returns(offset + 1);
                // PointOrCount must be an EditPoint here, so an integer count throws
                // InvalidCastException, and the option flags are ignored, while Visual Studio
                // accepts a count and honours the flags.
                point.Setup(p => p.ReplaceText(It.IsAny<object>(), It.IsAny<string>(), It.IsAny<int>()))
                    .Callback((object other, string text, int flags) =>
                    {
                        int end = ((EditPoint)other).AbsoluteCharOffset - 1;
                        _file.Text = _file.Text.Substring(0, Math.Min(offset, end)) + text + _file.Text.Substring(Math.Max(offset, end));
                    });
                return point.Object;
            }
        }
    }
}
