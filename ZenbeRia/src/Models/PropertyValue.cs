namespace ZenbeRia.Models
{
    /// <summary>
    /// One property of a model object, as data maps can name it.
    /// </summary>
    public class PropertyValue
    {
        public string ObjectId { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
    }
}
