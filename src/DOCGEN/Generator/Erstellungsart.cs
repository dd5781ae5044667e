namespace DOCGEN.Generator
{
    /// <summary>How the document is produced: as a Word file or as a PDF.</summary>
    public enum Erstellungsart
    {
        an_Windows,
        an_PDF
    }
}
