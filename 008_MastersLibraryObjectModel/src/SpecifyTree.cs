using System;
using System.Xml.XPath;

namespace MastersLibrary_ObjectModel
{
    /// <summary>
    /// A process-wide singleton that builds the tree stored in Globals.Instance.ApplicationNode.
    /// </summary>
    class SpecifyTree
    {
        private static readonly SpecifyTree instance = new SpecifyTree();

        static SpecifyTree()
        {
        }

        private SpecifyTree()
        {
        }

        internal static SpecifyTree Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Objects as simple as a string name can be added to the model
        /// However, any object type is allowed and will be used to build
        /// a tree structure which can be XPathed later on
        /// </summary>
        /// <param name="rootNode"></param>
        internal void SpecifyTreeRoot(System.Windows.Application rootNode)
        {
            Globals.Instance.ApplicationNode = new myTreeNodeClass("Application", rootNode, null);
        }

        /// <summary>
        /// Adds a tier with the given name directly below the application root node
        /// </summary>
        internal void addTier(string name)
        {
            myTreeNodeClass tempTreeNode = new myTreeNodeClass(name, new object(), Globals.Instance.ApplicationNode);
            Globals.Instance.ApplicationNode.Children.AddLast(tempTreeNode);
        }

        /// <summary>
        /// Here a node is fully specified, and it's type builds a runnable tree of the entire application
        /// </summary>
        internal void addTierChild(string TierName, string Childname, object instance, object parent = null)
        {
            findParentThenAddChild(Globals.Instance.ApplicationNode, TierName, Childname, instance, parent);
        }

        /// <summary>
        /// A depth-first search that adds the child under every node whose name equals TierName, or,
        /// given a parent, under the node that holds that parent object itself. It adds none if
        /// nothing matches, and it does not search below a node that matched.
        /// </summary>
        internal void findParentThenAddChild(myTreeNodeClass currentNode, string TierName, string Childname, object instance, object parent = null)
        {
            if (parent == null ? currentNode.name == TierName : currentNode.value == parent)
            {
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
        /// <summary>
        /// This is still experimental. Also, the active node is not currently specified, so XPath expressions must start
        /// at the root node. This root node, incidentally, is denoted by Globals.Instance.ApplicationNode.
        /// </summary>
        /// <param name="query">The XPath query for selecting a node</param>
        /// <returns>XPathIterator which can later be used by a Restriction see RestrictionLibrary for more detail</returns>
        internal XPathNodeIterator XPathQuery(string query)
        {
            XPathNavigator navigator = Globals.Instance.ApplicationNode.CreateNavigator();
            XPathExpression xpath = navigator.Compile(query);
            return navigator.Select(xpath);
        }

        private myTreeNodeClass getNode(string query)
        {
            throw new Exception("Method not implemented yet");
        }
    }
}
