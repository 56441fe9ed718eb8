using System;
using System.Collections.Generic;
using System.Workflow.Activities;
using System.Workflow.ComponentModel.Compiler;
using System.Workflow.ComponentModel.Serialization;
using System.Workflow.ComponentModel;
using System.Collections;
using System.Diagnostics;
namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// Sequential workflow whose CapturedEvents is filled by the runtime from the "CapturedEvents"
    /// parameter that EventAlgebra passes to CreateWorkflow, so the property name must stay in step
    /// with that key.
    /// </summary>
    public sealed class BaseParserWorkflow : SequentialWorkflowActivity
    {
        public BaseParserWorkflow()
        {
            InitializeComponent();
        }

        [DebuggerNonUserCode]
        private void InitializeComponent()
        {
            this.Name = "BaseParserWorkflow";
        }

        #region Private Attributes and Accessors

        private List<ICapturedEvent> capturedEvents;
        private IEnumerator enumerator;
        /// <summary>
        /// -1 means the walk has not yet reached the first event.
        /// </summary>
        private int index = -1;
        private object currentInstance;

        /// <summary>
        /// Contains the list of CapturedEvents stored in a List implicitly casted to an IList
        /// Workflow variable
        /// </summary>
        public List<ICapturedEvent> CapturedEvents
        {
            get { return capturedEvents; }
            set { capturedEvents = value; }
        }

        /// <summary>
        /// An enumerator used to enumerate through the CapturedEvents list
        /// </summary>
        public IEnumerator Enumerator
        {
            get { return enumerator; }
            set { enumerator = value; }
        }

        /// <summary>
        /// The current index used for enumerating
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        /// <summary>
        /// A reference to the current instance used by the workflow.
        /// </summary>
        public object CurrentInstance
        {
            get { return currentInstance; }
            set { currentInstance = value; }
        }

        public string CurrentCapturedEvent
        {
            get
            {
                // The key is EventName followed by ComplexName, the same key used for lifetimes.
                // For example, a merged event with an empty EventName and ComplexName "AorB"
                // yields "AorB".
                return ((ICapturedEvent)enumerator.Current).EventName + ((ICapturedEvent)enumerator.Current).ComplexName;
            }
        }

		public string LookAhead(int theIndex)
		{
			string retStr = "";
			// An index at or past the end gives an empty string rather than throwing.
			if (theIndex >= capturedEvents.Count)
				return string.Empty;

			try
			{
				retStr = capturedEvents[theIndex].EventName + capturedEvents[theIndex].ComplexName;
			}
			catch (Exception)
			{
			}
			return retStr;
		}

		public bool NotAtEnd(int theIndex, int lookahead)
		{
			// True while index + lookahead is still inside the list. For example, index 3 with
			// lookahead 2 and Count 5 gives false.
			return this.index + lookahead < capturedEvents.Count;
		}

		/// <summary>
		/// Call this function in the condition section of a WhileActivity.
		/// </summary>
		/// <returns></returns>
		public bool hasNext()
		{
			// MoveNext advances the shared enumerator, so every call consumes one event.
			return enumerator.MoveNext();
		}

		/// <summary>
		/// Replaces range events starting at theIndex with one event named name that carries their
		/// arguments in order. For example, theIndex 2 and range 3 turn items 2 to 4 into one, and
		/// the list shrinks by 2. Throws if theIndex + range passes Count.
		/// </summary>
		public void InsertComplexEvent(int theIndex, int range, string name)
		{
			CapturedEvent tempEvent = new CapturedEvent(name);
			// Stamped now, so the merged event's lifetime counts from its creation rather than
			// from its parts.
			tempEvent.EventTimeStamp = DateTime.Now;
			List<ICapturedEvent> tempList = capturedEvents.GetRange(theIndex, range);

			for (int i = 0; i < tempList.Count; i++)
			{
				tempEvent.EventArgumentsList.AddRange(tempList[i].EventArgumentsList);
			}

			capturedEvents.RemoveRange(theIndex, range);
			capturedEvents.Insert(theIndex, tempEvent);
		}

		#endregion
	}
}
