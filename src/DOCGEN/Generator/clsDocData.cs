using System.Collections.Generic;
using System.Data;

namespace DOCGEN.Generator
{
    /// <summary>
    /// Everything the generator and the document record need for one document. The record
    /// values go to Create_EDOKA_Doc, the rest to Generate_Doc_EDOKA.
    /// </summary>
    public class clsDocData
    {
        // Record
        public string Dokumentid = "";
        public string PartnerNr = "";
        public string DokumenttypNr = "";
        public string Ersteller = "";
        public string Verantwortlich = "";
        public string Zustaendig = "";
        public string Team = "";
        public string Unterschrift_Links = "-1";
        public string Unterschrift_Rechts = "-1";
        public string Status = "";
        public string DokumentDatum = "";
        public string Termin = "";
        public string Bezeichnung = "";
        public int approval1;
        public int approval2;
        public int approved;

        // Template and content
        public string VorlageNr = "";
        public string UseEDOKA_Values = "";
        public DataTable dokumentwerte;
        public Dictionary<string, string> APIValues = new Dictionary<string, string>();
        public Dictionary<string, string> TextToReplace = new Dictionary<string, string>();
        public bool Kopfzeile_generieren;
        public bool PrintLogo;
        public string Form_ohne_Unterschrift = "";
        public string As_Faksimile = "";
        public bool sign;
        public string Result_as_PDF = "";

        // Barcode
        public bool Barcode;
        public string barcode_type = "";
        public string barcode_content = "";
        public string barcode_formatn = "";
        public string barcode_text = "";
        public string barcode_zusatz = "";
        public string barcode_kantenlaenge = "";
        public string barcode_font = "";
        public int barcode_fontsize;
        public string barcode_textposition = "";
        public int barcode_left;
        public int barcode_top;
        public int barcode_width;
        public int barcode_height;
        public int barcode_horizontal;
        public string Zusatz_Font = "";
        public int Zusatz_FontSize;
    }
}
