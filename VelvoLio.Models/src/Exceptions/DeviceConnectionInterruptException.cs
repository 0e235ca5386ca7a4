/*
 * Exception type for an interrupted device connection, built with or without a message.
 */
using System;

namespace VelvoLio.Models.Exceptions
{
    public class DeviceConnectionInterruptException : Exception
    {
        public DeviceConnectionInterruptException()
        {
        }

        public DeviceConnectionInterruptException(string message) : base(message)
        {
        }
    }
}
