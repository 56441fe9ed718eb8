/*
 * Keeps one shared holder for the tree's root node, which is set when the root is specified and
 * read whenever tiers, children or XPath queries start from it.
 */
namespace MastersLibrary_ObjectModel
{
    public class Globals
    {
        //Instance
        private static readonly Globals _instance = new Globals();
        private myTreeNodeClass _applicationNode;

        //Constructor
        static Globals()
        {
        }

        /// <summary>
        /// Private, so _instance is the only Globals.
        /// </summary>
        private Globals()
        {
        }
        //Property to return Instance
        public static Globals Instance
        {
            get
            {
                return _instance;
            }
        }
        public myTreeNodeClass ApplicationNode
        {
            get { return this._applicationNode; }
            set { this._applicationNode = value; }
        }
        
    }
}
