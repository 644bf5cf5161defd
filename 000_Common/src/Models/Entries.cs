namespace Common.Models
{
    /// <summary>
    /// An entry of an int-valued list; Value stays null for the inserted "None"/"All" entry.
    /// </summary>
    public class IntEntry : Selectable
    {
        public int? Value { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// An entry of a string-valued list.
    /// </summary>
    public class StringEntry
    {
        public StringEntry()
        {
        }

        public StringEntry(string value, string name)
        {
            Value = value;
            Name = name;
        }

        public string Value { get; set; }

        public string Name { get; set; }
    }
}
