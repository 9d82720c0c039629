/*
 * Declares the same seven event properties, with identical names, as DocEventCCe and DocumentView,
 * all as strings.
 */
using System;

namespace data.fiscal.io
{
  public class DocEventCancel : Document
  {
    // evento
    public String TpEvento { get; set; }

    public String nSeqEvento { get; set; }

    public String EvtDtAut { get; set; }

    public String EvtHrAut { get; set; }

    public String EvtxJust { get; set; }

    public String EvtxMotivo { get; set; }

    public String EvtxObs { get; set; }
  }

}
