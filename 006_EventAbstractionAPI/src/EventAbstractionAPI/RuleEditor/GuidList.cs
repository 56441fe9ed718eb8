/*
 * Guid constants matching the Guid attributes of EditorFactory and RuleEditorPackage;
 * guidEditorFactory is also the command UI Guid.
 */
using System;

namespace EventAbstractionAPI.RuleEditor {
    static class GuidList {

        public static readonly Guid guidEditorFactory = new Guid("{95880E18-F450-491d-A503-31ED22B0C63E}");
        public static readonly Guid guidClientPkg = new Guid("{233FC21C-D6C7-4af3-B353-3B1E758B50F8}");

    }
}
