// Stand-in for Windows Workflow Foundation 3 (not in Mono): reads workflow markup (XOML) and rules
// XAML into objects. An element names a type (the workflow namespace, or clr-namespace:NS;Assembly=A),
// an attribute or an Owner.Property element sets a property, and the content of a composite
// activity is its child activities.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Workflow.ComponentModel;

namespace System.Workflow.ComponentModel.Serialization
{
    public class WorkflowMarkupSerializer
    {
        private const string WorkflowNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/workflow";
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] WorkflowClrNamespaces =
            { "System.Workflow.Activities", "System.Workflow.Activities.Rules", "System.Workflow.ComponentModel" };

        public object Deserialize(XmlReader reader)
        {
            return ReadObject(XDocument.Load(reader).Root);
        }

        private static object ReadObject(XElement element)
        {
            Type type = ResolveType(element.Name);
            if (!element.HasElements && TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string)) && !typeof(Activity).IsAssignableFrom(type))
                return ConvertFromString(type, element.Value);

            object instance = Activator.CreateInstance(type);
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name.NamespaceName == XamlNamespace)
                {
                    if (attribute.Name.LocalName == "Name") ((Activity)instance).Name = attribute.Value;
                    continue;
                }
                PropertyInfo property = GetProperty(type, attribute.Name.LocalName);
                property.SetValue(instance, IsNullExtension(attribute.Value) ? null : ConvertFromString(property.PropertyType, attribute.Value), null);
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    CompositeActivity composite = instance as CompositeActivity;
                    if (composite == null) throw new XmlException(type.Name + " has no content: " + child.Name.LocalName);
                    composite.Activities.Add((Activity)ReadObject(child));
                    continue;
                }
                PropertyInfo property = GetProperty(type, child.Name.LocalName.Substring(dot + 1));
                IList list = property.GetValue(instance, null) as IList;
                foreach (XElement value in child.Elements())
                {
                    if (list != null) list.Add(ReadObject(value));
                    else property.SetValue(instance, ReadObject(value), null);
                }
            }
            return instance;
        }

        private static PropertyInfo GetProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name);
            if (property == null) throw new XmlException(type.Name + " has no property " + name);
            return property;
        }

        /// <summary>
        /// Only a value shaped like {x:Null} counts as a markup extension here; any other braced
        /// value, such as an ActivityBind, is converted as plain text, while Workflow Foundation's
        /// serializer evaluates those extensions.
        /// </summary>
        private static bool IsNullExtension(string value)
        {
            return value.StartsWith("{") && value.EndsWith(":Null}");
        }

        private static object ConvertFromString(Type type, string value)
        {
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        private static Type ResolveType(XName name)
        {
            Type type = null;
            if (name.NamespaceName == WorkflowNamespace)
            {
                Assembly workflow = typeof(WorkflowMarkupSerializer).Assembly;
                type = WorkflowClrNamespaces.Select(ns => workflow.GetType(ns + "." + name.LocalName)).FirstOrDefault(t => t != null);
            }
            else if (name.NamespaceName.StartsWith("clr-namespace:"))
            {
                string[] parts = name.NamespaceName.Substring("clr-namespace:".Length).Split(new[] { ';' }, 2);
                string assemblyName = parts[1].Substring(parts[1].IndexOf('=') + 1);
                string simpleName = new AssemblyName(assemblyName).Name;
                Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == simpleName)
                    ?? Assembly.Load(simpleName);
                type = assembly.GetType(parts[0] + "." + name.LocalName);
            }
            // Markup that cannot be read surfaces as XmlException in this stub, where Workflow
            // Foundation's serializer throws WorkflowMarkupSerializationException.
            if (type == null) throw new XmlException("Could not resolve type " + name);
            return type;
        }
    }
}
