/*
 * Adds to Document an event type, sequence number, a date and hour pair and three text fields, all
 * strings.
 */
using System;

namespace data.fiscal.io
{
  public class DocEventCCe : Document
  {
    public String TpEvento { get; set; }

    public String nSeqEvento { get; set; }

    public String EvtDtAut { get; set; }

    public String EvtHrAut { get; set; }

    public String EvtxJust { get; set; }

    public String EvtxMotivo { get; set; }

    public String EvtxObs { get; set; }

  }

}
