using System;

namespace VelvoLio.Interface
{
    /// <summary>
    /// Turns the data bytes of a reply into the object its handler receives.
    /// </summary>
    public interface IResponseParser
    {
        object GetGenericData(byte[] data, Type dataType);
    }
}
