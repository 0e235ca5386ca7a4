using System;
using System.Linq;
using VelvoLio.Models;
using VelvoLio.Interface;

namespace VelvoLio.Parser
{
    /// <summary>
    /// Routes one reply packet to the request that is waiting for its command and sequence number.
    /// </summary>
    public class DataParser
    {
        #region Data Parse

        private static DataParser instance = null;
        public static DataParser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DataParser();
                }
                return instance;
            }
        }

        /// <summary>
        /// This method is to parse the data received from device.
        /// If a subscriber waits for the command and sequence, the parsed data is passed to it.
        /// </summary>
        /// <typeparam name="T"> type of data</typeparam>
        /// <param name="data"> data to be parsed</param>
        public void ParseDataList<T>(byte[] data)
        {
            // Fixed offsets: sequence at 2, sender address at 7–10, device at 12, measurement type
            // at 13 and command at 14. The packet must be at least 15 bytes long.
            byte receivedCommand = data[11];
            byte command = data[14];
            byte sequence = data[2];
            object parsedData = null;
            byte[] senderAddress = new byte[4];
            int deviceID = data[12];
            int measurementType = data[13];

            Array.Copy(data, 7, senderAddress, 0, 4);

            // The Select yields the packet itself, so this only tests whether any subscriber
            // matches. When nobody is waiting, no parser is created.
            if (EventController.Instance.FunctionalityEventList.Where(eventHandler => eventHandler?.Command == command && eventHandler?.Sequence == sequence)
                                                               .Select(eventHandler => data)
                                                               .FirstOrDefault() != null)
            {
                IResponseParser responseParser = CommandParser.Instance.GetCommandParser(command, new int[] { deviceID, measurementType });
                if (responseParser != null)
                {
                    // If no parser exists for the pair, parsedData stays null. Execute still runs,
                    // so the subscriber receives a null Response.
                    parsedData = responseParser.GetGenericData(data, typeof(Object));
                }
                EventController.Instance.Execute<Object>(command, sequence, parsedData, senderAddress, data);
            }
        }

        #endregion
    }
}
