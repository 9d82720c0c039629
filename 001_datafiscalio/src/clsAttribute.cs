/*
 * Declares three marker attributes for classes. Each may be applied more than once and is
 * inherited by subclasses; one carries two flags, one carries a storage type, and
 * ReportClassAttribute carries nothing.
 */
using System;

namespace data.fiscal.io
{
    /****************************************************************************************************/
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class LogClassAttribute : Attribute
    {
        public bool InCaseOfBuffer { get; set; }
        public bool InsertOnlyInLogUser { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class ReportClassAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class StorageClassAttribute : Attribute
    {
        public enStorageType Type { get; set; }
    }
}
