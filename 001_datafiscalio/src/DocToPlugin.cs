/*
 * Adds a DocItem list to Document; it stays null until assigned.
 */
using System.Collections.Generic;

namespace data.fiscal.io
{
  public class DocToPlugin : Document
  {
    public List<DocItem> ItemList { get; set; }
  }

}
