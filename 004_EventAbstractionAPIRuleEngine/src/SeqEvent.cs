using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// SeqEvent builds a rule that recognizes the given event types in sequence.
    /// </summary>
    public class SeqEvent : IComplexEvent
    {
        TimeSpan _timeToLive;
        string _complexEventName;
        string[] _events;

        /// <summary>
        /// Public constructor with the 3 necessary parameters for specifying
        /// a complex event. Create a new object with this constructor to create
        /// a complex event. Must later register with the rule engine.
        /// </summary>
        /// <param name="timeToLive">TimeSpan specifying the TTL for all events of the complex event specified</param>
        /// <param name="complexEvent">A string specifying the name of the complex event</param>
        /// <param name="events">Any number of event types within an array.</param>
        public SeqEvent(TimeSpan timeToLive, string complexEvent, params string[] events)
        {
            _timeToLive = timeToLive;
            _complexEventName = complexEvent;
            _events = events;
        }

        #region IRule Members

        /// <summary>
        /// Rebuilt from the SequenceRule template on every read, so each read returns a new
        /// document.
        /// </summary>
        public XmlDocument Rule
        {
            get
            {
                // Name of the assembly holding the templates
                String assemName = Assembly.GetExecutingAssembly().GetName().Name;

                NVelocityTemplateEngine.Interfaces.INVelocityEngine templateEngine =
                    NVelocityTemplateEngine.NVelocityEngineFactory.CreateNVelocityAssemblyEngine(assemName, "EventAbstractionAPI.RuleEngine", true);

                // Both ComplexEvent and Name carry the complex event name. Types are numbered from
                // 1 in the given order, so "A", "B" give EventType1 = "A" and EventType2 = "B".
                System.Collections.IDictionary values = new System.Collections.Hashtable();

                values.Add("ComplexEvent", _complexEventName);
                values.Add("Name", _complexEventName);
                int i = 1;
                foreach (string str in _events)
                {
                    values.Add("EventType" + i.ToString(), str);
                    i++;
                }

                string result = templateEngine.Process(values, "Resources.SequenceRule.vm");

                // Read the rule into a document
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                // The template output must be well-formed XML, or LoadXml throws.
                doc.LoadXml(result);
            return doc;
            }
            // Assigned values are ignored.
            set
            {
            }
        }

        public TimeSpan TimeOfLife
        {
            get
            {
                return _timeToLive;
            }
            set
            {
                _timeToLive = value;
            }
        }

        public string FirstParameter
        {
            get
            {
                // Register uses this as the lifetime key. With no event types given, this throws
                // IndexOutOfRangeException.
                return _events[0];
            }
        }
        #endregion
    }
}
