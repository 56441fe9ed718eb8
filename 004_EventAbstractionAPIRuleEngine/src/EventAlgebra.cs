using System;
using System.Collections.Generic;
using System.Text;
using System.Workflow.Runtime;
using System.IO;
using System.Workflow.Activities.Rules;
using System.Xml;
using System.Reflection;
using System.Workflow.ComponentModel;
using System.Workflow.Activities;

namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// Runs all registered rules over the queued events, one workflow run at a time. Events that
    /// arrive during a run wait in _newQueue and are merged at the next start.
    /// </summary>
    public class EventAlgebra : IEventAlgebra
    {
        private XmlDocument _rulesFile = new XmlDocument();
        private XmlDocument _xomlFile = new XmlDocument();
        /// <summary>
        /// Lifetime per event key, holding the longest TimeOfLife of any complex event whose first
        /// parameter is that key.
        /// </summary>
        private Dictionary<string, TimeSpan> _eventTypeExpireTime = new Dictionary<string, TimeSpan>();
        private List<IComplexEvent> _complexEventList = new List<IComplexEvent>();
        private List<ICapturedEvent> _queue = new List<ICapturedEvent>();
        private List<ICapturedEvent> _newQueue = new List<ICapturedEvent>();
        private bool _workFlowBusy = false;
        private bool _restartworkflow = false;
        // Receive runs on the caller's thread and WorkflowCompleted on the runtime's: both take
        // this lock for the flags and _newQueue.
        private readonly object _lock = new object();
    
        // instantiate this before you instanicate work flow things
        private WorkflowRuntime _workflowRuntime = new WorkflowRuntime();
        private Dictionary<string, object> _items;

        private WorkflowInstance _workflowInstance = null;

        public EventAlgebra()
        {
            // Parse the xoml and rules files as XMLDocuments
            Stream XOMLStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EventAbstractionAPI.RuleEngine.Workflow1.xoml");
            // Resource names must match the embedded resources. A missing one gives a null stream,
            // and XmlReader.Create then throws.
            System.Xml.XmlReader XomlReader = System.Xml.XmlReader.Create(XOMLStream);
            this._xomlFile.Load(XomlReader);

            Stream RulesStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EventAbstractionAPI.RuleEngine.Workflow1.rules.rules");
            System.Xml.XmlReader RulesReader = System.Xml.XmlReader.Create(RulesStream);
            this._rulesFile.Load(RulesReader);

            InitializeWorkFlow();
            _items = new Dictionary<string, object>();
        }

        private void InitializeWorkFlow()
        {
            _workflowRuntime.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(WorkflowCompleted);
            // A run that throws ends as terminated; it is closed the same way, so the engine goes on.
            _workflowRuntime.WorkflowTerminated += new EventHandler<WorkflowTerminatedEventArgs>(WorkflowCompleted);
        }

        #region IEventAlgebra Members

        public event Fire RaiseEvent;

        /// <summary>
        /// Registers rules with the rules engine
        /// This rule must be called before the start of execution
        /// </summary>
        /// <param name="complexEvent"></param>
        public void Register(IComplexEvent complexEvent)
        {
            // The rule is appended to _rulesFile, which each run reads afresh, so a rule
            // registered later applies from the next run on.
            _complexEventList.Add(complexEvent);
            _rulesFile = XMLHelper.AddXML(this._rulesFile,
                "/RuleDefinitions/RuleDefinitions.RuleSets/RuleSet/RuleSet.Rules",
                complexEvent.Rule);

            if (_eventTypeExpireTime.ContainsKey(complexEvent.FirstParameter))
            {
                // Keeps the longer span. For example, 2 s and then 5 s for the same first
                // parameter leaves 5 s.
                if (_eventTypeExpireTime[complexEvent.FirstParameter].CompareTo(complexEvent.TimeOfLife) < 0)
                    _eventTypeExpireTime[complexEvent.FirstParameter] = complexEvent.TimeOfLife;
            }
            else _eventTypeExpireTime.Add(complexEvent.FirstParameter, complexEvent.TimeOfLife);
        }

        /// <summary>
        /// Sends the specified event into the event abstraction system in order
        /// to be parsed according to the laws of the algebra.
        /// </summary>
        /// <param name="capturedEvent"></param>
        public void Receive(ICapturedEvent capturedEvent)
        {
            // Any timestamp set by the caller is overwritten, so lifetimes count from receipt.
            capturedEvent.EventTimeStamp = DateTime.Now;
            lock (_lock)
            {
                _newQueue.Add(capturedEvent);
                //events triggered while workflow is busy must wait for next workflow round
                if (_workFlowBusy)
                {
                    _restartworkflow = true;
                    return;
                }
                _workFlowBusy = true;
            }
            // Expiry runs on the existing queue before the new events are merged in.
            Expire();
            StartWorkflow();
        }
        #endregion

        public event EventHandler WorkFlowStartEvent;
        public event EventHandler WorkFlowEndEvent;

        private void StartWorkflow()
        {
            // Merged and cleared under one lock, so no event received in between is lost.
            lock (_lock)
            {
                _queue.AddRange(_newQueue);
                _newQueue.Clear();
            }
            try
            {
                // With no subscriber, the null delegate call throws. The catch also absorbs
                // handler exceptions, so the run still starts.
                WorkFlowStartEvent(_queue, null);
            }
            catch (Exception) { }
            // Remove comes first because Dictionary.Add throws on an existing key. On the first
            // run, Remove just returns false.
            _items.Remove("CapturedEvents");
            _items.Add("CapturedEvents", _queue);
            // Fresh readers are made each run, since a reader can be consumed only once.
            XmlTextReader XomlReader = XMLHelper.getDocumentReader(this._xomlFile);
            XomlReader.ResetState();
            XmlTextReader RulesReader = XMLHelper.getDocumentReader(this._rulesFile);
            RulesReader.ResetState();
            try
            {
                this._workflowInstance = this._workflowRuntime.CreateWorkflow(XomlReader, RulesReader, _items);
                this._workflowInstance.Start();
            }
            catch (System.Workflow.ComponentModel.Compiler.WorkflowValidationFailedException e)
            {
                StringBuilder strBuilder = new StringBuilder();
                foreach (System.Workflow.ComponentModel.Compiler.ValidationError err in e.Errors)
                    strBuilder.AppendLine(err.ToString());
                Console.WriteLine("Workflow Validation Errors: " + strBuilder.ToString());
                // No run started, so none will complete: the next Receive starts again.
                lock (_lock) _workFlowBusy = false;
            }
        }

        private void WorkflowCompleted(object sender, WorkflowEventArgs e)
        {
            try
            {
                WorkFlowEndEvent(_queue, null);
            }
            catch (Exception) { }
            // Expiry also runs after each run, so merged events and events left by the rules are
            // aged out.
            Expire();
            // Events received during the run set this flag, and they are started now instead of
            // waiting for another Receive.
            lock (_lock)
            {
                if (!_restartworkflow)
                {
                    _workFlowBusy = false;
                    return;
                }
                _restartworkflow = false;
            }
            StartWorkflow();
        }

        /// <summary>
        /// Expires outdated events and notifies the subscriber through RaiseEvent of the expired events 
        /// </summary>
        private void Expire()
        {
            int lastIndex = -1;
            // Scans from the oldest event on. The expired events up to the first live one are cut,
            // so a live event keeps the newer ones behind it and they expire in arrival order.
            for (int i = 0; i < _queue.Count; i++)
            {
                if (_queue[i].EventTimeStamp + GetLifeTime(_queue[i]) >= DateTime.Now)
                    break;
                lastIndex = i;
            }

            if (lastIndex != -1)
            {
                // For example, with Count 5 and index 2 expired, items 0 to 2 go to subscribers
                // and 2 remain.
                List<ICapturedEvent> subList = _queue.GetRange(0, lastIndex + 1);
                _queue.RemoveRange(0, lastIndex + 1);
                // Copied to a local so the null check and the call see the same delegate.
                Fire handler = RaiseEvent;
                if (handler != null)
                    handler(subList);
            }
        }

        /// <summary>
        /// Returns the expiration time span of the given event
        /// </summary>
        /// <param name="capturedEvent">The event to look up</param>
        /// <returns>The found expiration, or 100 milliseconds if the event timespan is not found</returns>
        private TimeSpan GetLifeTime(ICapturedEvent capturedEvent)
        {
            // The key is EventName + ComplexName, matched against the FirstParameter keys from
            // Register. Unknown keys get 100 ms.
            if (_eventTypeExpireTime.ContainsKey(capturedEvent.EventName + capturedEvent.ComplexName))
                return _eventTypeExpireTime[capturedEvent.EventName + capturedEvent.ComplexName];
            else
                return new TimeSpan(0,0,0,0,100);
        }
    }
}
