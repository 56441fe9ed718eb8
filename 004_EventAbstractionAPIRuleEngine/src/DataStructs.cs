using System;
using System.Xml;
using System.Collections.Generic;

namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// Receives expired events oldest first, as they were removed from the front of the queue.
    /// </summary>
    public delegate void Fire(List<ICapturedEvent> expiredEvents);

    // If user wants to, she can create her own captured event
    public interface ICapturedEvent
    {
        List<EventArgs> EventArgumentsList { get; set; }
        object Sender { get; set;  }
        string EventName { get; set; }
        DateTime EventTimeStamp { get; set; }
        string ComplexName { get; set; }
    }

    // Complex events provide a rule to specify the semantics of the complex event
    public interface IComplexEvent
    {
        XmlDocument Rule { get; set; }

        /// <summary>
        /// The event key whose lifetime this complex event sets. It is compared with EventName +
        /// ComplexName of captured events.
        /// </summary>
        string FirstParameter
        {
            get;
        }
        TimeSpan TimeOfLife { get; set; }
    }
}
