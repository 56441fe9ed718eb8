using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// Complex event for the either-of pattern over the given event types. Its rule XML comes from
    /// the OrRule template.
    /// </summary>
    public class OrEvent : IComplexEvent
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
        public OrEvent(TimeSpan timeToLive, string complexEvent, params string[] events)
        {
            _timeToLive = timeToLive;
            _complexEventName = complexEvent;
            _events = events;
        }

        #region IRule Members

        /// <summary>
        /// Gets a rule set built from the rule template
        /// </summary>
        /// <returns>A XmlDocument object containing a rule definition</returns>
        public XmlDocument Rule
        {
            get
            {
                // Name of the assembly holding the templates
                String assemName = Assembly.GetExecutingAssembly().GetName().Name;

                NVelocityTemplateEngine.Interfaces.INVelocityEngine templateEngine =
                    NVelocityTemplateEngine.NVelocityEngineFactory.CreateNVelocityAssemblyEngine(assemName, "EventAbstractionAPI.RuleEngine", true);

                // Both ComplexEvent and Name carry the complex event name. Event types are
                // numbered from 1, so events "A", "B" give EventType1 = "A" and EventType2 = "B".
                System.Collections.IDictionary values = new System.Collections.Hashtable();

                values.Add("ComplexEvent", _complexEventName);
                values.Add("Name", _complexEventName);
                int i = 1;
                foreach (string str in _events)
                {
                    values.Add("EventType" + i.ToString(), str);
                    i++;
                }

                // The template output must be well-formed XML, or LoadXml throws.
                string result = templateEngine.Process(values, "Resources.OrRule.vm");

                // Read the rule into a document
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(result);
                return doc;

            }
            set
            {
                // Setting the rule always throws; the rule is only ever built from the template.
                throw new Exception("The method or operation is not implemented.");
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
