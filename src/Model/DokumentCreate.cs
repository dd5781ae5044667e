using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// A document package as the caller sends it (JSON): the package options and its documents.
    /// </summary>
    public class DokumentCreate
    {
        public List<APIDokument> Dokumente { get; set; }
        public string Versandstrasse { get; set; }
        public string Versand_Direkt { get; set; }
        public string Versand_Option { get; set; }
        public string Result_OnDoc { get; set; }
        public string Result_Sender { get; set; }
        public string Result_FileType { get; set; }
        public string ConfirmationMail { get; set; }
        public string ConfirmationMailAddress { get; set; }
    }
}
