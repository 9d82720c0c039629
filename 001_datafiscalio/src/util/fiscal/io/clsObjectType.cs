namespace util.fiscal.io
{
    /// <summary>
    /// A name with a value: a SQL parameter (Name, Object) or an item of a pick list (Value, Name).
    /// </summary>
    public class clsObjectType
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public object Object { get; set; }
    }
}
