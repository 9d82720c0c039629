/*
 * Extends Document with event type and sequence, item and quantity fields, date and hour pairs and
 * a free-text field, all held as strings.
 */
using System;

namespace data.fiscal.io
{
  public class DocEvent790700 : Document
  {
    public String TpEvento { get; set; }

    public String nSeqEvento { get; set; }

    public String nDue { get; set; }

    public String nItem { get; set; }

    public String nItemDue { get; set; }

    public String qItem { get; set; }

    public String dtEmbarque { get; set; }

    public String hrEmbarque { get; set; }

    public String dtAverbacao { get; set; }

    public String hrAverbacao { get; set; }

    public String motAlteracao { get; set; }
  }

}
