/*
 * Returns the integer list Utility.GetIntegerDataList builds from the whole response, unlike the
 * float-list parsers beside it.
 */
using VelvoLio.Interface;
using VelvoLio.Common;
using System;

namespace VelvoLio.Commands.Specific.OpticalDissolvedOxygen
{
    class RawCoefficients : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            return Utility.Instance.GetIntegerDataList(data);
        }
    }
}
