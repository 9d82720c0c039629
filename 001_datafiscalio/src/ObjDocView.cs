/*
 * Carries five string keys as plain settable properties, with no behaviour of its own.
 */
namespace data.fiscal.io
{
    public class ObjDocView
    {
        public string FiliaKey { get; set; }
        public string DocmtKey { get; set; }
        public string EventKey { get; set; }
        public string SequcKey { get; set; }
        public string NItemKey { get; set; }
    }
}
