// Stand-in for Visual Studio's registration tool: calls Register on a package's registration
// attributes with a context that writes each key and value as pkgdef text.
using System;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.Shell;

namespace VisualStudio
{
    /// <summary>
    /// Builds pkgdef text by calling Register on each registration attribute of the package,
    /// inherited ones included, with itself as context; keys append bracketed headers and values
    /// append name=data lines to one builder.
    /// </summary>
    public class PkgDef : RegistrationAttribute.RegistrationContext
    {
        private readonly Type _package;
        private readonly TextWriter _log;
        private readonly StringBuilder _text = new StringBuilder();

        private PkgDef(Type package, TextWriter log)
        {
            _package = package;
            _log = log;
        }

        public static string Write(Type package, TextWriter log)
        {
            PkgDef context = new PkgDef(package, log);
            foreach (RegistrationAttribute attribute in package.GetCustomAttributes(typeof(RegistrationAttribute), true))
                attribute.Register(context);
            return context._text.ToString();
        }

        public override Type ComponentType
        {
            get { return _package; }
        }

        public override TextWriter Log
        {
            get { return _log; }
        }

        public override RegistrationAttribute.Key CreateKey(string name)
        {
            _text.AppendLine().AppendLine("[$RootKey$\\" + name + "]");
            return new PkgDefKey(_text);
        }

        public override void RemoveKey(string name)
        {
            _text.AppendLine().AppendLine("[-$RootKey$\\" + name + "]");
        }

        private class PkgDefKey : RegistrationAttribute.Key
        {
            private readonly StringBuilder _text;

            internal PkgDefKey(StringBuilder text)
            {
                _text = text;
            }

            public override void SetValue(string valueName, object value)
            {
                string name = valueName == null ? "@" : "\"" + valueName + "\"";
                string data = value is int ? "dword:" + ((int)value).ToString("x8") : "\"" + value.ToString().Replace("\\", "\\\\") + "\"";
                _text.AppendLine(name + "=" + data);
            }

            public override void Close()
            {
            }
        }
    }
}
