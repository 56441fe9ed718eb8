/*
 * Lets the .NET XPath engine query a myTreeNodeClass tree by presenting it as XML. A navigator's
 * position is the single field _currentNode: a successful move reassigns it and returns true, and
 * a failed move returns false with it back on the starting node. Node kinds come from the tree
 * node's NodeType, so leaf nodes are reached as attributes and inner nodes as elements. Names are
 * node names, and values are the text of the stored object.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;

namespace MastersLibrary_ObjectModel
{
    public class XPathNav : XPathNavigator
    {
        /// <summary>
        /// Set to the node being left on each move. MoveToFirstAttribute and MoveToNextAttribute
        /// read it to step back when their first move fails.
        /// </summary>
        private myTreeNodeClass _previousNode;
        private myTreeNodeClass _currentNode;

        public XPathNav(myTreeNodeClass node)
        {
            this._currentNode = node;
        }

        public override string BaseURI
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// MemberwiseClone copies both node references, so the clone starts on the same node and
        /// then moves on its own, while the tree nodes themselves are shared.
        /// </summary>
        public override XPathNavigator Clone()
        {
            return (XPathNavigator)this.MemberwiseClone();
        }

        /// <summary>
        /// True only when there is no current node. Any node, even one with no children, counts as
        /// non-empty.
        /// </summary>
        public override bool IsEmptyElement
        {
            get
            {
                return _currentNode == null;
            }
        }

        /// <summary>
        /// Two navigators are at the same position when they stand on the same tree node.
        /// </summary>
        public override bool IsSamePosition(XPathNavigator other)
        {
            XPathNav otherNav = other as XPathNav;
            return otherNav != null && _currentNode == otherNav._currentNode;
        }

        public override string LocalName
        {
            get
            {
                // Element and attribute nodes give their own name. A root node falls to the
                // default and gives an empty string.
                switch (this._currentNode.NodeType)
                {
                    case XPathNodeType.Element:
                        return this._currentNode.name;
                    case XPathNodeType.Attribute:
                        return this._currentNode.name;
                    case XPathNodeType.Namespace:
                        throw new Exception("The method or operation is not implemented.");
                    case XPathNodeType.ProcessingInstruction:
                        throw new Exception("The method or operation is not implemented.");
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Moves to the node of another navigator over this tree, wherever it is; any other
        /// navigator leaves this one where it was.
        /// </summary>
        public override bool MoveTo(XPathNavigator other)
        {
            XPathNav otherNav = other as XPathNav;
            if (otherNav == null)
            {
                return false;
            }
            _currentNode = otherNav._currentNode;
            return true;
        }

        /// <summary>
        /// Leaf nodes stand as attributes here, so this moves to the first child and then scans its
        /// siblings for the first one with no children. For example, on a node whose children are A
        /// (with children) then B (a leaf), it lands on B.
        /// </summary>
        public override bool MoveToFirstAttribute()
        {
            _previousNode = _currentNode;
            myTreeNodeClass startNode = _currentNode;

            if (MoveToFirstChild() == false)
            {
                _currentNode = _previousNode;
                return false;
            }

            while (_currentNode.NodeType != XPathNodeType.Attribute)
            {
                if (MoveToNext() == false)
                {
                    // The scan has overwritten _previousNode with each sibling, so startNode is
                    // used to return to where the call began.
                    _currentNode = startNode;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks Count first because FirstChild would throw on an empty list.
        /// </summary>
        public override bool MoveToFirstChild()
        {
            if (_currentNode.Children.Count > 0)
            {
                _previousNode = _currentNode;
                _currentNode = _currentNode.FirstChild;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool MoveToFirstNamespace(System.Xml.XPath.XPathNamespaceScope namespaceScope)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToId(string id)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool MoveToNext()
        {
            try
            {
                // Finds the current node among its parent's children, then steps one further.
                LinkedList<myTreeNodeClass>.Enumerator lte = _currentNode.Parent.Children.GetEnumerator();
                while (lte.MoveNext())
                {
                    // The && runs the second MoveNext only on the match, so the enumerator
                    // advances past the current node to its next sibling.
                    if (_currentNode == lte.Current && lte.MoveNext())
                    {
                        _previousNode = _currentNode;
                        _currentNode = lte.Current;
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached for the last child, and for the root, whose null Parent makes the lookup
            // throw and land in the catch.
            return false;
        }

        /// <summary>
        /// Called from an attribute, this moves on to the next leaf sibling and skips any sibling
        /// that has children.
        /// </summary>
        public override bool MoveToNextAttribute()
        {
            _previousNode = _currentNode;
            myTreeNodeClass startNode = _currentNode;

            if (MoveToNext() == false)
            {
                _currentNode = _previousNode;
                return false;
            }

            while (_currentNode.NodeType != XPathNodeType.Attribute)
            {
                if (MoveToNext() == false)
                {
                    _currentNode = startNode;
                    return false;
                }
            }

            return true;
        }

        public override bool MoveToNextNamespace(System.Xml.XPath.XPathNamespaceScope namespaceScope)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Fails at a node with no parent, which NodeType reports as Root.
        /// </summary>
        public override bool MoveToParent()
        {
            if (_currentNode.Parent != null)
            {
                _previousNode = _currentNode;
                _currentNode = _currentNode.Parent;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool MoveToPrevious()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override string Name
        {
            get
            {
                switch (this._currentNode.NodeType)
                {
                    case XPathNodeType.Element:
                        return this._currentNode.name;
                    case XPathNodeType.Attribute:
                        return this._currentNode.name;
                    case XPathNodeType.Namespace:
                        throw new Exception("The method or operation is not implemented.");
                    case XPathNodeType.ProcessingInstruction:
                        throw new Exception("The method or operation is not implemented.");
                    default:
                        return string.Empty;
                }
            }
        }

        public override XmlNameTable NameTable
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public override string NamespaceURI
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Taken from the tree node's shape, so a node's kind can change as children are added to
        /// it.
        /// </summary>
        public override XPathNodeType NodeType
        {
            get
            {
                return _currentNode.NodeType;
            }
        }

        public override string Prefix
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public override string Value
        {
            get
            {
                try
                {
                    // Returns the stored object's ToString. A tier node created with a bare object
                    // gives the type name System.Object.
                    return _currentNode.value.ToString();
                }
                catch (Exception)
                {
                    // A null value makes ToString throw, so such nodes report their name instead.
                    return _currentNode.name;
                }
            }
        }
    }
}
