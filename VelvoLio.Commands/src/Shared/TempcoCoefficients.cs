/*
 * Returns Utility's unrounded float list for the whole frame, unlike the parsers here that call
 * GetFloatDataList.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using System;

namespace VelvoLio.Commands.Shared
{
    public class TempcoCoefficients : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var list = Utility.Instance.GetFloatDataListUnRounded(data);
            return list;
        }
    }
}
