// Stand-in for Visual Studio's managed package framework (Microsoft.VisualStudio.Shell): the
// registration attributes of a package. A registration tool calls Register with a context that
// writes the keys where it keeps them.
using System;
using System.Globalization;
using System.IO;

namespace Microsoft.VisualStudio.Shell
{
    public abstract class RegistrationAttribute : Attribute
    {
        public abstract void Register(RegistrationContext context);

        public abstract void Unregister(RegistrationContext context);

        public abstract class Key : IDisposable
        {
            public abstract void SetValue(string valueName, object value);

            public abstract void Close();

            public void Dispose()
            {
                Close();
            }
        }

        public abstract class RegistrationContext
        {
            /// <summary>The package type being registered.</summary>
            public abstract Type ComponentType { get; }

            public abstract TextWriter Log { get; }

            public abstract Key CreateKey(string name);

            public abstract void RemoveKey(string name);
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DefaultRegistryRootAttribute : Attribute
    {
        private readonly string _root;

        public DefaultRegistryRootAttribute(string root)
        {
            _root = root;
        }

        public string Root
        {
            get { return _root; }
        }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class PackageRegistrationAttribute : RegistrationAttribute
    {
        public bool UseManagedResourcesOnly { get; set; }

        private static string PackageKey(RegistrationContext context)
        {
            return @"Packages\" + context.ComponentType.GUID.ToString("B");
        }

        public override void Register(RegistrationContext context)
        {
            using (Key key = context.CreateKey(PackageKey(context)))
            {
                key.SetValue(null, context.ComponentType.FullName);
                key.SetValue("InprocServer32", "mscoree.dll");
                key.SetValue("Class", context.ComponentType.FullName);
                key.SetValue("CodeBase", context.ComponentType.Assembly.Location);
                if (UseManagedResourcesOnly) key.SetValue("UseManagedResourcesOnly", 1);
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(PackageKey(context));
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideAutoLoadAttribute : RegistrationAttribute
    {
        private readonly Guid _context;

        public ProvideAutoLoadAttribute(string cmdUiContextGuid)
        {
            _context = new Guid(cmdUiContextGuid);
        }

        private string AutoLoadKey
        {
            get { return @"AutoLoadPackages\" + _context.ToString("B"); }
        }

        public override void Register(RegistrationContext context)
        {
            using (Key key = context.CreateKey(AutoLoadKey))
                key.SetValue(context.ComponentType.GUID.ToString("B"), 0);
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(AutoLoadKey);
        }
    }

    /// <summary>Registers an editor factory for a file extension.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideEditorExtensionAttribute : RegistrationAttribute
    {
        private readonly Guid _factory;
        private readonly string _extension;
        private readonly int _priority;

        public ProvideEditorExtensionAttribute(object factoryType, string extension, int priority)
        {
            // Only a Type is accepted here; the real attribute also takes the factory GUID as a
            // string, which in this stub throws an InvalidCastException.
            _factory = ((Type)factoryType).GUID;
            _extension = extension;
            _priority = priority;
        }

        public Guid Factory
        {
            get { return _factory; }
        }

        public string Extension
        {
            get { return _extension; }
        }

        /// <summary>
        /// These three are stored but Register never writes them in this stub; the real attribute
        /// uses them to register a new-item template directory under the given project type.
        /// </summary>
        public string ProjectGuid { get; set; }
        public string TemplateDir { get; set; }
        public int NameResourceID { get; set; }

        private string ExtensionsKey
        {
            get { return string.Format(CultureInfo.InvariantCulture, @"Editors\{0}\Extensions", _factory.ToString("B")); }
        }

        public override void Register(RegistrationContext context)
        {
            using (Key key = context.CreateKey(ExtensionsKey))
                key.SetValue(_extension.TrimStart('.'), _priority);
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(ExtensionsKey);
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ProvideEditorLogicalViewAttribute : RegistrationAttribute
    {
        private readonly Guid _factory;
        private readonly Guid _logicalView;

        public ProvideEditorLogicalViewAttribute(object factoryType, string logicalViewGuid)
        {
            _factory = ((Type)factoryType).GUID;
            _logicalView = new Guid(logicalViewGuid);
        }

        private string LogicalViewsKey
        {
            get { return string.Format(CultureInfo.InvariantCulture, @"Editors\{0}\LogicalViews", _factory.ToString("B")); }
        }

        public override void Register(RegistrationContext context)
        {
            using (Key key = context.CreateKey(LogicalViewsKey))
                key.SetValue(_logicalView.ToString("B"), "");
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(LogicalViewsKey);
        }
    }
}
