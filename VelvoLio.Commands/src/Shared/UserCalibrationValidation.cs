/*
 * Returns the float list that Utility.Instance.GetFloatDataList decodes from the frame, untouched,
 * with no length or content check.
 */
using VelvoLio.Common;
using VelvoLio.Interface;
using VelvoLio.Models;
using System;

namespace VelvoLio.Commands.Shared
{
    public class UserCalibrationValidation : IResponseParser
    {
        public object GetGenericData(byte[] data, Type dataType)
        {
            var list = Utility.Instance.GetFloatDataList(data);
            return list;
        }
    }
}
