using System.Data;

namespace DOCGEN.Generator
{
    /// <summary>
    /// The request's values for one document, resolved to staff and team numbers, before they
    /// are handed on to clsDocData.
    /// </summary>
    public class clsdocgendata
    {
        public DataTable dokumentwerte;
        public string partnernr;
        public string inhaberadresse;
        public string zustelladresse;
        public string dokumenttypnr;
        public string unterschriftLinks;
        public string unterschriftRechts;
        public string verantwortlich;
        public string ersteller;
        public string team;
        public string zustaendigkube;
        public string status;
        public string dokumentdatum;
        public string bezeichnung;
        public bool digitaleunterschrift;
        public bool formularOhneUnterschrift;
        public Erstellungsart erstellungsart;
    }
}
