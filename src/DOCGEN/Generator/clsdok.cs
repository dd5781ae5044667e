/*
 * Carries one generated document's content with its id, file extension and a message, all four set
 * only through the constructor.
 */
namespace DOCGEN.Generator
{
    /// <summary>A generated document: the file, Base64-encoded, as Save_To_DB stores it.</summary>
    public class clsdok
    {
        public string dokument;
        public string dokumentid;
        public string extension;
        public string meldung;

        /// <summary>
        /// Stores each argument as given, without checks, so a null argument leaves that field
        /// null.
        /// </summary>
        public clsdok(string dokument, string dokumentid, string extension, string meldung)
        {
            this.dokument = dokument;
            this.dokumentid = dokumentid;
            this.extension = extension;
            this.meldung = meldung;
        }
    }
}
