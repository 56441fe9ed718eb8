namespace EventAbstractionAPI.ApplicationObjectModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.XPath;
    using Gen = System.Collections.Generic;

    public class myTreeNodeClass : System.ICloneable, System.Xml.XPath.IXPathNavigable, System.Xml.IXmlNamespaceResolver
    {
        private string _key;
        private Object _dataObject;
        private Gen.LinkedList<myTreeNodeClass> _childNodes = new Gen.LinkedList<myTreeNodeClass>();
        private myTreeNodeClass _parentNode = null;

        internal myTreeNodeClass(string name, object dataObject, myTreeNodeClass parent)
        {
            _key = name;
            _dataObject = dataObject;
            _parentNode = parent;
        }

        public string name
        {
            get { return _key; }
        }

        public object value
        {
            get { return _dataObject; }
        }

        public myTreeNodeClass Parent
        {
            get { return _parentNode; }
            set { _parentNode = value; }
        }

        public Gen.LinkedList<myTreeNodeClass> Children
        {
            get { return _childNodes; }
            set { _childNodes = value; }
        }

        public myTreeNodeClass FirstChild
        {
            get { return _childNodes.First.Value; }
        }

        public XPathNavigator CreateNavigator()
        {
            return new XPathNav(this);
        }

        public XPathNodeType NodeType
        {
            get
            {
                if (this._parentNode == null)
                    return XPathNodeType.Root;

                if (this._childNodes.Count < 1)
                    return XPathNodeType.Attribute;

                return XPathNodeType.Element;
            }
        }

        public
#if DOTNET2
System.Collections.Generic.
#endif
        IDictionary<string, string> GetNamespacesInScope(System.Xml.XmlNamespaceScope scope)
        {
            throw new System.NotImplementedException();
        }

        public string LookupNamespace(string prefix)
        {
            throw new System.NotImplementedException();
        }

        public string LookupPrefix(string namespaceName)
        {
            throw new System.NotImplementedException();
        }

        public object Clone()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
