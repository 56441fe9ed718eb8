namespace EventAbstractionAPI.RuleEngine
{
    /// <summary>
    /// Register each complex event before calling Receive. EventAlgebra overwrites the event's
    /// timestamp on receipt, and RaiseEvent passes expired events in batches, oldest first.
    /// </summary>
    public interface IEventAlgebra
    {
        /// <summary>
        /// Registers a complex event with the rule engine. Every complex event
        /// to be recognized by the engine should be registrered before execution.
        /// </summary>
        /// <param name="complexEvent">A new complex event</param>
        void Register(IComplexEvent complexEvent);

        /// <summary>
        /// Releases an event into the algebra to be processed. The event should adhere to ICapturedEvent.
        /// You should be able to create your own type of event
        /// that adheres to ICapturedEvent to enter into the rule engine.
        /// </summary>
        /// <param name="o">The captured observable that you want processed by the system</param>
        void Receive(ICapturedEvent o);

        /// <summary>
        /// Subscribe to the event returned by the algebra. This event will fire every time a complex 
        /// event expires, notifying you of no longer relevant events.
        /// </summary>
        event Fire RaiseEvent;
    }
}
