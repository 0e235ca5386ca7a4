/*
 * Holds one shared byte counter for request sequence numbers. NextSequence yields 1 through 255
 * and then wraps back to 1, so it never returns 0.
 */
namespace VelvoLio.Handlers
{
	public class SequenceHandler
	{
		private static SequenceHandler instance;
		private byte sequence;

		public static SequenceHandler Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SequenceHandler();
				}

				return instance;
			}
		}

        public byte NextSequence()
		{
			if (sequence == 255)
			{
				sequence = 0;
			}
			return ++sequence;
		}

		public byte CurrentSequence()
		{
			return sequence;
		}

		public void ResetSequence()
		{
			sequence = 0;
		}
    }
}
