/*
 * A plain key and value pair, both strings.
 */
namespace VelvoLio.Models.DatabaseModels
{
    public class DefaultPreference
    {
        public string PreferenceKey { get; set; }
        public string PreferenceValue { get; set; }
    }
}
