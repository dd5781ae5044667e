using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// One document of a package: a template document (VorlagenTypID) or an attachment (PDFDoc).
    /// </summary>
    public class APIDokument
    {
        public string DokumentID { get; set; }
        public string PDFDoc { get; set; }
        public string Partnernr { get; set; }
        public string VorlagenTypID { get; set; }
        public string TGNrErsteller { get; set; }
        public string TGNrVerantwortlich { get; set; }
        public string TGNrUnterschriftLinks { get; set; }
        public string TGNrUnterschriftRechts { get; set; }
        public string UnterschriftLinksGeprueft { get; set; }
        public string UnterschriftRechtsGeprueft { get; set; }
        public string FaksimileUnterschrift { get; set; }
        public string OhneUnterschrift { get; set; }
        public string PrintLogo { get; set; }
        public string Dokumentdatum { get; set; }
        public string Bezeichnung { get; set; }
        /// <summary>Field (bookmark) name → value.</summary>
        public Dictionary<string, string> APIValues { get; set; } = new Dictionary<string, string>();
        /// <summary>Text in the template → its replacement.</summary>
        public Dictionary<string, string> TextToReplace { get; set; } = new Dictionary<string, string>();
    }
}
