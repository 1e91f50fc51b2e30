/*
 * Deferred event bus. Handlers register per event id, and Enqueue adds one fire entry per current
 * handler to a queue. LateUpdate fires queued entries until about 1/60 s of real time has passed
 * and leaves the rest for later frames. Removal only marks descriptors, and LateUpdate deletes the
 * marked ones after firing. Only ids listed in possibleEventIds get a list: AddHandler and
 * RemoveHandler throw KeyNotFoundException for any other id, while Enqueue quietly ignores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventManager : MonoSingleton<EventManager>
{
    public delegate void EventHandler(string eventId, params object[] args);

    [SerializeField]
    private string[] possibleEventIds;
    
    private class HandlerDescriptor
    {
        public string eventId;
        
        public EventHandler handler;

        public bool willRemove;

        public HandlerDescriptor(string eventId, EventHandler handler)
        {
            this.eventId = eventId;
            this.handler = handler;
            willRemove = false;
        }
    }

    private Dictionary<string, List<HandlerDescriptor>> eventHandlers;

    private Dictionary<string, List<EventHandler>> eventHandlersToRemove;
    
    private class EventFireData
    {
        private HandlerDescriptor handlerDescriptor;

        private object[] args;

        public EventFireData(HandlerDescriptor handlerDescriptor, object[] args)
        {
            this.handlerDescriptor = handlerDescriptor;
            this.args = args;
        }

        public void Fire()
        {
            handlerDescriptor.handler(handlerDescriptor.eventId, args);
        }
    }

    private Queue<EventFireData> fireQueue;

    private void Awake()
    {
        Instance = this;
        eventHandlers = new Dictionary<string, List<HandlerDescriptor>>();
        foreach (string possibleEventId in possibleEventIds)
        {
            eventHandlers.Add(possibleEventId, new List<HandlerDescriptor>());
        }
        fireQueue = new Queue<EventFireData>();
    }
    
    public void AddHandler(string eventId, EventHandler eventHandler)
    {        
        // Adding the same handler twice makes two entries, so it fires twice per event.
        eventHandlers[eventId].Add(new HandlerDescriptor(eventId, eventHandler));
    }
    
    public void RemoveHandler(string eventId, EventHandler eventHandler)
    {
        List<HandlerDescriptor> eventHandlerList = eventHandlers[eventId];
        foreach (HandlerDescriptor handlerDescriptor in eventHandlerList)
        {
            if (handlerDescriptor.handler == eventHandler)
            {
                // Every entry matching the delegate is marked, duplicates included. Entries
                // already queued still fire, because Fire does not check the flag.
                handlerDescriptor.willRemove = true;
            }
        }
    }

    public void Enqueue(string eventId, params object[] args)
    {
        List<HandlerDescriptor> handlerDescriptors;
        if(eventHandlers.TryGetValue(eventId, out handlerDescriptors)) {
            foreach(HandlerDescriptor handlerDescriptor in handlerDescriptors) {
                // Handlers added after this call do not receive this event, and every entry shares
                // the same args array.
                fireQueue.Enqueue(new EventFireData(handlerDescriptor, args));
            }
        }
    }

    /// <remarks>
    /// See running game logic at http://unity3d.com/support/documentation/Components/reasons_for_slow_update.html
    /// </remarks>
    private void LateUpdate()
    {
        // Starting at 10.000 s, firing stops once real time passes about 10.017 s. The check runs
        // before each fire, so one slow handler can run past the budget.
        float timeLimit = Time.realtimeSinceStartup + (1f/60f);
        while (fireQueue.Count > 0 && Time.realtimeSinceStartup < timeLimit)
        {
            EventFireData eventFireData = fireQueue.Dequeue();
            eventFireData.Fire();
        }

        if (eventHandlers.Count > 0)
        {
            foreach (var eventList in eventHandlers)
            {
                List<HandlerDescriptor> eventHandlerList = eventList.Value;
                for (int index = 0; index < eventHandlerList.Count; index++)
                {
                    if (eventHandlerList[index].willRemove)
                    {
                        eventHandlerList.RemoveAt(index);
                        // Steps back after RemoveAt so that the element shifted into this slot is
                        // checked too.
                        --index;
                    }
                }
            }
        }
    }
}
