/*
 * Checks the XPath views of the current and an earlier tree node class: nodes are made by
 * reflection and linked by hand, then Select results or XPathNavigator moves are compared with the
 * node names they should reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.XPath;
using Xunit;
using Node = EventAbstractionAPI.ApplicationObjectModel.myTreeNodeClass;
using EarlierNode = MastersLibrary_ObjectModel.myTreeNodeClass;

namespace EventAbstractionAPI.Tests
{
    /// <summary>
    /// The object models' trees, as their XPath queries read them. WPF does not run here: the
    /// trees are built by hand, as AutomatedContruction would build them from a window.
    /// </summary>
    public class ApplicationObjectModelTests
    {
        /// <summary>
        /// With only NonPublic in the flags, this binds a non-public constructor taking name, value
        /// and parent; if there is none, it throws MissingMethodException.
        /// </summary>
        private static T New<T>(string name, object value, T parent)
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name, value, parent }, null);
        }

        /// <summary>
        /// The children selector lets one helper serve both node classes; the child goes last, so
        /// siblings keep the order of the Add calls, which the sibling and position queries depend
        /// on.
        /// </summary>
        private static T Add<T>(T parent, string name, object value, Func<T, LinkedList<T>> children)
        {
            T child = New(name, value, parent);
            children(parent).AddLast(child);
            return child;
        }

        /// <summary>
        /// Application / View / Window1 / two unnamed panels, each with a Margin property and a button
        /// that has a Tag and a Name property; the second panel also holds a label. A control's value
        /// is the control.
        /// </summary>
        private static Node Tree()
        {
            Node root = New<Node>("Application", "app", null);
            Node window = Add(Add(root, "View", new object(), n => n.Children), "Window1", "Window", n => n.Children);
            foreach (string button in new[] { "button1", "button2" })
            {
                Node panel = Add(window, "", "Grid", n => n.Children);
                Add(panel, "Margin", "0", n => n.Children);
                Node control = Add(panel, button, "Button", n => n.Children);
                Add(control, "Tag", "PrintItem", n => n.Children);
                Add(control, "Name", button, n => n.Children);
            }
            // window.Children.Last is the second panel, so the label is added after button2 and
            // becomes that panel's last child.
            Add(Add(window.Children.Last.Value, "label1", "Label", n => n.Children), "Content", "Print", n => n.Children);
            return root;
        }

        private static string[] Select(IXPathNavigable root, string query)
        {
            List<string> names = new List<string>();
            XPathNodeIterator found = root.CreateNavigator().Select(query);
            while (found.MoveNext()) names.Add(found.Current.Name);
            return names.ToArray();
        }

        [Fact]
        public void AQueryComparesNodesByPosition()
        {
            // The expected result means a childless node such as Content or Margin reads as an
            // attribute: label1 matches @Content, and of its earlier siblings only button2, which
            // has children, is an element.
            Assert.Equal(new[] { "button2" }, Select(Tree(), "//*[@Content]/preceding-sibling::*"));
        }

        [Fact]
        public void TheNavigatorMovesToAnyNodeAndStaysPutWhenNoAttributeIsFound()
        {
            Node window = Tree().Children.First.Value.Children.First.Value;
            XPathNavigator navigator = window.CreateNavigator();
            // Window1's children all have children of their own, so it has no attribute, and the
            // failed move leaves the navigator where it was.
            Assert.False(navigator.MoveToFirstAttribute());
            Assert.Equal("Window1", navigator.Name);

            XPathNavigator margin = navigator.SelectSingleNode("//button2/../@Margin");
            // In the second panel Margin is the only childless node, so there is no next
            // attribute.
            Assert.False(margin.MoveToNextAttribute());
            Assert.Equal("Margin", margin.Name);

            // MoveTo takes an attribute-positioned navigator back to the element another navigator
            // is on.
            Assert.True(margin.MoveTo(navigator));
            Assert.Equal("Window1", margin.Name);
        }

        [Fact]
        public void TheEarlierModelQueriesTheSameTree()
        {
            EarlierNode root = New<EarlierNode>("Application", "app", null);
            EarlierNode tier = Add(root, "tier", new object(), n => n.Children);
            Add(Add(tier, "a", "A", n => n.Children), "x", "same", n => n.Children);
            Add(Add(tier, "b", "B", n => n.Children), "y", "same", n => n.Children);
            // The union gives each matched node once and in tree order, though //a is written
            // twice and first.
            Assert.Equal(new[] { "a", "b" }, Select(root, "//a | //b | //a"));
            XPathNavigator navigator = root.CreateNavigator().SelectSingleNode("//b");
            Assert.True(navigator.MoveTo(root.CreateNavigator().SelectSingleNode("//a")));
            Assert.Equal("a", navigator.Name);

            // satisfies runs "XPath:expression" from the root; the relative path keeps its letters.
            MastersLibrary_ObjectModel.Globals.Instance.ApplicationNode = root;
            // GetUninitializedObject makes the model without running a constructor, so its fields
            // stay at their defaults.
            MastersLibrary_ObjectModel.ApplicationObjectModel model = (MastersLibrary_ObjectModel.ApplicationObjectModel)FormatterServices.GetUninitializedObject(typeof(MastersLibrary_ObjectModel.ApplicationObjectModel));
            Assert.True(model.satisfies("XPath:tier/a", "a"));
        }
    }
}
