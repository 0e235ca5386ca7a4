using System;
using System.Linq;
using VelvoLio.Common;
using VelvoLio.Interface;

namespace VelvoLio.Commands.Common
{
	/// <summary>
	/// Disable environmental stimulus.
	/// </summary>
	public class DisableEnvironmentalStimulus : IResponseParser
	{
		/// <summary>
		/// Gets the generic data.
		/// </summary>
		/// <returns>The generic data.</returns>
		/// <param name="data">Data.</param>
		public object GetGenericData(byte[] data, Type dataType)
		{
			int intLen = Utility.Instance.GetDataLength(data);
			var dataArr = data.Skip(17).Take(intLen).ToArray();
			// Any nonzero first payload byte counts as disabled; an empty payload throws.
			bool isDisabled = dataArr[0] != 0;
			return isDisabled;
		}
	}
}
