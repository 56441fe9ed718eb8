/*
 * Drives an EventAlgebra directly. Events go in through Receive, registered complex events combine
 * matching runs in the queue, and expired events reach RaiseEvent. The constructor subscribes to
 * RaiseEvent and collects the names into _expired. Expiry is asynchronous, so tests poll with
 * ExpiredWithin or sleep instead of reading right after Receive. _expired and the handlers' lists
 * are locked because events are received, and handlers called, on more than one thread. The tests
 * cover sequences, either-of events, the lifetime of unregistered events, which lifetime
 * registration keeps, the start and end events, expiry order, concurrent receives and failing
 * runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using EventAbstractionAPI.RuleEngine;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    public class EventAlgebraTests
    {
        private readonly EventAlgebra _algebra = new EventAlgebra();
        /// <summary>
        /// Each entry is EventName followed by ComplexName. Raw events appear under their own name,
        /// such as X, and combined ones under the registered name, such as ABC.
        /// </summary>
        private readonly List<string> _expired = new List<string>();

        public EventAlgebraTests()
        {
            _algebra.RaiseEvent += delegate(List<ICapturedEvent> expiredEvents)
            {
                lock (_expired) _expired.AddRange(expiredEvents.Select(e => e.EventName + e.ComplexName));
            };
        }

        private void Receive(params string[] names)
        {
            foreach (string name in names)
                _algebra.Receive(new CapturedEvent { EventName = name });
        }

        /// <summary>
        /// Polls every 20 ms until at least expectedCount names have arrived or the time is up,
        /// then returns a copy. It never fails on timeout, so the caller's assertion shows what did
        /// arrive. With 0 ms the loop does not run and it returns a snapshot at once.
        /// </summary>
        private List<string> ExpiredWithin(int milliseconds, int expectedCount)
        {
            for (int waited = 0; waited < milliseconds; waited += 20)
            {
                lock (_expired) if (_expired.Count >= expectedCount) break;
                Thread.Sleep(20);
            }
            lock (_expired) return new List<string>(_expired);
        }

        [Fact]
        public void ASequenceOverAnotherSequenceTurnsThreeClicksIntoOneTripleClick()
        {
            // As 005_WindowsApplication registers them: TripleClick first, over DoubleClick.
            _algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 4, 0), "TripleClick", "DoubleClick", "Click"));
            // Three Clicks must yield exactly one expired name, TripleClick: the inner DoubleClick
            // and all three Clicks are consumed, not reported.
            _algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 2, 0), "DoubleClick", "Click", "Click"));
            Receive("Click", "Click", "Click");
            Assert.Equal(new[] { "TripleClick" }, ExpiredWithin(1500, 1));
        }

        [Fact]
        public void ASequenceOfThreeAndAnEitherOfThreeReplaceTheirMatches()
        {
            _algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 0, 100), "ABC", "A", "B", "C"));
            _algebra.Register(new OrEvent(new TimeSpan(0, 0, 0, 0, 100), "Key", "KeyDown", "KeyUp", "KeyPress"));
            Receive("X");
            Thread.Sleep(50);
            Receive("A", "B", "C", "KeyPress", "A", "B", "KeyUp");
            // X came earlier, so it leads. Then A B C becomes ABC and KeyPress becomes Key. The
            // second A and B lack a C and expire as themselves, and KeyUp becomes Key, all in
            // arrival order.
            Assert.Equal(new[] { "X", "ABC", "Key", "A", "B", "Key" }, ExpiredWithin(1500, 6));
        }

        [Fact]
        public void AnUnregisteredEventLivesAHundredMilliseconds()
        {
            Receive("Unknown");
            Assert.Equal(new[] { "Unknown" }, ExpiredWithin(600, 1));
        }

        [Fact]
        public void RegisterKeepsTheLongerLifetimeForOneFirstParameter()
        {
            // Two instances register the same pair, both keyed on A, in opposite orders, so the
            // kept lifetime must not depend on which came last.
            EventAlgebraTests shortLast = this, longLast = new EventAlgebraTests();
            shortLast._algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 2, 0), "Long", "A", "B"));
            shortLast._algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 0, 100), "Short", "A", "C"));
            longLast._algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 0, 100), "Short", "A", "C"));
            longLast._algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 2, 0), "Long", "A", "B"));
            shortLast.Receive("A");
            longLast.Receive("A");
            // A 100 ms lifetime would let A out after the first run; 2 s keep it in.
            Thread.Sleep(700);
            Assert.Empty(shortLast.ExpiredWithin(0, 0));
            Assert.Empty(longLast.ExpiredWithin(0, 0));
        }

        [Fact]
        public void WorkFlowStartAndEndEventsReceiveTheQueueAroundEachRun()
        {
            List<string> seen = new List<string>();
            _algebra.WorkFlowStartEvent += (sender, e) => { lock (seen) seen.Add("start:" + Names(sender)); };
            _algebra.WorkFlowEndEvent += (sender, e) => { lock (seen) seen.Add("end:" + Names(sender)); };
            _algebra.Register(new OrEvent(new TimeSpan(0, 0, 0, 0, 100), "Key", "KeyDown"));
            Receive("KeyDown");
            ExpiredWithin(600, 1);
            // The sender is the queue list: the start handler sees it holding KeyDown before the
            // run, and the end handler sees Key after it.
            lock (seen) Assert.Equal(new[] { "start:KeyDown", "end:Key" }, seen);
        }

        [Fact]
        public void ALiveOlderEventHoldsBackTheNewerExpiredOnes()
        {
            _algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 0, 700), "Long", "A", "B"));
            // K is unregistered and gets the short lifetime, but it is queued behind A.
            Receive("A", "K");
            // K's 100 ms are over after the first runs; A's 700 ms are not.
            Thread.Sleep(500);
            Assert.Empty(ExpiredWithin(0, 0));
            Thread.Sleep(400);
            // Y arrives after both lifetimes are over, and A and K then expire oldest first. The
            // wait stops as soon as two names are in.
            Receive("Y");
            Assert.Equal(new[] { "A", "K" }, ExpiredWithin(1000, 2));
        }

        [Fact]
        public void EventsReceivedOnTwoThreadsAtOnceAllExpireOnce()
        {
            // As 005_WindowsApplication does, the queue is listed at each start.
            _algebra.WorkFlowStartEvent += (sender, e) => System.Diagnostics.Debug.WriteLine(Names(sender));
            // Two threads each send 300 E events 2 ms apart, 600 in all. Exactly 600 E entries
            // must expire, so none is lost or reported twice.
            Thread[] senders = Enumerable.Range(0, 2).Select(t => new Thread(() =>
            {
                // Spread over several runs, so that they also arrive while a run ends.
                for (int i = 0; i < 300; i++) { Receive("E"); Thread.Sleep(2); }
            })).ToArray();
            foreach (Thread sender in senders) sender.Start();
            foreach (Thread sender in senders) sender.Join();
            Thread.Sleep(400);
            Receive("End");
            Assert.Equal(600, ExpiredWithin(3000, 600).Count(name => name == "E"));
        }

        /// <summary>
        /// Rule builds a new workflow Rule document, with an Unknown attribute, on every get; this
        /// is the theory's case that fails validation. The setter ignores values, and TimeOfLife
        /// stays zero unless set.
        /// </summary>
        private class UnreadableRule : IComplexEvent
        {
            public XmlDocument Rule
            {
                get
                {
                    XmlDocument rule = new XmlDocument();
                    rule.LoadXml("<Rule xmlns='http://schemas.microsoft.com/winfx/2006/xaml/workflow' Unknown='x' />");
                    return rule;
                }
                set { }
            }

            public string FirstParameter
            {
                get { return "A"; }
            }

            public TimeSpan TimeOfLife { get; set; }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ARunThatFailsValidationOrTerminatesLeavesTheEngineWorking(bool unreadable)
        {
            // A sequence whose second type is empty matches A at the end of the queue and then
            // takes two events where there is one: the run throws.
            _algebra.Register(unreadable ? (IComplexEvent)new UnreadableRule() : new SeqEvent(new TimeSpan(0, 0, 0, 0, 100), "Broken", "A", ""));
            Receive("A");
            Thread.Sleep(400);
            // A must still expire once B arrives, showing that runs continue after the failed one.
            Receive("B");
            Assert.Contains("A", ExpiredWithin(1000, 1));
        }

        /// <summary>
        /// Start and end handlers here treat the sender as the queue list and show it as
        /// comma-joined names. Any other sender type throws InvalidCastException.
        /// </summary>
        private static string Names(object queue)
        {
            return string.Join(",", ((List<ICapturedEvent>)queue).Select(e => e.EventName + e.ComplexName));
        }
    }
}
