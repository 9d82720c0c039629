namespace util.fiscal.io
{
    /// <summary>
    /// A named value carried by a clsReturn.
    /// </summary>
    public class clsValue
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public clsValue(string pName, object pValue)
        {
            Name = pName;
            Value = pValue;
        }
    }
}
