using System;
using EventAbstractionAPI.RuleEngine;
using System.Collections.Generic;
using Xunit;

namespace WorkFlowTests
{
	/// <summary>
	/// This test asserts that the results of the Rule engine match with a set of expected results.
	/// </summary>
    public class SeqEventUseCase
    {
		private List<string> _expectedResults = new List<string>();
		private List<ICapturedEvent> _receivedResults = new List<ICapturedEvent>();
		private bool _eventFired = false; //bool to track if an event was eventually fired.
		private bool _resultsCorrect = true; //bool to track if the results are as expected.
		private IEventAlgebra _eventAlgebra = new EventAbstractionAPI.RuleEngine.EventAlgebra();
        public SeqEventUseCase()
        {

			//We get notified on every Seq Event raise. This sets the received results.
            _eventAlgebra.RaiseEvent += new Fire(EventAlgebra_RaiseEvent);
   
        }


        void EventAlgebra_RaiseEvent(List<ICapturedEvent> expiredEvents)
        {
            Console.WriteLine("The Output:");
            foreach(ICapturedEvent evt in expiredEvents)
            {
                Console.WriteLine(":" + evt.EventName + evt.ComplexName);
            }
           
      
            _eventFired = true;
            // Results are appended in the order the engine raises them, and the ordered comparison
            // below depends on that.
            _receivedResults.AddRange(expiredEvents);
         
        }

		/// <summary>
		/// Sequential rule test. Asserts that the results of the rule engine conform
		/// to the expected results.
		/// </summary>
        [Fact]
        public void Test1()
        {
            //Registering Event
            _eventAlgebra.Register(new SeqEvent(new TimeSpan(0,0,0,2,0), "ComplexEvent", "eventType2", "eventType3"));
          
            //Sending Event IDs
            ICapturedEvent evt1 = new CapturedEvent();
            evt1.EventName = "eventType2";
            ICapturedEvent evt2 = new CapturedEvent();
            evt2.EventName = "eventType3";
            ICapturedEvent evt3 = new CapturedEvent();
            evt3.EventName = "eventType2";
            ICapturedEvent evt4 = new CapturedEvent();
            evt4.EventName = "eventType3";
            ICapturedEvent evt5 = new CapturedEvent();
            evt5.EventName = "eventType3";
            ICapturedEvent evt6 = new CapturedEvent();
            evt6.EventName = "eventType3";

          
            _eventAlgebra.Receive(evt1);
            _eventAlgebra.Receive(evt2);
            _eventAlgebra.Receive(evt3);
            _eventAlgebra.Receive(evt4);
            _eventAlgebra.Receive(evt5);
            // The 10 ms pause is far shorter than the two-second rule, so evt6 still lands inside
            // the window and still has no eventType2 to pair with.
            System.Threading.Thread.Sleep(10);
            _eventAlgebra.Receive(evt6);
          

            //Results we expect to get in order.
            _expectedResults.Add("ComplexEvent");
            // Two complete eventType2 then eventType3 pairs come out as two ComplexEvent results,
            // and the last two eventType3 events have no earlier eventType2 to pair with, so they
            // pass through unchanged.
            _expectedResults.Add("ComplexEvent");
            _expectedResults.Add("eventType3");
            _expectedResults.Add("eventType3");


			//Waiting for the algorithm to process the Seq Event before asserting.
			for(int i = 0; _receivedResults.Count < _expectedResults.Count; i++)
			{
				System.Threading.Thread.Sleep(10);

				// The wait gives up after about 82 sleeps of 10 ms, roughly 0.8 seconds, which is
				// shorter than the rule lifetime.
				if(i > 80)
				{
					break; //if it just goes one we should break out where we are and assert.
				}
			}

			Assert.True(_eventFired, "No events were received");
            Assert.True(_receivedResults.Count == _expectedResults.Count, "Different number of results than expected. We got: " + _receivedResults.Count + "we expected: " + _expectedResults.Count);
            // A result matches when either its ComplexName or its EventName equals the expected
            // string, so combined and plain events are checked alike.
            for(int i =0; i < _expectedResults.Count; i++)
            {
                //Assert that the results are correct.
                if(!(_expectedResults[i] == _receivedResults[i].ComplexName || _expectedResults[i] == _receivedResults[i].EventName))
                {
                    _resultsCorrect = false;
                    break;
                }
            }

            // The message reads items 0 to 2, so it relies on the count assert above having
            // already confirmed four results.
            Assert.True(_resultsCorrect, "The results arent as expected. Event Expirery could cause this, check the life times for your event types. We receieved the following " + _receivedResults.Count + " items:" + 
                _receivedResults[0].EventName + _receivedResults[0].ComplexName + ","
                + _receivedResults[1].EventName + _receivedResults[1].ComplexName + ","
                + _receivedResults[2].EventName + _receivedResults[2].ComplexName);
        }
    }
}
