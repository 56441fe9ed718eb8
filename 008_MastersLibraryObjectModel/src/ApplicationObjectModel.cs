using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace MastersLibrary_ObjectModel
{
    public class ApplicationObjectModel
    {
        private enum QueryType
        {
            XPath,
            LINQ
        };

        /// <summary>
        /// Passing false always throws. Only the automated build from the running WPF application
        /// exists.
        /// </summary>
        public ApplicationObjectModel(bool automatedConstruction)
        {
            if (automatedConstruction)
            {
                this.AutomatedContruction();
            }
            else
            {
                throw new Exception("Functionality for manual construction of Application Object Model not implemented yet");
            }
        }

        /// <summary>
        /// Needs System.Windows.Application.Current to be set, so it must run inside a WPF
        /// application. The root is replaced first, which drops any earlier tree, and then a "View"
        /// tier gets one child per open window, keyed by its Title.
        /// </summary>
        private void AutomatedContruction()
        {
            SpecifyTree.Instance.SpecifyTreeRoot(System.Windows.Application.Current);
            SpecifyTree.Instance.addTier("View");
            //feels wrong to have a piece of code know about window directly here. Will need a way to uncouple it
            foreach (System.Windows.Window window in System.Windows.Application.Current.Windows)
            {
                this.addViewChild("View", window.Title, window);
            }
        }

        /// <summary>
        /// A tier might be seen as an MVC for example
        /// </summary>
        public void addTier(string name)
        {
            SpecifyTree.Instance.addTier(name);
        }




        /// <summary>
        /// Within a tier, can make as many children as wanted. These might be equated to the MVC classes
        /// </summary>
        public void addViewChild(string TierName, string Childname, object instance, object parent = null)
        {
            SpecifyTree.Instance.addTierChild(TierName, Childname, instance, parent);
            System.Windows.Controls.UIElementCollection children = null;
            bool isParentPanel;
            try
            {
                children = ((System.Windows.Controls.Panel)((System.Windows.Controls.ContentControl)instance).Content).Children;
                isParentPanel = true;
            }
            catch (Exception)
            {
                //do nothing. Wasn't a panel
                isParentPanel = false;
            }
            if (isParentPanel)
            {
                foreach (System.Windows.FrameworkElement element in children)
                {
                    // Under this control's own node, not every node of the same name.
                    this.addViewChild(Childname, element.Name, element, instance);
                }
            }
        }

        /// <summary>
        /// The query has the form "Type:expression", where Type is a QueryType name and case is
        /// ignored. For example, "XPath:/View" runs "/View".
        /// </summary>
        private List<string> getQueryResultSet(string query)
        {
            List<string> returnList = new List<string>();
            string queryNotation = query.Split(':')[0];
            string queryString = query.Length > queryNotation.Length ? query.Substring(queryNotation.Length + 1) : string.Empty;
            switch ((QueryType)Enum.Parse(typeof(QueryType), queryNotation, true))
            {
                case QueryType.XPath:
                    XPathNodeIterator resultOfXPathQuery = SpecifyTree.Instance.XPathQuery(queryString);
                    // Current is read after each MoveNext, so only the selected nodes are added.
                    while (resultOfXPathQuery.MoveNext())
                    {
                        returnList.Add(resultOfXPathQuery.Current.Name.ToString());
                    }
                    break;
                default:
                    throw new Exception("Query type unknown, or not implemented yet");
            }
            return returnList;
        }

        /// <summary>
        /// Returns false, and does not throw, on any error, such as a malformed query, an unknown
        /// type or an empty tree. A true result only means that name appears among the result
        /// names.
        /// </summary>
        public bool satisfies(string query, string name)
        {
            bool returnValue = false;
            try
            {
                foreach (string str in getQueryResultSet(query))
                {
                    if (str == name)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            return returnValue;
        }


    }
}
