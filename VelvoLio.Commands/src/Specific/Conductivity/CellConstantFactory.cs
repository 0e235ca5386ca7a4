/*
 * Converts a response to a float through the shared Utility singleton; if that conversion throws,
 * the catch returns an empty string instead.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using System;

namespace VelvoLio.Commands.Specific.Conductivity
{
    public class CellConstantFactory : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            try
            {
                return Utility.Instance.GetFloatFromBytes(data);
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
