/*
 * Captures Button clicks raised in the application's first window and feeds them into an event
 * algebra buffer. The buffer recognises DoubleClick and TripleClick sequences, each with its own
 * time span. When a TripleClick composite expires out of the buffer, the first reaction rule
 * loaded from an embedded R2ML resource is checked against the name of the clicked element. If the
 * rule is satisfied, an action resizes button1. The window also logs the buffer's workflow start
 * and end lists to the debug output.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using R2ML;
using EventAbstractionAPI.RuleEngine;
using EventAbstractionAPI.ApplicationObjectModel;
namespace WindowsApplication
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
            EventLoop loop = new EventLoop();
            loop.EventBuffer.WorkFlowStartEvent +=new EventHandler(EventBuffer_WorkFlowStartEvent);
            loop.EventBuffer.WorkFlowEndEvent += new EventHandler(EventBuffer_WorkFlowEndEvent);

            // TripleClick is DoubleClick followed by Click within a 4 second span, and DoubleClick
            // is two Clicks within 2 seconds. The component names must match the names OnEvent
            // assigns, such as Click for Button.ClickEvent.
            loop.EventBuffer.Register(new SeqEvent(new TimeSpan(0, 0, 0, 4, 0), "TripleClick", new string[] { "DoubleClick", "Click" }));//registracija na composite eventov
            loop.EventBuffer.Register(new SeqEvent(new TimeSpan(0, 0, 0, 2, 0), "DoubleClick", new string[] { "Click", "Click" }));//(budu se registrirali na buffer u eventloopu
       
        }

        private void EventBuffer_WorkFlowEndEvent(object sender, EventArgs e)
        {
            // sender carries the buffer's event list, not a UI object. Every item must be a
            // CapturedEvent, or the foreach cast throws.
            List<ICapturedEvent> list = (List<ICapturedEvent>)sender;
            Debug.WriteLine("-----------End------------");
            foreach (CapturedEvent evt in list)
                Debug.WriteLine(evt.ComplexName + evt.EventName);
            Debug.WriteLine("--------------------------");
        }

        private void EventBuffer_WorkFlowStartEvent(object sender, EventArgs e)
        {
            // Same contract as the end handler: sender is the event list, and each item must be a
            // CapturedEvent.
            List<ICapturedEvent> list = (List<ICapturedEvent>)sender;
            Debug.WriteLine("-----------Start----------");
            foreach (CapturedEvent evt in list)
                Debug.WriteLine(evt.ComplexName + evt.EventName);
            Debug.WriteLine("--------------------------");
        }
    }

    public class Actions
    {
        /// <summary>
        /// Each Actions instance builds its own object model, separate from the one held by
        /// EventLoop.
        /// </summary>
        ApplicationObjectModel AOM = new ApplicationObjectModel(true);
        public void method1(ICapturedEvent evt)//ovde mogu da se pojave niza parametara
        {
            // evt is ignored; the element whose Name is button1 is located by xpath and its Height
            // property is set to 100.
            AOM.Execute("xpath://*[@Name='button1']", ApplicationObjectModel.CallType.Property, "Height", new object[] { 100 });
        }
    }

    public class EventLoop
    {
        ApplicationObjectModel _appObjectModel;
        RuleBase _ruleList;
        Actions _actions;

        private EventAlgebra _eventBuffer = new EventAlgebra();
        public EventLoop()
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null if ReactionRules.r2ml is not embedded under
            // this name, and the StreamReader constructor then throws ArgumentNullException.
            Stream stream = assem.GetManifestResourceStream("WindowsApplication.ReactionRules.r2ml");
            String text;
            using (StreamReader reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            // Rules are parsed into the RuleFactory singleton, and _ruleList reads its ruleBase
            // afterwards, so this call must come first.
            RuleFactory.Instance.LoadRules(text);
            _ruleList = R2ML.RuleFactory.Instance.ruleBase;

            #region app object model naredba za cekiranje da li nekoj objekat zadovoljava zadatoi kontranti
            _appObjectModel = new ApplicationObjectModel(true);
            #endregion 

            _actions = new Actions();
            // Events that expire out of the buffer are delivered to OnExpiredEvent.
            _eventBuffer.RaiseEvent += new Fire(OnExpiredEvent);
            //Ova e globalna pretplata kako World I se desuvaat eventi xD povik od EventAbstractionAPI preku EventBuffer.Receive
            Window win = Application.Current.Windows[0];
            // Passing true makes Click events that were already marked handled still reach
            // OnEvent. Through this subscription OnEvent only ever sees Button.ClickEvent.
            win.AddHandler(Button.ClickEvent, new RoutedEventHandler(OnEvent), true);

        }

        public void OnEvent(object sender, System.EventArgs evt)
        {
            if (evt.GetType().Name != "QueryCursorEventArgs" && evt.GetType().FullName != "System.Windows.Input.KeyboardFocusChangedEventHandler" &&
                  evt.GetType().Name != "FindToolTipEventArgs" && evt.GetType().Name != "KeyboardFocusChangedEventArgs" &&
                ((RoutedEventArgs)evt).RoutedEvent.Name != "PreviewGotKeyboardFocus")
            {
                if (((RoutedEventArgs)evt).RoutedEvent.Name != "PreviewMouseMove" && ((RoutedEventArgs)evt).RoutedEvent.Name != "MouseMove")
                {
                    CapturedEvent oneEvent = new CapturedEvent();
                    oneEvent.EventArgumentsList.Add(evt);

                    try
                    {
                        // Click arguments are plain RoutedEventArgs, so this cast throws and the
                        // catch reads the same RoutedEvent.Name instead.
                        oneEvent.EventName = ((InputEventArgs)evt).RoutedEvent.Name;
                    }
                    catch (Exception)
                    {
                        oneEvent.EventName = ((RoutedEventArgs)evt).RoutedEvent.Name;
                    }

                    oneEvent.Sender = sender;
                    // The buffer matches the event against the registered sequences.
                    _eventBuffer.Receive(oneEvent);
                }
            }


        }
        
        /// <summary>
        /// Replacing the buffer drops the OnExpiredEvent subscription made in the constructor and
        /// any handlers Window1 attached to the old instance.
        /// </summary>
        public EventAlgebra EventBuffer
        {
            get
            {
                return _eventBuffer;
            }
            set
            {
                _eventBuffer = value;
            }
        }
        public void OnExpiredEvent(List<ICapturedEvent> expiredEvents)
        {
            foreach (ICapturedEvent evt in expiredEvents)
            {

                // Only a concatenation equal to TripleClick triggers a reaction; every other
                // expired event is ignored.
                switch (evt.EventName + evt.ComplexName)
                {
                    case "TripleClick":
                        {

                            // Only the first reaction rule is consulted, and indexing throws if
                            // none were loaded.
                            ReactionRule rule = _ruleList.ruleSet.getReactionRules()[0];
                            string elementName = "";
                            try
                            {
                                FrameworkElement element =
                                    (FrameworkElement)((RoutedEventArgs)evt.
                                    EventArgumentsList[0]).OriginalSource;
                                // Name is read through the element's Dispatcher because this
                                // callback may run off the UI thread. Any failure leaves
                                // elementName empty.
                                element.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new ThreadStart(delegate { elementName = element.Name; }));
                            }
                            catch (Exception)
                            {
                            }
                            // The rule's triggering sender expression is compared with the element
                            // name, and method1 runs only when it is satisfied.
                            if (_appObjectModel.satisfies(rule.triggeringEvent.messageEventExpression.sender
                                , elementName))
                            {
                                _actions.method1(evt);
                            }
                        }
                        break;
                }
            }    
        }


   
    }//eventLoop
}
