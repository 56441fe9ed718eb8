/*
 * Loads reaction rules from an embedded resource and listens for mouse-down events on the
 * application's first window. It wraps each event and passes it to an event buffer. The buffer
 * later hands events back through RaiseEvent to OnExpiredEvent. There, MouseDown events are
 * checked against the first reaction rule, and the action runs when the rule's sender matches. The
 * constructor needs an existing window.
 */
namespace WindowsApplication
{
    using System;
    using System.IO;
    using System.Timers;
    using System.Reflection;
    using System.Windows;
    using System.Threading;
    using System.Collections.Generic;


    using EventAbstractionAPI.RuleEngine;

    using EventAbstractionAPI.ApplicationObjectModel;


    public class EventLoop
    {
        private ApplicationObjectModel _appObjectModel;

        private R2ML.RuleBase _ruleList;

        private Actions _actions;

        private EventAlgebra _eventBuffer = new EventAlgebra();

        public EventAlgebra EventBuffer
        {
            set { this._eventBuffer = value; }
            get { return _eventBuffer; }
        }

        public EventLoop()
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // If the resource name doesn't match, the stream is null and the StreamReader
            // constructor throws.
            System.IO.Stream stream = executingAssembly.GetManifestResourceStream("WindowsApplication.ReactionRules.r2ml");
            string rules;
            using (StreamReader reader = new StreamReader(stream))
            {
                rules = reader.ReadToEnd();
            }
            
            // Rules must be loaded into the shared factory before its ruleBase is read on the next
            // line.
            R2ML.RuleFactory.Instance.LoadRules(rules);
            _ruleList = R2ML.RuleFactory.Instance.ruleBase;
            _appObjectModel = new ApplicationObjectModel(true);
            _actions = new Actions();

            _eventBuffer.RaiseEvent += new Fire(this.OnExpiredEvent);
            // At least one window must already be open. The handler is added with handledEventsToo
            // set to true, so MouseDown still arrives after a control has marked it handled.
            Window currentForm = Application.Current.Windows[0];
            currentForm.AddHandler(Window.MouseDownEvent, new RoutedEventHandler(this.OnEvent), true);
        }

        public void OnEvent(object sender, EventArgs evt)
        {
            // The type-name checks run before the RoutedEventArgs cast, so excluded argument types
            // are filtered out before any cast happens.
            if ((evt.GetType().Name != "QueryCursorEventArgs") && (evt.GetType().FullName != "System.Windows.Input.KeyboardFocusChangedEventHandler")
                && (evt.GetType().Name != "FindToolTipEventArgs") && (evt.GetType().Name != "KeyboardFocusChangedEventArgs")
                && (((RoutedEventArgs)evt).RoutedEvent.Name != "PreviewGotKeyboardFocus"))
            {
                if ((((RoutedEventArgs)evt).RoutedEvent.Name != "PreviewMouseMove") && (((RoutedEventArgs)evt).RoutedEvent.Name != "MouseMove"))
                {
                    ICapturedEvent icEvent = new CapturedEvent();
                    icEvent.EventArgumentsList.Add(evt);
                    try
                    {
                        // Falls back to the plain routed cast, whose failure reaches the caller.
                        icEvent.EventName = ((System.Windows.Input.InputEventArgs)evt).RoutedEvent.Name;
                    } catch (System.Exception)
                    {
                        icEvent.EventName = ((RoutedEventArgs)evt).RoutedEvent.Name;
                    }
                    // Source is the element that raised the routed event, not the window the
                    // handler is attached to.
                    icEvent.Sender = ((RoutedEventArgs)evt).Source;
                    this._eventBuffer.Receive(icEvent);
                }
            }
        }

        public void OnExpiredEvent(List<ICapturedEvent> expiredEvents)
        {
            foreach (ICapturedEvent e in expiredEvents)
            {
                R2ML.ReactionRule reactionRule;
                // A null ComplexName concatenates as nothing, so an EventName of MouseDown with no
                // ComplexName gives the key MouseDown.
                switch (e.EventName + e.ComplexName)
                {
                    case "MouseDown":
                        // Only the first reaction rule in the loaded set is checked.
                        reactionRule = _ruleList.ruleSet.getReactionRules()[0];
                        string elementName = "";
                        try
                        {
                            FrameworkElement element = (FrameworkElement)e.Sender;
                            // The name is read through the element's dispatcher, which runs the
                            // delegate on its owning thread and waits for it. If anything fails,
                            // such as a sender that isn't a FrameworkElement, elementName stays
                            // empty.
                            element.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(delegate { elementName = element.Name; }));

                        }
                        catch (System.Exception)
                        {

                        }
                        if (_appObjectModel.satisfies(reactionRule.triggeringEvent.messageEventExpression.sender, elementName))
                        {
                            _actions.method1(e);
                        }
                        break;

                }
            }
        }
    }
}
