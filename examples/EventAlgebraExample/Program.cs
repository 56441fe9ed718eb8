using System;
using System.Collections.Generic;
using System.Threading;
using EventAbstractionAPI.RuleEngine;

namespace EventAlgebraExample
{
    /// <summary>
    /// Feeds the event names given on the command line to the event algebra and prints each event
    /// as it expires: two Clicks become a DoubleClick, a KeyDown or a KeyUp becomes a Key.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            EventAlgebra algebra = new EventAlgebra();
            algebra.Register(new SeqEvent(new TimeSpan(0, 0, 0, 2, 0), "DoubleClick", "Click", "Click"));
            algebra.Register(new OrEvent(new TimeSpan(0, 0, 0, 0, 100), "Key", "KeyDown", "KeyUp"));
            algebra.RaiseEvent += delegate(List<ICapturedEvent> expiredEvents)
            {
                foreach (ICapturedEvent evt in expiredEvents)
                    Console.WriteLine(evt.EventName + evt.ComplexName);
            };

            foreach (string name in args)
            {
                CapturedEvent evt = new CapturedEvent();
                evt.EventName = name;
                algebra.Receive(evt);
            }
            // Events come out only while the algebra runs, that is while it still works on the given ones.
            Thread.Sleep(3000);
        }
    }
}
