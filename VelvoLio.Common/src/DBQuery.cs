/*
 * Holds SELECT format strings meant for string.Format, with columns in {0}, the table in {1} and
 * conditions or values in {2} and {3}.
 */
namespace VelvoLio.Common
{
    public class DBQuery
    {
        public const string SELECT_QUERY = "Select {0} From {1}";
        public const string SELECT_WHERE_SINGLE_QUERY = "Select {0} From {1} where {2} == {3}";
        public const string SELECT_WHERE_IN_QUERY = "Select {0} From {1} where {2} in ({3})";
        public const string SELECT_WHERE_MULTIPLE_QUERY = "Select {0} From {1} where {2}";
    }
}
