/*
 * Registers an XML designer view with Visual Studio for the class it is applied to. The
 * constructor resolves the factory Guid and the logical view Guid, and named arguments fill in the
 * optional name, namespace, extension and match flag. Register writes these under an XmlDesigners
 * key named by the factory Guid, and Unregister removes that same key, so both depend on
 * XmlViewPath. AllowMultiple is true, so several instances may be applied, and each one writes the
 * key for its own factory Guid.
 */
namespace Microsoft.VisualStudio.Shell {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;

    /// <summary>
    /// This class decsribing the support for one external editor need to be
    /// registered with the environment. This task is performed by the RegisterX
    /// methods.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance", Justification = "The depth of the inheritance hierarchy it not something design time editors can fix")]
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments", Justification = "Not useful in this sealed class.")]
    public sealed class ProvideXmlViewAttribute : RegistrationAttribute {
        Guid factory;
        Guid logicalView;

        string _name = null;
        string _extension = null;
        string _namespace = null;
        bool _matchboth = false;

        /// <summary>
        /// factoryType may be a Guid string, a Type (its GUID is used) or a Guid; anything else,
        /// null included, throws ArgumentException.
        /// </summary>
        public ProvideXmlViewAttribute(object factoryType, string logicalViewGuid) {
            logicalView = new Guid(logicalViewGuid); // Will throw if null.

            if (factoryType is string) factory = new Guid((string)factoryType);
            else if (factoryType is Type) {
                factory = ((Type)factoryType).GUID;
                // Named arguments such as Name are set after the constructor runs, so an explicit
                // Name replaces this class-name default.
                if (_name == null) _name = ((Type)factoryType).Name; // Just give it anything
            }
            else if (factoryType is Guid) factory = (Guid)factoryType;
            else throw new ArgumentException("factoryType");
        }

        public Guid FactoryType {
            get { return factory; }
        }

        public Guid LogicalView {
            get { return logicalView; }
        }

        public string Name {
            get {
                return _name;
            }
            set {
                _name = value;
            }
        }

        public string Namespace {
            get {
                return _namespace;
            }
            set {
                _namespace = value;
            }
        }

        public string Extension {
            get {
                return _extension;
            }
            set {
                _extension = value;
            }
        }

        public bool MatchBoth {
            get {
                return _matchboth;
            }
            set {
                _matchboth = value;
            }
        }

        private string XmlViewPath {
            get {
                // The "B" format gives braces, so a factory Guid of
                // 95880e18-f450-491d-a503-31ed22b0c63e yields
                // XmlDesigners\{95880e18-f450-491d-a503-31ed22b0c63e}.
                return string.Format(CultureInfo.InvariantCulture, @"XmlDesigners\{0}",
                    factory.ToString("B"));
            }
        }

        public override void Register(RegistrationContext context) {

            context.Log.WriteLine(string.Format(CultureInfo.CurrentCulture, "XmlDesignerView:  {0}\n", _name));

            using (Key editorKey = context.CreateKey(XmlViewPath)) {
                // Values use the "D" format, without braces, unlike the key name.
                editorKey.SetValue("Editor", factory.ToString("D"));
                editorKey.SetValue("LogicalView", logicalView.ToString("D"));

                if (_name == null) _name = string.Empty;

                // A null value name sets the key's default value, which is empty when no Name was
                // given.
                editorKey.SetValue(null, _name);

                if (_namespace != null)
                    editorKey.SetValue("Namespace", _namespace);

                if (_extension != null)
                    editorKey.SetValue("Extension", _extension);

                // When MatchBoth is false, no Match value is written at all.
                if (_matchboth)
                    editorKey.SetValue("Match", "both");
            }

        }

        public override void Unregister(RegistrationContext context) {
            // The whole key is removed, whichever optional values Register wrote.
            context.RemoveKey(XmlViewPath);
        }
    } // End class ProvideXmlViewAttribute

} // End namespace
