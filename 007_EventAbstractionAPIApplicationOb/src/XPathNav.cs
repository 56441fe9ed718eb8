/*
 * Lets XPath run over the myTreeNodeClass tree by showing each tree node as an XPath node named
 * after the tree node, with the held object's text as its value. A navigator keeps one current
 * node and moves it along parent, first-child and sibling links. Sibling steps rescan the parent's
 * child list each time. Clones stay XPathNav, so callers can cast a query result back and read
 * getCurrentNode. Namespace, ID and previous-sibling moves, Prefix and NameTable throw.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;


namespace EventAbstractionAPI.ApplicationObjectModel
{
    public class XPathNav : XPathNavigator
    {
        private myTreeNodeClass _previousNode;
        private myTreeNodeClass _currentNode;

        public XPathNav(myTreeNodeClass node)
        {
            this._currentNode = node;
        }

        public override string BaseURI
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// MemberwiseClone copies the node references, so the clone starts at the same node but
        /// moves independently.
        /// </summary>
        public override XPathNavigator Clone()
        {
            return (XPathNavigator)this.MemberwiseClone();
        }

        /// <summary>
        /// Only a navigator standing on a null node counts as empty; leaves are reported as
        /// attributes, not empty elements.
        /// </summary>
        public override bool IsEmptyElement
        {
            get
            {
                return this._currentNode == null;
            }
        }

        /// <summary>
        /// Two navigators are at the same position when they stand on the same tree node.
        /// </summary>
        public override bool IsSamePosition(XPathNavigator other)
        {
            XPathNav otherNav = other as XPathNav;
            return otherNav != null && this._currentNode == otherNav._currentNode;
        }

        /// <summary>
        /// Root and any other unlisted type fall to the default case and give an empty name.
        /// </summary>
        public override string LocalName
        {
            get
            {
                switch (this._currentNode.NodeType)
                {
                    case XPathNodeType.Element:

                        //On element node this return the local name of the element.
                        return this._currentNode.name;
                    case XPathNodeType.Attribute:
                        //On attribute node this returns the attribute minus the prefix
                        return this._currentNode.name;
                    case XPathNodeType.Namespace:
                        throw new System.Exception("The method or operation is not implemented.");
                    case XPathNodeType.ProcessingInstruction:
                        throw new System.Exception("The method or operation is not implemented.");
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
                return false;

            this._currentNode = otherNav._currentNode;
            return true;
        }

        /// <summary>
        /// Example: children [A with children, B leaf]; the first child A is an Element, MoveToNext
        /// reaches B, and the method returns true at B.
        /// </summary>
        public override bool MoveToFirstAttribute()
        {
            this._previousNode = this._currentNode;
            myTreeNodeClass startNode = this._currentNode;

            if (!this.MoveToFirstChild())
            {
                this._currentNode = this._previousNode;
                return false;
            }

            // Skips leading element children until the first leaf is found. MoveToNext overwrites
            // _previousNode, so a failed search goes back to startNode.
            while (!(this._currentNode.NodeType == XPathNodeType.Attribute))
                if (!this.MoveToNext())
                {
                    this._currentNode = startNode;
                    return false;
                }

            return true;
        }

        public override bool MoveToFirstChild()
        {
            // The guard keeps FirstChild, which reads LinkedList.First.Value, from being reached
            // on a node with no children.
            if (this._currentNode.Children.Count > 0)
            {
                this._previousNode = this._currentNode;
                this._currentNode = this._currentNode.FirstChild;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override bool MoveToId(string id)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// The current node is found in its parent's list by object identity, so same-named
        /// siblings cause no confusion. With siblings [A, B, C], standing at B finds B, advances to
        /// C and returns true; at C nothing follows and the result is false. On the root, Parent is
        /// null; the exception is caught and the result is false.
        /// </summary>
        public override bool MoveToNext()
        {
            try
            {
                IEnumerator<myTreeNodeClass> myNodeEnumerator = this._currentNode.Parent.Children.GetEnumerator();

                while (myNodeEnumerator.MoveNext())
                    if (this._currentNode == myNodeEnumerator.Current)
                        if (myNodeEnumerator.MoveNext())
                        {
                            this._previousNode = this._currentNode;
                            this._currentNode = myNodeEnumerator.Current;
                            return true;
                        }

            }
            catch (Exception)
            {
            }

            return false;
        }

        public override bool MoveToNextAttribute()
        {
            // startNode restores the starting attribute after a failed search; MoveToNext
            // overwrites _previousNode.
            this._previousNode = this._currentNode;
            myTreeNodeClass startNode = this._currentNode;

            // A failed first step leaves the position unchanged, so restoring _previousNode
            // returns to the starting node.
            if (!this.MoveToNext())
            {
                this._currentNode = this._previousNode;
                return false;
            }

            while (!(this._currentNode.NodeType == XPathNodeType.Attribute))
                if (!this.MoveToNext())
                {
                    this._currentNode = startNode;
                    return false;
                }

            return true;
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        public override bool MoveToParent()
        {
            // A node with no parent, which is how the root is built, cannot move up; a leaf's
            // parent is the element that owns it.
            if (this._currentNode.Parent != null)
            {
                this._previousNode = this._currentNode;
                this._currentNode = this._currentNode.Parent;
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool MoveToPrevious()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Element and attribute nodes both give the tree node's name unchanged, so Name and
        /// LocalName always agree.
        /// </summary>
        public override string Name
        {
            get
            {
                switch (this._currentNode.NodeType)
                {
                    case XPathNodeType.Element:

                        //On element node this continues to return the local name of the element.
                        return this._currentNode.name;
                    case XPathNodeType.Attribute:
                        //On attribute node this returns the attribute minus the prefix
                        return this._currentNode.name;
                    case XPathNodeType.Namespace:
                        throw new System.Exception("The method or operation is not implemented.");
                    case XPathNodeType.ProcessingInstruction:
                        throw new System.Exception("The method or operation is not implemented.");
                    default:
                        return string.Empty;

                }

            }
        }

        public override XmlNameTable NameTable
        {
            get { throw new System.Exception("The method or operation is not implemented."); }
        }

        public override string NamespaceURI
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The type comes from tree shape, not from the held object: no parent gives Root, no
        /// children gives Attribute, and any other node is an Element.
        /// </summary>
        public override XPathNodeType NodeType
        {
            get
            {
                return this._currentNode.NodeType;
            }
        }

        public override string Prefix
        {
            get { throw new System.Exception("The method or operation is not implemented."); }
        }

        /// <summary>
        /// The text is the held object's ToString, so a tier node holding a plain object reads
        /// "System.Object".
        /// </summary>
        public override string Value
        {
            get
            {

                try
                {
                    return this._currentNode.value.ToString();
                }
                catch (Exception)
                {

                    // A null held value throws inside the try, and the node's name stands in as
                    // its text.
                    return _currentNode.name;
                }
            }
        }

        /// <summary>
        /// Returns the position as object; ApplicationObjectModel casts it back to myTreeNodeClass
        /// to reach the held value.
        /// </summary>
        public object getCurrentNode()
        {
            return this._currentNode;
        }
    }

}
