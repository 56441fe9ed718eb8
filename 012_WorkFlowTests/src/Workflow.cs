using System;
using System.Collections.Generic;
using Xunit;
using System.Workflow.Runtime;
using EventAbstractionAPI.RuleEngine;

namespace WorkFlowTests
{
    /// <summary>
    /// This is not really a test but more a document of how to set up a workflow application
    /// </summary>
    public class Workflow : IDisposable
    {
        private Type _type;

        private Dictionary<string, object> _items;

        private bool _workflowCompleted = false; //flag changed when workflow finished

        private List<ICapturedEvent> _queue = new List<ICapturedEvent>();
        private WorkflowRuntime _workflowRuntime = null;
        private WorkflowInstance _workflowInstance = null;


        public Workflow()
        {
            //This is all the standard setup code for a workflow. Most programs that use
            //the custom activities would do this once at the start.
            InitializeWorkFlow();

            //Setting up the arguments for the workflow.
            _type = typeof(BaseParserWorkflow); //the type of the workflow that we are firing up.
            // The workflow reads its inputs from this dictionary by key, so each key has to match
            // a property on the workflow type.
            _items = new Dictionary<string, object>(); //items that are passed to the workflow

            ICapturedEvent evt2 = new CapturedEvent();
            evt2.EventName = "eventType2";
            ICapturedEvent evt3 = new CapturedEvent();
            evt3.EventName = "eventType3";
            ICapturedEvent evt4 = new CapturedEvent();
            // The names repeat eventType2 and eventType3 so the queue holds several possible pairs
            // for the workflow to work on.
            evt4.EventName = "eventType2";
            ICapturedEvent evt5 = new CapturedEvent();
            evt5.EventName = "eventType3";
            ICapturedEvent evt6 = new CapturedEvent();
            evt6.EventName = "eventType2";
            ICapturedEvent evt7 = new CapturedEvent();
            evt7.EventName = "eventType2";

           
            _queue.Add(evt2);
            _queue.Add(evt3);
            _queue.Add(evt4);
            _queue.Add(evt5);
            _queue.Add(evt6);
            _queue.Add(evt7);
            // The key CapturedEvents carries the whole event queue into the workflow, in the order
            // the events were added.
            _items.Add("CapturedEvents", _queue);
        }

        /// <summary>
        /// Standard workflow setup code. wire up the events.
        /// </summary>
        private void InitializeWorkFlow()
        {
            _workflowRuntime = new WorkflowRuntime();
            // Completion is signalled through this runtime event, so the handler has to be
            // attached before any workflow is started.
            _workflowRuntime.WorkflowCompleted += new EventHandler<WorkflowCompletedEventArgs>(WorkflowCompleted); // this is how we detect that the workflow has completed.
        }

        private void StartWorkflow()
        {
            //Creates and starts up the actual workflow.
            _workflowInstance = _workflowRuntime.CreateWorkflow(_type, _items);
            // Start returns before the workflow finishes, so the test has to poll
            // _workflowCompleted afterwards.
            _workflowInstance.Start();
        }


        private void WorkflowCompleted(object sender, WorkflowCompletedEventArgs e)
        {
            // The runtime calls this handler on its own thread, and the test loop reads the flag
            // from its thread.
            _workflowCompleted = true;
            Console.WriteLine("Workflow completed");

        }

        /// <summary>
        /// xunit disposes each test class instance: its runtime goes with it.
        /// </summary>
        public void Dispose()
        {
            _workflowRuntime.Dispose();
        }

        /// <summary>
        /// This is how wed use the Workflow in a program
        /// </summary>
        [Fact(Skip="true")]
        public void Test1()
        {
            StartWorkflow();
            for(int i = 0; !_workflowCompleted; i++)
            {
                System.Threading.Thread.Sleep(1000);
                // The poll stops after seven one-second sleeps, about seven seconds, and then
                // asserts.
                if (i >= 6)
                {
                    break; //break out and assert we should be done
                }
            }
            Assert.True(_workflowCompleted, ": The workflow was finished?");
        }

        
    }
}
