/*
 * Extends Document with the seven event properties DocEventCancel declares, so one object carries
 * document and event columns together.
 */
using System;

namespace data.fiscal.io
{
  public class DocumentView : Document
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
