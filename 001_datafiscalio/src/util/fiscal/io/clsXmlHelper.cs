namespace util.fiscal.io
{
    /// <summary>
    /// XML helper of the library; its callers create it and call no member of it yet.
    /// </summary>
    public class clsXmlHelper
    {
    }
}
