/*
 * Singleton holding the tree's root, written by SpecifyTree when construction starts and read by
 * every later traversal and query.
 */
using EventAbstractionAPI.ApplicationObjectModel;

namespace EventAbstractionAPI.ApplicationObjectModel
{
    public class Globals
    {
        private static readonly Globals _instance = new Globals();
        private myTreeNodeClass _applicationNode;

        private Globals() {}

        public static Globals Instance
        {
            get { return _instance; }
        }

        public myTreeNodeClass ApplicationNode 
        { 
            get { return _applicationNode; }
            set { _applicationNode = value; }
        }
    }
}
