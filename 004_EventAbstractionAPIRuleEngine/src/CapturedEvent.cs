/*
 * Default ICapturedEvent implementation: a plain holder of name, complex name, time stamp,
 * argument list and sender. EventName plus ComplexName forms the key EventAlgebra uses to look up
 * lifetimes.
 */
using System;
using System.Collections.Generic;

namespace EventAbstractionAPI.RuleEngine
{
    public class CapturedEvent : ICapturedEvent
    {
        private string _complexName = "";

        public CapturedEvent()
        {
        }

        /// <summary>
        /// Used by BaseParserWorkflow.InsertComplexEvent to build the merged event, which leaves
        /// EventName empty, so that event's key is the complex name alone.
        /// </summary>
        public CapturedEvent(string complexName)
        {
            _complexName = complexName;
        }

        private string _eventName = "";
        private DateTime _eventTimeStamp = new DateTime();
        private List<EventArgs> _args = new List<EventArgs>();
        private object _sender = new object();

        public List<EventArgs> EventArgumentsList
        {
            get { return _args; }
            set { _args = value; }
        }

        public string EventName
        {
            get { return _eventName; }
            set { _eventName = value; }
        }

        public DateTime EventTimeStamp
        {
            get
            {
                DateTime tempTime = new DateTime();
                // new DateTime() equals DateTime.MinValue, so reading a stamp still at its default
                // throws; EventAlgebra.Receive sets it to DateTime.Now first.
                if (tempTime.CompareTo(_eventTimeStamp) >= 0)
                    throw new Exception("Event Time Stamp Value not specified.");
                else
                    return _eventTimeStamp;
            }
            set
            {
                _eventTimeStamp = value;
            }
        }

        public string ComplexName
        {
            get { return _complexName; }
            set { _complexName = value; }
        }

        public object Sender
        {
            get { return _sender; }
            set { _sender = value; }
        }
    }
}
