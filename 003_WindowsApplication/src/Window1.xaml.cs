using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WindowsApplication
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : System.Windows.Window
    {
        public Window1()
        {
            InitializeComponent();
        }
        public void PrintBttn_Click(Object sender, EventArgs evt)
        {
            // Get the Print item elements from the logical tree
            List<FrameworkElement> PrintItems = FindTag(this, "PrintItem"); // 'this' refers to Window1

            // Loop through the items and disable their Is Enabled state
            foreach (var element in PrintItems)
                element.IsEnabled = false;
        }

        // A recursive help method to find elements by Tag
        private List<FrameworkElement> FindTag(DependencyObject element, String tag)
        {
            List<FrameworkElement> Items = new List<FrameworkElement>();
            if (element == null)
            {
                return Items;
            }

            foreach (var objChild in LogicalTreeHelper.GetChildren(element))
            {
                // Logical children can be plain objects, such as the button's "Print" text; those
                // are neither matched nor searched.
                if (objChild is FrameworkElement)
                {
                    FrameworkElement currentElement = objChild as FrameworkElement;
                    if (currentElement.Tag != null)
                    {
                        // Compares string forms, so any Tag whose ToString equals the tag matches.
                        if (currentElement.Tag.ToString() == tag)
                        {
                            Items.Add(currentElement);
                        }
                    }
                 
                   // Searched even after a match, so nested print items are also returned, each
                   // after its parent.
                   Items.AddRange(FindTag(currentElement, tag));
                }
            }

            return Items;
        }
    }
}
