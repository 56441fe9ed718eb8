/*
 * Attaches the package's handlers for project items being added, removed or renamed to
 * ProjectItemsEvents, and detaches them again; each AdviseProjectItemEvents call adds the three
 * handlers once more, so it has to be paired with one UnAdviseProjectItemEvents.
 */
namespace EventAbstractionAPI.RuleEditor
{
    /// <summary>
    /// Attaches and detaches the package's project item handlers.
    /// </summary>
    public partial class RuleEditorPackage
    {
        private void AdviseProjectItemEvents()
        {
            ProjectItemsEvents.ItemAdded += new EnvDTE._dispProjectItemsEvents_ItemAddedEventHandler(ProjectItemsEvents_ItemAdded);
            ProjectItemsEvents.ItemRemoved += new EnvDTE._dispProjectItemsEvents_ItemRemovedEventHandler(ProjectItemsEvents_ItemRemoved);
            ProjectItemsEvents.ItemRenamed += new EnvDTE._dispProjectItemsEvents_ItemRenamedEventHandler(ProjectItemsEvents_ItemRenamed);
        }

        private void UnAdviseProjectItemEvents()
        {
            // A fresh delegate over the same method and instance equals the attached one, so -=
            // removes it from that event source.
            ProjectItemsEvents.ItemAdded -= new EnvDTE._dispProjectItemsEvents_ItemAddedEventHandler(ProjectItemsEvents_ItemAdded);
            ProjectItemsEvents.ItemRemoved -= new EnvDTE._dispProjectItemsEvents_ItemRemovedEventHandler(ProjectItemsEvents_ItemRemoved);
            ProjectItemsEvents.ItemRenamed -= new EnvDTE._dispProjectItemsEvents_ItemRenamedEventHandler(ProjectItemsEvents_ItemRenamed);
        }
    }
}
