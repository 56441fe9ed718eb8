/*
 * Builds a tree that mirrors the running WPF application, then lets callers find its nodes with
 * XPath, test them by name, and call methods or set properties on the objects they hold.
 * Construction stores an Application root in the shared Globals node and adds a View tier and a
 * Model tier under it. The Model tier is filled with marked types and their methods and
 * properties. The View tier is filled with each window, its logical descendants and one leaf per
 * public property. Queries are written as notation:expression and yield the matched tree nodes
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;
using EventAbstractionAPI.ApplicationObjectModel;
using System.Reflection;
using System.Windows.Threading;
using System.Threading;

namespace EventAbstractionAPI.ApplicationObjectModel
{
    public class ApplicationObjectModel
    {

        /// <summary>
        /// Only true is supported and false always throws, so every instance rebuilds the tree and
        /// replaces the root held in Globals.
        /// </summary>
        public ApplicationObjectModel(bool automatedConstruction)
        {
            if (automatedConstruction)
            {
                AutomatedContruction();
            }
            else
            {
                throw new Exception("Functionality for manual construction of Application Object Model not implemented yet");
            }

        }

        private void AutomatedContruction()
        {

            // The root must exist first, because addTier and addTierChild find their parents
            // through Globals.Instance.ApplicationNode.
            SpecifyTree.Instance.SpecifyTreeRoot(Application.Current);

            SpecifyTree.Instance.addTier("View");

            SpecifyTree.Instance.addTier("Model");
            SpecifyTree.Instance.addTierChildren("Model", typeof(ModelAttribute));

            

            foreach (Window window in Application.Current.Windows)
            {
                addViewChild("View", window.Name, window);

            }

            // FirstChild is the View tier because it was the first tier added under the root.
            myTreeNodeClass node = Globals.Instance.ApplicationNode.FirstChild;
            AddPropertiesForViewItems(node);
        }

        /// <summary>
        /// Walks depth first and adds a node's property leaves only after its children are handled,
        /// so the new leaves are never visited themselves.
        /// </summary>
        private void AddPropertiesForViewItems(myTreeNodeClass node)
        {
            foreach (myTreeNodeClass child in node.Children)
            {
                AddPropertiesForViewItems(child);
            }

            // Any node whose name is View, the tier included, gets no property leaves.
            if (node.name == "View")
                return;


            // GetValue with a null index calls each getter once here, so a leaf keeps what the
            // getter returned at construction, e.g. a Button's Width at that moment.
            PropertyInfo[] properieties = node.value.GetType().GetProperties();
            foreach (PropertyInfo properety in properieties)
            {
                node.Children.AddLast(new myTreeNodeClass(properety.Name, properety.GetValue(node.value, null), node));
            }

        }

        public void addTier(string name)
        {
            SpecifyTree.Instance.addTier(name);
        }

        /// <summary>
        /// With a null parent the child goes under every node named TierName; recursive calls pass
        /// the element itself as parent, so descendants are placed by object identity, not by name.
        /// </summary>
        public void addViewChild(string TierName, string Childname, object instance, object parent = null)
        {
            SpecifyTree.Instance.addTierChild(TierName, Childname, instance, parent);

            // Windows and controls are named by their Name, and each child goes under its own
            // parent's node, so unnamed controls that share the empty name keep their own children.
            IEnumerator children = System.Windows.LogicalTreeHelper.GetChildren((FrameworkElement)instance).GetEnumerator();
            // Logical children that are not FrameworkElements, such as plain text, fail the cast
            // and are skipped, and a failure in the recursive call does not end the loop over this
            // element's other children.
            while (children.MoveNext())
            {

                try
                {
                    FrameworkElement frameworkElementChild = (FrameworkElement)children.Current;
                    addViewChild(Childname, frameworkElementChild.Name, frameworkElementChild, instance);
                }
                catch (Exception)
                {
                    // No nessecary FrameworkElements will pass through hear so catch the expnetion and continue.
                }
            }
        }

        private enum QueryType
        {
            XPath,
            LINQ
        }

        private List<object> getQueryResultSet(string query)
        {
            List<object> resultsOfQuery = new List<object>();

            string queryNotation = query.Split(':')[0];

            string queryString = query.Length > queryNotation.Length
                ? query.Substring(queryNotation.Length + 1)
                : string.Empty;

            // Matching is case-insensitive; an unknown name makes Enum.Parse throw, and LINQ
            // parses but reaches the default branch.
            switch ((QueryType)Enum.Parse(typeof(QueryType), queryNotation, true))
            {
                case QueryType.XPath:

                    XPathNodeIterator resultOfXPathQuery = SpecifyTree.Instance.XPathQuery(queryString);

                    while (resultOfXPathQuery.MoveNext())
                    {
                        // The iterator's Current is an XPathNav clone, so the cast holds and
                        // yields the matched tree node.
                        resultsOfQuery.Add(((XPathNav)resultOfXPathQuery.Current).getCurrentNode());
                    }
                    break;

                default:

                    throw new Exception("Query type unknown, or not implemented yet");

            }

            return resultsOfQuery;
        }

        /// <summary>
        /// True when any matched node has exactly this name (case-sensitive); no matches gives
        /// false.
        /// </summary>
        public bool satisfies(string query, string name)
        {
            bool matchFound = false;
            IEnumerator<object> nodesOfTreeResultingFromQuery = getQueryResultSet(query).GetEnumerator();
            while (nodesOfTreeResultingFromQuery.MoveNext())
            {
                if (((myTreeNodeClass)nodesOfTreeResultingFromQuery.Current).name.Equals(name))
                {
                    matchFound = true;
                    break;
                }
            }
            return matchFound;
        }

        public void Execute(string query, CallType callType, string call, params object[] args)
        {
            List<object> resultsOfQuery = getQueryResultSet(query);

            if (callType == CallType.Method)
            {
                ExecuteMethod(resultsOfQuery, call, args);
            }
            else if (callType == CallType.Property)
            {
                ExecuteProperty(resultsOfQuery, call, args);
            }
            else
            {
                throw new Exception("Not Implemented yet. See Application Object Model.cs for details.");
            }
        }

        public enum CallType { Method, Property };

        private void ExecuteMethod(List<object> resultsOfQuery, string call, params object[] args)
        {
            foreach (object resultOfQuery in resultsOfQuery)
            {
                object item = ((myTreeNodeClass)resultOfQuery).value;



                // Elements are reached through a blocking Invoke on their own Dispatcher; any
                // other value must be a Type whose static member is called, or the cast throws.
                if (item.GetType().IsSubclassOf(typeof(FrameworkElement)))
                {



                    ((FrameworkElement)item).Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() => item.GetType().GetMethod(call).Invoke(item, args)));
                }
                else
                {
                    ((Type)item).GetMethod(call).Invoke(null, args);

                }

            }
        }

        private void ExecuteProperty(List<object> resultsOfQuery, string call, params object[] args)
        {
            foreach (object resultOfQuery in resultsOfQuery)
            {
                // Only args[0] is used, so an empty args array throws.
                object item = ((myTreeNodeClass)resultOfQuery).value;

                if (item.GetType().IsSubclassOf(typeof(FrameworkElement)))
                {

                    ((FrameworkElement)item).Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(() => item.GetType().GetProperty(call).SetValue(item, args[0], null)));
                }
                else
                {
                    ((Type)item).GetProperty(call).SetValue(null, args[0], null);
                }
            }
        }
    }
}
