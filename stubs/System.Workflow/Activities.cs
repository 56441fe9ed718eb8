// Stand-in for Windows Workflow Foundation 3 (not in Mono): the activities that the rule engine's
// Workflow1.xoml uses. Each runs its real behaviour on the workflow's worker thread.
using System;
using System.Collections.Generic;
using System.Workflow.Activities.Rules;

namespace System.Workflow.ComponentModel
{
    public class Activity
    {
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public CompositeActivity Parent { get; internal set; }

        /// <summary>The rules read with the workflow's markup; held by the root activity.</summary>
        internal RuleDefinitions Rules;

        internal Activity Root
        {
            get { return Parent == null ? this : Parent.Root; }
        }

        internal virtual void Run()
        {
        }
    }

    public class CompositeActivity : Activity
    {
        private ActivityCollection _activities;

        public CompositeActivity()
        {
            _activities = new ActivityCollection(this);
        }

        public ActivityCollection Activities
        {
            get { return _activities; }
        }

        internal override void Run()
        {
            foreach (Activity child in _activities)
                child.Run();
        }
    }

    public class ActivityCollection : List<Activity>
    {
        private readonly CompositeActivity _owner;

        internal ActivityCollection(CompositeActivity owner)
        {
            _owner = owner;
        }

        public new void Add(Activity activity)
        {
            activity.Parent = _owner;
            base.Add(activity);
        }
    }

    public abstract class ActivityCondition
    {
        internal abstract bool Evaluate(Activity activity);
    }
}

namespace System.Workflow.Activities
{
    using System.Workflow.ComponentModel;

    public class SequenceActivity : CompositeActivity
    {
    }

    public class SequentialWorkflowActivity : SequenceActivity
    {
    }

    /// <summary>Runs its child again and again while its condition holds.</summary>
    public class WhileActivity : CompositeActivity
    {
        public ActivityCondition Condition { get; set; }

        internal override void Run()
        {
            while (Condition.Evaluate(this))
                base.Run();
        }
    }

    /// <summary>Waits for its TimeoutDuration.</summary>
    public class DelayActivity : Activity
    {
        public TimeSpan TimeoutDuration { get; set; }

        internal override void Run()
        {
            System.Threading.Thread.Sleep(TimeoutDuration);
        }
    }

    /// <summary>Executes the named rule set of the workflow's rules against the workflow.</summary>
    public class PolicyActivity : Activity
    {
        public RuleSetReference RuleSetReference { get; set; }

        internal override void Run()
        {
            Activity root = Root;
            root.Rules.GetRuleSet(RuleSetReference.RuleSetName).Execute(root);
        }
    }
}
