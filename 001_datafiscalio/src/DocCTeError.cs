/*
 * Adds a Reason string to Document; it stays null until assigned.
 */
using System;

namespace data.fiscal.io
{
  public class DocCTeError : Document
  {
    public String Reason { get; set; }
  }
}
