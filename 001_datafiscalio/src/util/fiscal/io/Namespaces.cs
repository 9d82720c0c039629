// Namespaces that the library's files import and that hold no type of their own yet.
namespace util.fiscal.io.enums { }
namespace data.fiscal.io.Classes { }
namespace data.fiscal.io.entity { }
namespace data.fiscal.io.enums { }
namespace data.zalsaria.Struct.FindByType { }
