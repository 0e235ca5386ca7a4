/*
 * Holds pending response subscriptions, each keyed by command code and sequence number and
 * carrying a handler, the expected response type and the request packet sent. SubscribeEvent
 * registers one, and DataParser checks this list for a match before parsing a response. Execute
 * calls the matching handler with a GenericDataModel and then removes that subscription, so a
 * handler call that completes normally is not repeated for the same entry. All callers share the
 * lazily created Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelvoLio.Models;
using VelvoLio.Common;

namespace VelvoLio.Parser
{
    public class EventController
    {
        #region Constructor
        static EventController instance = null;
        public static EventController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventController();
                }
                return instance;
            }
        }
        List<EventModel> functionalityList;


        /// <summary>
        /// The list is created empty on first read, and assigning null makes the next read start a
        /// new empty list.
        /// </summary>
        public List<EventModel> FunctionalityEventList
        {
            get
            {
                if (functionalityList == null)
                {
                    functionalityList = new List<EventModel>();
                }
                return functionalityList;
            }
            set
            {
                functionalityList = value;
            }
        }

        #endregion

        #region Events
        public void SubscribeEvent(byte command, byte sequence, EventHandler eventName, Type typeOfResponse, byte[] requestPacket)
        {
            // Matching here uses the sequence only: a new subscription replaces the first entry
            // with the same sequence even if its command differs, and a null handler just removes
            // that entry.
            EventModel existingEvent = FunctionalityEventList.FirstOrDefault(c => c?.Sequence == sequence);
            if (existingEvent != null)
            {
                FunctionalityEventList.Remove(existingEvent);
            }
            if (eventName == null)
            {
                return;
            }
            FunctionalityEventList.Add(new EventModel
            {
                Command = command,
                FunctionalityEvent = eventName,
                Sequence = sequence,
                DataType = typeOfResponse,
                RequestPacket = requestPacket
            });
        }
        public void Execute<T>(byte command, byte sequence, T param, byte[] senderAddress, byte[] response)
        {
            // The first entry matching both command and sequence wins; with no match, the response
            // is dropped.
            EventModel data = FunctionalityEventList.Where(item => item?.Command == command && item?.Sequence == sequence).FirstOrDefault();
            //Excecute the command
            if (data != null)
            {
                GenericDataModel model = new GenericDataModel
                {
                    Response = param,
                    SourceAddress = senderAddress,
                    RequestPacket = YSIPUtility.GetYSIPPacketInfo(data.RequestPacket, response)
                };
                // The handler runs before removal, so if it throws, Unsbscribe is not reached and
                // the entry stays in the list.
                data.FunctionalityEvent(this, model);
                Unsbscribe(data);
            }

        }
        /// <summary>
        /// Unsubscribes the given command or functionality and disposes it.
        /// </summary>
        /// <param name="command"> event to remove</param>
        public void Unsbscribe(EventModel command)
        {
            // Does nothing when the list is empty. Otherwise it removes the entry and disposes it;
            // a null entry skips Dispose.
            if (FunctionalityEventList != null && FunctionalityEventList.Count > 0)
            {
                FunctionalityEventList.Remove(command);
                command?.Dispose();
            }
        }
        public void UnSubcribe(int sequenceNumber)
        {
        }
        #endregion
    }
}
