/*
 * Passes response bytes to DataParser.ParseDataList for type T. GetData ignores what was parsed
 * and returns empty text.
 */
using VelvoLio.Parser;

namespace VelvoLio.Handlers
{
	public class ResponseHandler
	{
		private static ResponseHandler instance;

		public static ResponseHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ResponseHandler();
				}

				return instance;
			}
		}

		public string GetData<T>(byte[] data)
		{
			DataParser.Instance.ParseDataList<T>(data);
			return "";
		}
	}
}
