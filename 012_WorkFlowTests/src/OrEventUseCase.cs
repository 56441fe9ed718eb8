/*
 * Drives an event algebra with one OR rule over "eventType2" and "eventType3", feeds it six named
 * captured events, and checks what it raises. The constructor subscribes EventAlgebra_RaiseEvent,
 * which appends each raised batch to _receivedResults in arrival order. Test1 then polls until
 * that list is as long as the expected list, or about one second passes, and compares the two
 * lists position by position. A received event matches when either its ComplexName or its
 * EventName equals the expected string.
 */
using System;
using EventAbstractionAPI.RuleEngine;
using System.Collections.Generic;
using Xunit;

namespace WorkFlowTests
{
    public class OrEventUseCase
    {
        
		/// <summary>
		/// Holds the names in the order they should be raised. It is filled only after all events
		/// are sent, so the polling loop must run after it is filled, or its count of zero would
		/// end the wait at once.
		/// </summary>
		private List<string> _expectedResults = new List<string>();
		private List<ICapturedEvent> _receivedResults = new List<ICapturedEvent>();
		private bool _eventFired = false; //bool to track if an event was eventually fired.
		private bool _resultsCorrect = true; //bool to track if the results are as expected.
		private IEventAlgebra _eventAlgebra = new EventAbstractionAPI.RuleEngine.EventAlgebra();
        public OrEventUseCase()
		{

			//We get notified on every Or Event raise. This sets the received results.
			_eventAlgebra.RaiseEvent += new Fire(EventAlgebra_RaiseEvent);  
            

        }
        private void EventAlgebra_RaiseEvent(List<ICapturedEvent> expiredEvents)
        {
            Console.WriteLine("The Output:");
            foreach(ICapturedEvent evt in expiredEvents)
            {
                Console.WriteLine(":" + evt.EventName + evt.ComplexName);
            }
           
      
            _eventFired = true;
            // Batches are appended as they arrive, so the index-by-index check in Test1 depends on
            // the order of the raises as well as on their content.
            _receivedResults.AddRange(expiredEvents);

        }


        [Fact]
        public void Test1()
        {
            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, giving a
            // 100 ms lifetime that matches the 100 ms sleep before evt6 is sent.
            _eventAlgebra.Register(new OrEvent(new TimeSpan(0,0,0,0,100), "ComplexEvent1", "eventType2", "eventType3"));

            ICapturedEvent evt1 = new CapturedEvent();
            evt1.EventName = "eventType1";
            ICapturedEvent evt2 = new CapturedEvent();
            evt2.EventName = "eventType2";
            ICapturedEvent evt3 = new CapturedEvent();
            evt3.EventName ="eventType3";
            ICapturedEvent evt4 = new CapturedEvent();
            evt4.EventName = "eventType4";
            ICapturedEvent evt5 = new CapturedEvent();
            evt5.EventName = "eventType5";
            ICapturedEvent evt6 = new CapturedEvent();
            evt6.EventName = "eventType6";

          
            _eventAlgebra.Receive(evt1);
            _eventAlgebra.Receive(evt2);
            _eventAlgebra.Receive(evt3);
            _eventAlgebra.Receive(evt4);
            _eventAlgebra.Receive(evt5);
            System.Threading.Thread.Sleep(100);
            _eventAlgebra.Receive(evt6);
          

            //Results we expect to get in order.
            _expectedResults.Add("eventType1");
            // The two ComplexEvent1 entries take the places of eventType2 and eventType3, while
            // the other names are expected back unchanged.
            _expectedResults.Add("ComplexEvent1");
            _expectedResults.Add("ComplexEvent1");
            _expectedResults.Add("eventType4");
            _expectedResults.Add("eventType5");
            _expectedResults.Add("eventType6");



            //Waiting for the algorithm to process the Or Event before asserting.
            for(int i = 0; _receivedResults.Count < _expectedResults.Count; i++)
            {
                System.Threading.Thread.Sleep(100);

                // With i starting at 0 and the loop breaking once i passes 8, it sleeps at most
                // ten times, about 1000 ms in all.
                if(i > 8)
                {
                    break; //if it just goes one we should break out where we are and assert.
                }
            }

            Assert.True(_eventFired, "No events were received");
            Assert.True(_receivedResults.Count == _expectedResults.Count, "Different number of results than expected. We got: " + _receivedResults.Count + "we expected: " + _expectedResults.Count);
            for(int i =0; i < _expectedResults.Count; i++)
            {
                //Assert that the results are correct.
                if(!(_expectedResults[i] == _receivedResults[i].ComplexName || _expectedResults[i] == _receivedResults[i].EventName))
                {
                    _resultsCorrect = false;
                    break;
                }
            }

            Assert.True(_resultsCorrect, "The results arent as expected. Event Expirery could cause this, check the life times for your event types. We receieved the following " + _receivedResults.Count + " items:" + 
                _receivedResults[0].EventName + _receivedResults[0].ComplexName + ","
                + _receivedResults[1].EventName + _receivedResults[1].ComplexName + ","
                + _receivedResults[2].EventName + _receivedResults[2].ComplexName);

          
        }
    }
}
