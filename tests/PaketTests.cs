using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DocumentFormat.OpenXml.Packaging;
using DOCGEN.Generator;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>Runs packages through Program.Main against the database that db/setup.sh makes.</summary>
    public class PaketTests
    {
        static readonly string Beispiel = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../beispiel"));
        static readonly string Verbindung = Environment.GetEnvironmentVariable("CONNECTIONSTRING") ?? "Host=localhost;Database=edoka_dms;Username=edoka;Password=edoka";

        static PaketTests()
        {
            Environment.SetEnvironmentVariable("CONNECTIONSTRING", Verbindung);
            Environment.SetEnvironmentVariable("UNTERSCHRIFTENPATH", Beispiel + "/unterschriften/");
        }

        static JObject Paket() => JObject.Parse(File.ReadAllText(Path.Combine(Beispiel, "PAKET.json")));

        static string[] Starten(JObject paket)
        {
            string datei = Path.GetTempFileName();
            File.WriteAllText(datei, paket.ToString());
            TextWriter vorher = Console.Out;
            StringWriter ausgabe = new StringWriter();
            Console.SetOut(ausgabe);
            try
            {
                typeof(clsdok).Assembly.GetType("zz_api_doccreate_demo.Program")
                    .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { datei } });
            }
            finally
            {
                Console.SetOut(vorher);
                File.Delete(datei);
            }
            return ausgabe.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(z => z.TrimEnd('\r')).ToArray();
        }

        static DataRow Record(string sql, string dokumentid = "")
        {
            DatabaseClient db = new DatabaseClient(Verbindung);
            db.add_parameter("@dokumentid", dokumentid);
            db.Get_Tabledata(sql);
            return db.dsdaten.Tables[0].Rows[0];
        }

        static WordprocessingDocument Word(string dokumentid) =>
            WordprocessingDocument.Open(new MemoryStream((byte[])Record("select dokument from dokument where dokumentid=@dokumentid", dokumentid)[0]), false);

        [Fact]
        public void Pruefung_meldet_die_erste_verletzte_Regel_und_erstellt_nichts()
        {
            var faelle = new (Action<JObject, JArray> aendern, string meldung)[]
            {
                ((p, d) => d[0]["PDFDoc"] = "JVBERi0=", "Ein Anhang (PDF-Dokument) kann nicht als erstes Dokument bereit gestellt werden."),
                ((p, d) => d[2]["VorlagenTypID"] = "100", "Vorlagentyp muss bei PDF-Dokumenten '0' sein"),
                ((p, d) => { d.Add(d[1].DeepClone()); d[3]["Partnernr"] = "9999"; }, "Partnernr 9999 ist ungültig"),
                ((p, d) => d[1]["VorlagenTypID"] = "", "Vorlagentyp emptry und PDFDoc empty"),
                ((p, d) => d[1]["VorlagenTypID"] = "999", "Vorlagentyp 999 ist ungültig"),
                ((p, d) => d[1]["TGNrErsteller"] = "", "TGNr-Ersteller  ist ungültig"),
                ((p, d) => d[1]["TGNrUnterschriftRechts"] = "XX1", "TGNr-Unterschriftrechts XX1 ist ungültig"),
                ((p, d) => d[0]["PrintLogo"] = "YES", "Parameter PrintLogo YES ist ungültig"),
                ((p, d) => { d[1]["FaksimileUnterschrift"] = "Yes"; d[1]["TGNrUnterschriftLinks"] = ""; }, "Faksimile Unterschrift benötigt mit den Parameter TGUnterschriftLinks"),
                ((p, d) => { d[1]["FaksimileUnterschrift"] = "Yes"; d[1]["TGNrUnterschriftRechts"] = "EF789"; }, "Image Unterschrift rechts EF789 ist nicht vorhanden"),
                ((p, d) => { p["Versandstrasse"] = "Yes"; d[0]["UnterschriftLinksGeprueft"] = "No"; }, "Versandstrasse mit ungeprüfter, linker Unterschrift ist nicht möglich"),
                ((p, d) => { p["Versandstrasse"] = "Yes"; d[1]["TGNrUnterschriftLinks"] = ""; }, "Vorlagentyp 300 ist nicht für die Versandstrasse konfiguriert"),
                ((p, d) => { p["Versandstrasse"] = "Yes"; d[0]["VorlagenTypID"] = "200"; d.RemoveAt(1); }, "Vorlagentyp 200 kann nicht als erstes Dokument im Paket sein"),
                ((p, d) => p["Versandstrasse"] = "yes", "Parameter Versandstrasse yes ist ungültig"),
                ((p, d) => p["Result_FileType"] = "DOCX", "Parameter Result_Filetype DOCX ist ungültig"),
                ((p, d) => p["Versand_Option"] = "C_POST", "Versandoption  C_POST ist ungültig"),
                ((p, d) => { p["Versandstrasse"] = "Yes"; d.RemoveAt(1); }, "Versandoption fehlt (A_Post, B1_Post, B2_Post"),
                ((p, d) => { p["ConfirmationMail"] = "Yes"; p.Remove("ConfirmationMailAddress"); }, "E-Mailadresse für Confirmation fehlt"),
            };
            object anzahl = Record("select count(*) from dokument")[0];
            foreach (var fall in faelle)
            {
                JObject paket = Paket();
                JArray dokumente = (JArray)paket["Dokumente"];
                fall.aendern(paket, dokumente);
                Assert.Equal(new[] { fall.meldung }, Starten(paket));
            }
            Assert.Equal(anzahl, Record("select count(*) from dokument")[0]);
        }

        [Fact]
        public void Beispiel_erstellt_die_Word_Dokumente_und_meldet_alle_IDs()
        {
            string[] ids = Starten(Paket());

            Assert.Equal(3, ids.Length);
            Assert.Matches("^ATT[A-Z]{19}$", ids[2]);
            DataRow brief = Record("select * from dokument where dokumentid=@dokumentid", ids[0]);
            Assert.Equal(new object[] { 1001L, 100, 1, 2, 2, 10, 1, 2, -1, "13.12.2026", "01.01.1900", "Auftragsbestätigung", 0, 0, 0 },
                brief.ItemArray.Skip(1).Take(15).ToArray());
            using (WordprocessingDocument word = Word(ids[0]))
            {
                string text = word.MainDocumentPart.Document.Body.InnerText;
                foreach (string erwartet in new[] { "Titel: Kundenbrief", "Abteilung: Privatkunden", "Betreff: Ihr Zahlungsauftrag", "Auftrag vom 10.12.2026.", "Anna Beispiel", "Christian Dorn" })
                    Assert.Contains(erwartet, text);
                Assert.Equal("Auftragsbestätigung   Partner 1001   13.12.2026", word.MainDocumentPart.HeaderParts.Single().Header.InnerText);
                Assert.Single(word.MainDocumentPart.ImageParts);
                Assert.Contains("name=\"Logo\"", word.MainDocumentPart.Document.OuterXml);
            }
            // Contract with a font barcode: the document's own ID, at the place the mapping gives.
            using (WordprocessingDocument word = Word(ids[1]))
            {
                string xml = word.MainDocumentPart.Document.OuterXml;
                Assert.DoesNotContain("name=\"Logo\"", xml);
                Assert.Contains("w:w=\"3000\" w:h=\"720\"", xml);
                Assert.Contains("w:x=\"8000\" w:y=\"600\"", xml);
                Assert.Contains("<w:rFonts w:ascii=\"Free 3 of 9\" w:hAnsi=\"Free 3 of 9\" /><w:sz w:val=\"56\" /></w:rPr><w:t xml:space=\"preserve\">*" + ids[1] + "*</w:t>", xml);
                Assert.Contains(" Tresor 7", word.MainDocumentPart.Document.Body.InnerText);
            }
        }

        [Fact]
        public void Felder_ohne_Unterschrift_und_ohne_API_Werte()
        {
            JObject paket = Paket();
            JToken brief = paket["Dokumente"][0];
            brief["OhneUnterschrift"] = "Yes";
            brief["APIValues"] = new JObject();
            brief["TextToReplace"] = new JObject { ["Sehr geehrte"] = "Liebe" };
            paket["Dokumente"] = new JArray(brief);

            string id = Starten(paket).Single();

            Assert.Equal(new object[] { -1, -1 }, Record("select unterschrift_links, unterschrift_rechts from dokument where dokumentid=@dokumentid", id).ItemArray);
            using WordprocessingDocument word = Word(id);
            string text = word.MainDocumentPart.Document.Body.InnerText;
            Assert.Contains("Betreff: Liebe Damen und Herren", text);
            Assert.DoesNotContain("Anna Beispiel", text);
            Assert.DoesNotContain("Christian Dorn", text);
        }

        static JObject Ein_Dokument(string filetype, Action<JToken> aendern)
        {
            JObject paket = Paket();
            paket["Result_FileType"] = filetype;
            aendern(paket["Dokumente"][0]);
            paket["Dokumente"] = new JArray(paket["Dokumente"][0]);
            return paket;
        }

        [Fact]
        public void PDF_wird_gespeichert()
        {
            string id = Starten(Ein_Dokument("PDF", d => { })).Single();

            byte[] datei = (byte[])Record("select dokument from dokument where dokumentid=@dokumentid", id)[0];
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(datei, 0, 4));
        }

        [Fact]
        public void Barcode_Typ_1_traegt_die_Werte_der_Funktion()
        {
            string id = Starten(Ein_Dokument("WORD", d => d["VorlagenTypID"] = "400")).Single();

            using WordprocessingDocument word = Word(id);
            string xml = word.MainDocumentPart.Document.OuterXml;
            Assert.Contains("<w:tag w:val=\"DataMatrix\" />", xml);
            Assert.Contains("w:w=\"1000\" w:h=\"1000\"", xml);
            Assert.Contains("<w:textDirection w:val=\"btLr\" />", xml);
            Assert.Contains("<w:sz w:val=\"100\" /></w:rPr><w:t xml:space=\"preserve\">" + id + "|1001|400</w:t>", xml);
            Assert.Contains("Dok. " + Regex.Replace(id, "(.{4})(?!$)", "$1 ") + " Tresor 7", word.MainDocumentPart.Document.Body.InnerText);
        }

        [Fact]
        public void Faksimile_bleibt_Word_mit_beiden_Unterschriften()
        {
            string id = Starten(Ein_Dokument("PDF", d => d["FaksimileUnterschrift"] = "Yes")).Single();

            Assert.Equal(new object[] { 1, 1, 1 }, Record("select approval1, approval2, approved from dokument where dokumentid=@dokumentid", id).ItemArray);
            using WordprocessingDocument word = Word(id);
            Assert.Equal(2, word.MainDocumentPart.ImageParts.Count(b => b.ContentType == "image/jpeg"));
            string xml = word.MainDocumentPart.Document.OuterXml;
            Assert.True(xml.IndexOf("Unterschrift AB123") < xml.IndexOf("Anna Beispiel"));
            Assert.True(xml.IndexOf("Unterschrift CD456") < xml.IndexOf("Christian Dorn"));
        }
    }
}
