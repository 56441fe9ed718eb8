/*
 * Fixed GUIDs; guidEditor2Factory matches Editor2Factory's own GUID and is returned by its
 * CreateEditorInstance as the command UI GUID.
 */
using System;

namespace Company.Spike3
{
    static class GuidList
    {
        public static readonly Guid guidEditorFactory = new Guid("{95880E18-F450-491d-A503-31ED22B0C63E}");
        public static readonly Guid guidEditor2Factory = new Guid("{0309A184-6F2F-4306-BC48-49DB4BD091F2}");

        public static readonly Guid guidClientPkg = new Guid("{233FC21C-D6C7-4af3-B353-3B1E758B50F8}");
    };
}
