/*
 * Keeps several rule views and files in step: the IUpdate that changed a rule reports it to the
 * one shared Sync_Proxy, which replays the change through the matching IUpdate method on every
 * other subscriber, so the source never gets its own change back.
 */
using System.Collections.Generic;

namespace Company.Spike3
{
    /// <summary>
    /// A view or file that applies rule changes made elsewhere.
    /// </summary>
    public interface IUpdate
    {
        void CreateRule(int id);
        void DeleteRule(int id);
        void ChangeRuleAttribute(int id, string attribute, string value);
    }

    /// <summary>
    /// Announces a rule change, with the IUpdate it comes from.
    /// </summary>
    public interface ISyncronize
    {
        void RuleCreated(int id, IUpdate updateableObject);
        void RuleDeleted(int id, IUpdate updateableObject);
        void RuleAttributeChanged(int id, string attribute, string value, IUpdate updateableObject);
    }

    /// <summary>
    /// Passes each rule change on to every subscriber but the one it comes from.
    /// </summary>
    public sealed class Sync_Proxy : ISyncronize
    {
        /// <summary>
        /// Built once, on first use of the type; the empty static constructor keeps the runtime
        /// from running this initializer any earlier.
        /// </summary>
        private static readonly Sync_Proxy instance = new Sync_Proxy();
        private List<IUpdate> subscribers = new List<IUpdate>();

        static Sync_Proxy() { }
        private Sync_Proxy() { }

        public static Sync_Proxy Instance
        {
            get { return instance; }
        }

        public void Subscribe(IUpdate updateableObject)
        {
            // Duplicates are kept: an object added twice gets each change twice, and Unsubscribe
            // removes one entry per call.
            subscribers.Add(updateableObject);
        }

        public void Unsubscribe(IUpdate updateableObject)
        {
            subscribers.Remove(updateableObject);
        }

        public void RuleCreated(int id, IUpdate updateableObject)
        {
            foreach (IUpdate subscriber in Others(updateableObject))
                subscriber.CreateRule(id);
        }

        public void RuleDeleted(int id, IUpdate updateableObject)
        {
            foreach (IUpdate subscriber in Others(updateableObject))
                subscriber.DeleteRule(id);
        }

        public void RuleAttributeChanged(int id, string attribute, string value, IUpdate updateableObject)
        {
            foreach (IUpdate subscriber in Others(updateableObject))
                subscriber.ChangeRuleAttribute(id, attribute, value);
        }

        private List<IUpdate> Others(IUpdate updateableObject)
        {
            // Compares references and returns a new list, so a subscriber may unsubscribe inside
            // its handler while the loop runs; a null source leaves every subscriber in.
            return subscribers.FindAll(s => s != updateableObject);
        }
    }
}
