/*
 * Pair of Name and Value strings, both set by the constructor and both still writable;
 * DayModel.Values holds these pairs.
 */
namespace ZalteDor.Models
{
    public class KeyValueModel
    {
        public KeyValueModel(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
