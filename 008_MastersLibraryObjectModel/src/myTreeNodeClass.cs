/*
 * A tree node carrying a name, an arbitrary object, a parent link and an ordered list of children,
 * which the XPath engine can walk through the navigator CreateNavigator returns. A node's XPath
 * kind is derived from its place in the tree rather than stored. Parent and child links are kept
 * separately, so whoever builds the tree sets both, as SpecifyTree does when it passes the parent
 * to the constructor and adds the node to that parent's Children.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace MastersLibrary_ObjectModel
{
    public class myTreeNodeClass : ICloneable, IXPathNavigable, IXmlNamespaceResolver
    {
        private string _key; //Will usually refer to a name
        private Object _dataObject; //Value if one is needed
        private LinkedList<myTreeNodeClass> _childNodes = new LinkedList<myTreeNodeClass>(); //stores the childList
        private myTreeNodeClass _parentNode = null;//store the parent
        /// <summary>
        /// Records the parent but does not add this node to the parent's Children.
        /// </summary>
        internal myTreeNodeClass(string name, Object dataObject, myTreeNodeClass parent)
        {
            _key = name;
            _dataObject = dataObject;
            _parentNode = parent;
        }

        public string name
        {
            get
            {
                return _key;
            }
        }
        public object value 
        {
            get
            {
                return _dataObject;
            }
        }
        public myTreeNodeClass Parent
        {
            get
            {
                return _parentNode;
            }
            set
            {
                _parentNode = value;
            }
        }
        public LinkedList<myTreeNodeClass> Children
        {
            get
            {
                return _childNodes;
            }
            // Replacing the list leaves each new child's Parent as it was.
            set
            {
                _childNodes = value;
            }
        }
        /// <summary>
        /// Throws NullReferenceException when there are no children, because First is then null.
        /// XPathNav.MoveToFirstChild checks Count before reading it.
        /// </summary>
        public myTreeNodeClass FirstChild
        {
            get
            {
                return _childNodes.First.Value;
            }
        }

        /// <summary>
        /// The new navigator starts on this node, so queries through it use this node as their
        /// context.
        /// </summary>
        public XPathNavigator CreateNavigator()
        {
            return new XPathNav(this);
            
        }

        /// <summary>
        /// No parent gives Root, no children gives Attribute, and anything else gives Element. For
        /// example, a tier with no children yet is an Attribute, and it becomes an Element once its
        /// first child is added.
        /// </summary>
        public XPathNodeType NodeType
        {
            get
            {
                if (_parentNode == null)
                {
                    return XPathNodeType.Root;
                }
                else
                {
                    if (_childNodes.Count < 1)
                    {
                        return XPathNodeType.Attribute;
                    }
                    else
                    {
                        return XPathNodeType.Element;
                    }
                }
            }
        }

        #region IXmlNamespaceResolver Members

        public IDictionary<string, string> GetNamespacesInScope(XmlNamespaceScope scope)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string LookupNamespace(string prefix)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public string LookupPrefix(string namespaceName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion
        
    }
}
