using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using EventAbstractionAPI.ApplicationObjectModel;
using System.Reflection;
using System.Xml.XPath;
using System.Windows.Controls.Primitives;

namespace EventAbstractionAPI.ApplicationObjectModel
{
    internal class SpecifyTree
    {
        private static readonly SpecifyTree instance = new SpecifyTree();

        #region Constructor
        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static SpecifyTree()
        {
        }

        private SpecifyTree()
        {
        }
        #endregion

        internal static SpecifyTree Instance
        {
            get
            {
                return instance;
            }
        }

        // This is the root or node 0 of the directed acyclic graph that represents the system 
        internal void SpecifyTreeRoot(Application rootNode)
        {
            // Replaces any existing tree; the root is the only node with a null parent, which
            // makes it the XPath root.
            Globals.Instance.ApplicationNode = new myTreeNodeClass("Application", rootNode, null);
        }

        internal void addTier(string name)
        {
            // A tier node carries a placeholder object, so its Value is that object's type name.
            myTreeNodeClass viewNode = new myTreeNodeClass(name, new object(), Globals.Instance.ApplicationNode);
            Globals.Instance.ApplicationNode.Children.AddLast(viewNode);
        }

        internal void addTierChild(string TierName, string Childname, object instance, object parent = null)
        {
            findParentThenAddChild(Globals.Instance.ApplicationNode, TierName, Childname, instance, parent);
        }

        /// <summary>
        /// Adds the child under every node whose name equals TierName, so duplicate names get one
        /// copy each; nothing is added when no node matches. Given a parent, the child goes only
        /// under the node that holds that parent object itself.
        /// </summary>
        internal void findParentThenAddChild(myTreeNodeClass currentNode, string TierName, string Childname, object instance, object parent = null)
        {
            if (parent == null ? currentNode.name == TierName : currentNode.value == parent)
            {
                // Matching stops descent here, so a same-named node beneath a match does not
                // receive the child.
                currentNode.Children.AddLast(new myTreeNodeClass(Childname, instance, currentNode));
            }
            else
            {
                foreach (myTreeNodeClass node in currentNode.Children)
                {
                    findParentThenAddChild(node, TierName, Childname, instance, parent);
                }
            }
        }

        internal XPathNodeIterator XPathQuery(string query)
        {
            XPathNavigator navigator = Globals.Instance.ApplicationNode.CreateNavigator();
            // A malformed query throws from Compile and reaches the caller unchanged.
            XPathExpression xpath = navigator.Compile(query);
            return navigator.Select(xpath);
        }

        private myTreeNodeClass getNode(string query)
        {
            throw new Exception("Method not implemented yet");
        }

        internal void addTierChildren(string tierName, Type attributeType)
        {
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            Type[] typesInAssembly = entryAssembly.GetTypes();
            foreach (Type type in typesInAssembly)
            {
                object[] Attributes = type.GetCustomAttributes(false);
                foreach (object attribute in Attributes)
                {
                    // Compares exact runtime types; a type carrying the attribute several times is
                    // added once per instance.
                    if (attribute.GetType() == attributeType)
                    {
                        findParentThenAddChild(Globals.Instance.ApplicationNode, tierName, type.Name, type);

                        MethodInfo[] methods = type.GetMethods();
                        foreach (MethodInfo methodInfo in methods)
                        {
                            // The parent is the type's own node, not any node that shares its name.
                            findParentThenAddChild(Globals.Instance.ApplicationNode, type.Name, methodInfo.Name, methodInfo, type);
                        }

                        PropertyInfo[] properites = type.GetProperties();
                        foreach (PropertyInfo propertyInfo in properites)
                        {
                            findParentThenAddChild(Globals.Instance.ApplicationNode, type.Name, propertyInfo.Name, propertyInfo, type);
                        }
                    }
                }
            }
        }
    }
}
