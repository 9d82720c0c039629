/*
 * Document subclass adding one free-text Reason string, null until set.
 */
using System;

namespace data.fiscal.io
{
  public class DocCTeDuplicado : Document
  {
    public String Reason { get; set; }
  }
}
