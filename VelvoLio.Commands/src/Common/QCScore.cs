/*
 * Builds a QCModel only from frames exactly 20 bytes long, taking a four-byte address, two
 * parameter bytes and one score byte; any other length yields null.
 */
using System;
using VelvoLio.Interface;
using VelvoLio.Models.ResponseModels;

namespace VelvoLio.Commands.Common
{
	public class QCScore : IResponseParser
	{
		public object GetGenericData(byte[] data, Type dataType)
		{
			if (data.Length == 20)
			{
				QCModel qcModel = new QCModel();
				qcModel.Address = new byte[] { data[7], data[8], data[9], data[10] };
				qcModel.Parameter = new byte[] { data[12], data[13] };
				qcModel.QCScore = data[17];
				return qcModel;
			}
			return null;
		}
	}
}
