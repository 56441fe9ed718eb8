/*
 * Splices a generated rule document into the workflow rules XML, and turns any document into a
 * fresh text reader for CreateWorkflow.
 */
using System.Xml;
using System.Xml.XPath;
using System.IO;

namespace EventAbstractionAPI.RuleEngine
{
    class XMLHelper
    {
        public static XmlDocument AddXML(XmlDocument doc, string xpath, XmlDocument subdocument)
        {
            // Works on a copy reparsed from OuterXml, so the caller's document is left unchanged;
            // EventAlgebra.Register keeps the returned copy.
            XmlDocument doctmp = new XmlDocument();
            doctmp.LoadXml(doc.OuterXml);

            XPathNavigator nav = doctmp.CreateNavigator();

            // Find the node to append to
            
            xpath = @"//wf:RuleDefinitions/wf:RuleDefinitions.RuleSets/wf:RuleSet/wf:RuleSet.Rules";

            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(nav.NameTable);
            // The rules file's elements sit in the workflow namespace, so the path must use a
            // bound prefix; unprefixed names would match nothing.
            namespaceManager.AddNamespace("wf", "http://schemas.microsoft.com/winfx/2006/xaml/workflow");
            XPathExpression xpathExpression = nav.Compile(xpath);
            xpathExpression.SetContext(namespaceManager);

            XPathNodeIterator nodeIterator = nav.Select(xpathExpression);

            nodeIterator.MoveNext();

            // The subdocument's content becomes the last child of the first RuleSet.Rules node
            // found.
            nodeIterator.Current.AppendChild(getDocumentReader(subdocument));
            return doctmp;
        }

        /// <summary>
        /// Returns an XMLTextReader to allow reading of an XML document
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        internal static XmlTextReader getDocumentReader(XmlDocument doc)
        {
            return new XmlTextReader(new StringReader(doc.OuterXml));
        }
    }
}
