using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EventAbstractionAPI.RuleEngine;
using Xunit;

namespace EventAbstractionAPI.Tests
{
    public class EventAlgebraTests
    {
        private readonly EventAlgebra _algebra = new EventAlgebra();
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
            lock (seen) Assert.Equal(new[] { "start:KeyDown", "end:Key" }, seen);
        }

        private static string Names(object queue)
        {
            return string.Join(",", ((List<ICapturedEvent>)queue).Select(e => e.EventName + e.ComplexName));
        }
    }
}
