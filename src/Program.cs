/*
 * Reads a JSON package description, checks every document and the package-level flags against
 * fixed value sets and database lookups, and then creates the documents. Main deserializes the
 * file into a DokumentCreate and passes it by reference to CreatePaket_Verify. That method returns
 * an empty string on success or the first error message, and it may rewrite empty signature TGNr
 * fields to "-1". After a successful check, each attachment carrying PDFDoc gets a random "ATT"
 * ID, and every other document goes through create_paketdoc, which reads template and barcode
 * settings, creates the record, generates the document and stores it. ParamCheck is the shared
 * validator, and each call builds its own DatabaseClient from the static connection string.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using Newtonsoft.Json;
using Model;
using DOCGEN.Generator;

namespace zz_api_doccreate_demo
{
    class Program
    {
        /// <summary>
        /// Taken from the CONNECTIONSTRING environment variable, with a built-in fallback.
        /// ParamCheck and create_paketdoc construct every DatabaseClient from this value.
        /// </summary>
        static string connectionstring = Environment.GetEnvironmentVariable("CONNECTIONSTRING") ?? "data source=dbserver.example\\sqlinstance;initial catalog=edoka_dms;packet size=4096;user id=sa;password=<password>";
        /// <summary>
        /// Folder with the signature images. Filenames are built by plain concatenation as folder +
        /// TGNr + ".jpg", so the value must end with a path separator; for example, TGNr "ab12" is
        /// looked up as folder + "ab12.jpg".
        /// </summary>
        static string unterschriftenpath = Environment.GetEnvironmentVariable("UNTERSCHRIFTENPATH") ?? @"E:\Software-Projekte\OnDoc\Unterschriften\";

        /// <summary>
        /// Shared by all RandomString calls, so consecutive attachment IDs come from one sequence.
        /// </summary>
        private static readonly Random _random = new Random();


        /// <summary>
        /// The first argument is the JSON path; without arguments a fixed default path is read.
        /// Validation runs over the whole package before anything is created, so a rejected package
        /// only prints the error message and creates no document.
        /// </summary>
        static void Main(string[] args)
        {
            string json = File.ReadAllText(args.Length > 0 ? args[0] : @"E:\Software-Projekte\OnDoc\APIJson\PAKET.json");

            DokumentCreate paket = new DokumentCreate();

            // The empty instance built above is replaced by the deserialized object, so only the
            // JSON content counts.
            paket = JsonConvert.DeserializeObject<DokumentCreate>(json);
            string msg = "";

            // paket is passed by ref because verification writes "-1" into empty signature TGNr
            // fields of template documents, and create_paketdoc later reads those changed values.
            msg = CreatePaket_Verify(ref paket);

            if (msg != "")
            {
                Console.WriteLine(msg);
                return;
            }

            // IDs are assigned in document order; verification has already rejected a PDF
            // attachment in first position.
            foreach (APIDokument dokument in paket.Dokumente)
            {
                if (dokument.PDFDoc != "" && dokument.PDFDoc != null)
                { 
                    // Attachments are not generated; they only get "ATT" plus 19 random uppercase
                    // letters, 22 characters in all, for example "ATTQWERTYUIOPASDFGHJKL".
                    dokument.DokumentID = "ATT" + RandomString(19, false);
                    continue;
                }
                // The empty key reaches the DocGenerator_from_EDOKA constructor unchanged.
                dokument.DokumentID = create_paketdoc(dokument, paket, "");
            }

            // IDs are printed only after every document is processed, so an exception thrown in
            // create_paketdoc ends the program before any ID is written.
            foreach (APIDokument dokument in paket.Dokumente)
                Console.WriteLine(dokument.DokumentID);
        }

        /// <summary>
        /// Returns "" when the package passes, otherwise the message of the first failed check.
        /// Documents are checked one by one in order, then the package-level parameters. Any
        /// exception, for example from ToString or ToUpper on a null property, is caught and its
        /// message returned, so Main handles it like a failed check.
        /// </summary>
        private static string CreatePaket_Verify(ref DokumentCreate paket)
        {
            try
            {
                // 1-based position of the current document, used by the rules that apply only to
                // the first document.
                int docnr = 0;
                foreach (APIDokument dokument in paket.Dokumente)
                {
                    docnr++;
                    // A document carrying PDFDoc only gets the partner and template-type checks;
                    // the loop goes on with the next document.
                    if (dokument.PDFDoc != null && dokument.PDFDoc.Length > 0)
                    {
                        if(docnr == 1)
                        {
                            return "Ein Anhang (PDF-Dokument) kann nicht als erstes Dokument bereit gestellt werden.";
                        }

                        if (!ParamCheck("partnernr", dokument.Partnernr.ToString()))
                        {
                            return "Partnernr " + dokument.Partnernr + " ist ungültig";
                        }

                        // Attachments must have the template type "0" exactly; an empty value is
                        // rejected too.
                        if (dokument.VorlagenTypID != "0")
                        {
                            return "Vorlagentyp muss bei PDF-Dokumenten '0' sein";
                        }
                        continue;
                    }
                    
                    // Template documents are checked in a fixed order (partner, template type,
                    // people, then yes/no flags), so the message names the first bad field.
                    if (!ParamCheck("partnernr", dokument.Partnernr.ToString()))
                    {
                        return "Partnernr " + dokument.Partnernr + " ist ungültig";
                    }
                    
                    // Attachments have already continued above, so PDFDoc is empty here and any
                    // empty template type fails with this message before the numeric check.
                    if (dokument.VorlagenTypID == "" && string.IsNullOrEmpty(dokument.PDFDoc))
                    {
                        return "Vorlagentyp emptry und PDFDoc empty";
                    }

                    // "dokumenttyp" requires a number that exists in the dokumenttyp table.
                    if (!ParamCheck("dokumenttyp", dokument.VorlagenTypID))
                    {
                        return "Vorlagentyp " + dokument.VorlagenTypID + " ist ungültig";
                    }

                    // The creator is checked with "tgcreator", which rejects an empty value; the
                    // responsible person and both signers use "tgnr", where an empty value passes.
                    if (!ParamCheck("tgcreator", dokument.TGNrErsteller))
                    {
                        return "TGNr-Ersteller " + dokument.TGNrErsteller + " ist ungültig";
                    }

                    if (!ParamCheck("tgnr", dokument.TGNrVerantwortlich))
                    {
                        return "TGNr-Verantwortlich " + dokument.TGNrVerantwortlich + " ist ungültig";
                    }

                    if (!ParamCheck("tgnr", dokument.TGNrUnterschriftLinks))
                    {
                        return "TGNr-Unterschriftlinks " + dokument.TGNrUnterschriftLinks + " ist ungültig";
                    }

                    if (!ParamCheck("tgnr", dokument.TGNrUnterschriftRechts))
                    {
                        return "TGNr-Unterschriftrechts " + dokument.TGNrUnterschriftRechts + " ist ungültig";
                    }

                    // Yes/no flags accept only "Yes", "No" or "" with exact case, so "yes" fails
                    // here even though some later comparisons use ToUpper.
                    if (!ParamCheck("yesno", dokument.FaksimileUnterschrift))
                    {
                        return "Parameter Faxsimile  " + dokument.FaksimileUnterschrift + " ist ungültig";
                    }

                    if (!ParamCheck("yesno", dokument.OhneUnterschrift))
                    {
                        return "Parameter Form ohne Unterschrift " + dokument.OhneUnterschrift + " ist ungültig";
                    }

                    if (!ParamCheck("yesno", dokument.PrintLogo))
                    {
                        return "Parameter PrintLogo " + dokument.PrintLogo + " ist ungültig";
                    }

                    if (!ParamCheck("yesno", dokument.UnterschriftLinksGeprueft))
                    {
                        return "Parameter UnterschriftLinksGeprueft" + dokument.UnterschriftLinksGeprueft + " ist ungültig";
                    }

                    if (!ParamCheck("yesno", dokument.UnterschriftRechtsGeprueft))
                    {
                        return "Parameter UnterschriftRechtsGeprueft" + dokument.UnterschriftRechtsGeprueft + " ist ungültig";
                    }

                    // Empty signature TGNr values become "-1", the value the following checks
                    // treat as no signer. The change stays in paket and is what create_paketdoc
                    // later receives.
                    if (dokument.TGNrUnterschriftLinks == "")
                        dokument.TGNrUnterschriftLinks = "-1";
                    if (dokument.TGNrUnterschriftRechts == "")
                        dokument.TGNrUnterschriftRechts = "-1";

                    // Faksimile requires a left signer, and its image file must exist. A right
                    // signer is optional, but when one is set, its image must exist as well.
                    if (dokument.FaksimileUnterschrift.ToUpper() == "YES")
                    {
                        if (dokument.TGNrUnterschriftLinks == "-1")
                        {
                            return "Faksimile Unterschrift benötigt mit den Parameter TGUnterschriftLinks";
                        }

                        if (dokument.TGNrUnterschriftLinks != "")
                        {
                            string filename = unterschriftenpath + dokument.TGNrUnterschriftLinks + ".jpg";
                            if (System.IO.File.Exists(filename) == false)
                            {
                                return "Image Unterschrift links " + dokument.TGNrUnterschriftLinks + " ist nicht vorhanden";
                            }

                        }

                        if (dokument.TGNrUnterschriftRechts != "-1")
                        {
                            string filename = unterschriftenpath + dokument.TGNrUnterschriftRechts + ".jpg";
                            if (System.IO.File.Exists(filename) == false)
                            {
                                return "Image Unterschrift rechts " + dokument.TGNrUnterschriftRechts + " ist nicht vorhanden";
                            }

                        }
                    }

                    // These rules apply only when the package value is exactly "Yes". The package
                    // value itself is validated after the loop, so "yes" skips these rules here
                    // and then fails the yes/no check below.
                    if (paket.Versandstrasse == "Yes")
                    {
                        // Every signer set on this path must be marked as checked with "Yes".
                        if (dokument.TGNrUnterschriftLinks != "" && dokument.TGNrUnterschriftLinks != "-1")
                        {
                            if (dokument.UnterschriftLinksGeprueft != "Yes")
                            {
                                return "Versandstrasse mit ungeprüfter, linker Unterschrift ist nicht möglich";
                            }
                        }

                        if (dokument.TGNrUnterschriftRechts != "" && dokument.TGNrUnterschriftRechts != "-1")
                        {
                            if (dokument.UnterschriftRechtsGeprueft != "Yes")
                            {
                                return "Versandstrasse mit ungeprüfter, rechter Unterschrift ist nicht möglich";
                            }
                        }

                        // Reads versandstrasse_moeglich for the template type; 0 rejects the
                        // document, and a missing type makes ParamCheck return false.
                        if (!ParamCheck("doktypversandstrasse", dokument.VorlagenTypID))
                        {
                            return "Vorlagentyp " + dokument.VorlagenTypID + " ist nicht für die Versandstrasse konfiguriert";
                        }

                        // The first document must also have a nonzero versandstrasse_firstdoc for
                        // its template type.
                        if (docnr == 1)
                        {
                            if (!ParamCheck("firstdoc", dokument.VorlagenTypID))
                            {
                                return "Vorlagentyp " + dokument.VorlagenTypID + " kann nicht als erstes Dokument im Paket sein";
                            }

                        }
                    }
                }

                // Package-level flags are checked only after every document has passed.
                if (!ParamCheck("yesno", paket.Versandstrasse))
                {
                    return "Parameter Versandstrasse " + paket.Versandstrasse + " ist ungültig";
                }

                if (!ParamCheck("yesno", paket.Versand_Direkt))
                {
                    return "Parameter Versand Direkt " + paket.Versand_Direkt + " ist ungültig";
                }

                if (!ParamCheck("yesno", paket.Result_OnDoc))
                {
                    return "Parameter Result_OnDoc " + paket.Result_OnDoc + " ist ungültig";
                }

                if (!ParamCheck("yesno", paket.Result_Sender))
                {
                    return "Parameter Result_Sender " + paket.Result_Sender + " ist ungültig";
                }


                // Result_FileType must be "WORD" or "PDF"; unlike the yes/no flags, an empty value
                // is rejected.
                if (!ParamCheck("filetype", paket.Result_FileType))
                {
                    return "Parameter Result_Filetype " + paket.Result_FileType + " ist ungültig";
                }


                if (!ParamCheck("yesno", paket.ConfirmationMail))
                {
                    return "Parameter ConfirmationMail " + paket.ConfirmationMail + " ist ungültig";
                }


                if (!ParamCheck("yesno", paket.ConfirmationMail))
                {
                    return "Parameter ConfirmationMail " + paket.ConfirmationMail + " ist ungültig";
                }

                // Accepts "A_POST", "B1_POST", "B2_POST" or "" with exact case.
                if (!ParamCheck("versandoption", paket.Versand_Option))
                {
                    return "Versandoption  " + paket.Versand_Option + " ist ungültig";
                }

                // ConfirmationMail must be "Yes", "No" or "" after the check above, so ToUpper
                // only matters for "Yes". A missing (null) address counts as empty.
                if (paket.ConfirmationMail.ToUpper() == "YES" && string.IsNullOrEmpty(paket.ConfirmationMailAddress))
                {
                    return "E-Mailadresse für Confirmation fehlt";
                }

                // With Versandstrasse "Yes", an empty Versand_Option that passed the value check
                // above is rejected here.
                if (paket.Versandstrasse == "Yes")
                {
                    if (paket.Versand_Option == "")
                    {
                        return "Versandoption fehlt (A_Post, B1_Post, B2_Post";
                    }
                }             


                return "";
            }
            catch (Exception ex)
            {

                // The exception text is returned as the error, and Main prints it like any other
                // failed check.
                return ex.Message;
            }

        }


        /// <summary>
        /// Returns true when ParamValue is acceptable for ParamType. The database-backed types
        /// first parse the value as long, so non-numeric text fails without a query. Any exception
        /// also gives false, such as a failed connection or a lookup that returns no row; so do
        /// unknown types. "partnerdokumenttyp" accepts every value.
        /// </summary>
        private static bool ParamCheck(string ParamType, string ParamValue)
        {
            DatabaseClient db = new DatabaseClient(connectionstring);
            try
            {
                switch (ParamType)
                {
                    case "partnernr":
                        // Only the parsed number goes into the query text, so a value like "12a"
                        // fails here.
                        if (!long.TryParse(ParamValue, out long partnernr))
                            return false;
                        db.Get_Tabledata("Select count(*) from partner where nrpar00=" + partnernr);
                        // count(*) always returns one row; "0" means no partner has nrpar00 equal
                        // to the number.
                        if (db.dsdaten.Tables[0].Rows[0][0].ToString() == "0")
                            return false;
                        break;

                    case "dokumenttyp":
                        if (!long.TryParse(ParamValue, out long dokumenttypnr))
                            return false;
                        db.Get_Tabledata("Select count(*) from dokumenttyp where dokumenttypnr=" + dokumenttypnr);
                        if (db.dsdaten.Tables[0].Rows[0][0].ToString() == "0")
                            return false;
                        break;

                    case "partnerdokumenttyp":
                        break;

                    case "tgcreator":
                    case "tgresp":
                    case "tgul":
                    case "tgur":
                    case "tgnr":
                        // The creator is mandatory, while the other people are optional: an empty
                        // value returns true without a query.
                        if (ParamType == "tgcreator" && ParamValue == "")
                            return false;

                        if (ParamValue == "")
                            return true;
                        // Single quotes are doubled, so a value like "o'b" is matched literally
                        // inside the SQL string literal.
                        db.Get_Tabledata("Select count(*) from mitarbeiter where tgnummer='" + ParamValue.Replace("'", "''") + "'");
                        if (db.dsdaten.Tables[0].Rows[0][0].ToString() == "0")
                            return false;
                        break;

                    case "yesno":
                        if (ParamValue != "Yes" && ParamValue != "No" && ParamValue != "")
                            return false;
                        break;

                    case "filetype":
                        if (ParamValue != "WORD" && ParamValue != "PDF")
                            return false;
                        break;

                    case "versandoption":
                        if (ParamValue != "A_POST" && ParamValue != "B1_POST" && ParamValue != "B2_POST" && ParamValue != "")
                            return false;
                        break;

                    case "doktypversandstrasse":
                        if (!long.TryParse(ParamValue, out long versanddoktypnr))
                            return false;
                        db.Get_Tabledata("Select versandstrasse_moeglich, versandstrasse_firstdoc from dokumenttyp where dokumenttypnr=" + versanddoktypnr);
                        // Column 0 is versandstrasse_moeglich. An unknown type returns no row, so
                        // Rows[0] throws and the catch returns false.
                        if (Convert.ToInt32(db.dsdaten.Tables[0].Rows[0][0]) == 0)
                            return false;
                        break;

                    case "firstdoc":
                        if (!long.TryParse(ParamValue, out long firstdoktypnr))
                            return false;
                        db.Get_Tabledata("Select versandstrasse_moeglich, versandstrasse_firstdoc from dokumenttyp where dokumenttypnr=" + firstdoktypnr);
                        // Column 1 is versandstrasse_firstdoc, read from the same query shape as
                        // above.
                        if (Convert.ToInt32(db.dsdaten.Tables[0].Rows[0][1]) == 0)
                            return false;
                        break;

                    // Unknown parameter types are rejected rather than accepted.
                    default:
                        return false;
                }

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                db = null;
            }
        }



        /// <summary>
        /// Fills a clsDocData from the template type's database rows and the document's fields,
        /// creates the record with Create_EDOKA_Doc, generates the document for that ID, stores the
        /// result and returns the ID. VorlagenTypID must be numeric. The template's archive and
        /// office_vorlage rows must exist, otherwise Rows[0] throws and nothing here catches the
        /// exception.
        /// </summary>
        private static string create_paketdoc(APIDokument dokument, DokumentCreate paket, string key)
        {
            string dokumentid = "";
            clsDocData clsdata = new clsDocData();

            DatabaseClient db = new DatabaseClient(connectionstring);

            // Convert.ToInt32 plus ToString normalizes a value such as "007" to "7"; a non-number
            // throws.
            db.Get_Tabledata("Select * from dokumenttyp where dokumenttypnr=" + Convert.ToInt32(dokument.VorlagenTypID).ToString());

            DataRow rowvorlage = db.dsdaten.Tables[0].Rows[0];

            // The Vertrag column decides whether a barcode is placed on the document.
            clsdata.Barcode = Convert.ToBoolean(rowvorlage["Vertrag"]);
            db.Get_Tabledata("Select beschreibung from physischesarchiv where physischesarchivnr = " + rowvorlage["physisches_archiv"].ToString());
            clsdata.barcode_zusatz = db.dsdaten.Tables[0].Rows[0][0].ToString();
            // A non-empty archive description gets a leading space, so "Tresor" becomes " Tresor";
            // an empty one stays empty.
            if (clsdata.barcode_zusatz != "")
                clsdata.barcode_zusatz = " " + clsdata.barcode_zusatz;

            // Columns are read below by index and by name; index 1 is kopfzeile_generieren.
            db.Get_Tabledata("Select office_vorlagenr,kopfzeile_generieren, bcpt,bcpl, bcw, bch, bchorizontal, barcodetype, datamatrixcontent  from office_vorlage where office_vorlagenr=" + rowvorlage["office_vorlagenr"].ToString());
            clsdata.VorlageNr = Convert.ToInt32(rowvorlage["office_vorlagenr"]).ToString();
            // Any failure while reading kopfzeile_generieren, for example a DBNull value, leaves
            // the flag false.
            try
            {
                clsdata.Kopfzeile_generieren = false;
                if (Convert.ToBoolean(db.dsdaten.Tables[0].Rows[0][1]) == true) clsdata.Kopfzeile_generieren = true;
            }
            catch { }

            // Barcode geometry comes from office_vorlage. DataRow name lookups ignore case, so
            // "BarcodeType" finds barcodetype.
            if (clsdata.Barcode == true)
            {
                clsdata.barcode_left = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcpl"]);
                clsdata.barcode_top = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcpt"]);
                clsdata.barcode_width = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcw"]);
                clsdata.barcode_height = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bch"]);
                clsdata.barcode_horizontal = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bchorizontal"]);

                clsdata.barcode_type = db.dsdaten.Tables[0].Rows[0]["BarcodeType"].ToString();
                clsdata.barcode_content = db.dsdaten.Tables[0].Rows[0]["DatamatrixContent"].ToString();

                // OnDocBarcodeMpping maps an original position and size to replacement values.
                // Only a row matching all four orig_ columns replaces left, top, width and height,
                // and bchorizontal keeps the template value. With no match, the template values
                // stay.
                string sqlmapping = "";
                sqlmapping = "select bcpt, bcpl, bcw, bch, bchorizontal from OnDocBarcodeMpping ";
                sqlmapping += "where orig_bcpt = " + clsdata.barcode_top + " and orig_bcpl=" + clsdata.barcode_left + " ";
                sqlmapping += "and orig_bcw=" + clsdata.barcode_width + " and orig_bch=" + clsdata.barcode_height;

                db.Get_Tabledata(sqlmapping);
                if (db.dsdaten.Tables[0].Rows.Count > 0)
                {
                    clsdata.barcode_left = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcpl"]);
                    clsdata.barcode_top = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcpt"]);
                    clsdata.barcode_width = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bcw"]);
                    clsdata.barcode_height = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["bch"]);
                }
            }

            // form gathers the values first; they are then copied into clsdata below.
            clsdocgendata form = new clsdocgendata();
            System.Data.DataTable dok_val_table = new System.Data.DataTable();
            dok_val_table = db.Get_DokumentWertList("", Convert.ToInt32(dokument.VorlagenTypID), 1);

            form.dokumentwerte = dok_val_table;
            form.partnernr = dokument.Partnernr;
            form.inhaberadresse = "";
            form.zustelladresse = "";
            form.dokumenttypnr = dokument.VorlagenTypID;
            // Get_Mitarbeiternr turns each TGNr into an employee number; a result of 0 is treated
            // below as no person.
            form.unterschriftLinks = db.Get_Mitarbeiternr(dokument.TGNrUnterschriftLinks).ToString();
            form.unterschriftRechts = db.Get_Mitarbeiternr(dokument.TGNrUnterschriftRechts).ToString();
            form.verantwortlich = db.Get_Mitarbeiternr(dokument.TGNrVerantwortlich).ToString();
            form.ersteller = db.Get_Mitarbeiternr(dokument.TGNrErsteller).ToString();
            // The team is looked up from the creator's employee number, not from the TGNr.
            form.team = db.Get_Teamnr(form.ersteller).ToString();

            form.digitaleunterschrift = false;
            form.formularOhneUnterschrift = dokument.OhneUnterschrift == "Yes";
            form.zustaendigkube = db.Get_Mitarbeiternr(dokument.TGNrVerantwortlich).ToString();
            form.status = "-1";
            form.dokumentdatum = DateTime.Now.ToString("dd.MM.yyyy");
            form.dokumentdatum = dokument.Dokumentdatum;

            form.formularOhneUnterschrift = dokument.OhneUnterschrift == "Yes";

            form.bezeichnung = dokument.Bezeichnung;

            // "WORD" selects Windows output; anything else, which after verification can only be
            // "PDF", selects PDF. The faksimile branch below can still force Windows.
            if (paket.Result_FileType == "WORD")
            {
                form.erstellungsart = Erstellungsart.an_Windows;
            }
            else
            {
                form.erstellungsart = Erstellungsart.an_PDF;
            }

            // When no responsible person is found (0), the creator takes that role.
            if (form.verantwortlich == "0")
            {
                form.verantwortlich = form.ersteller;
            }

            clsdata.PartnerNr = form.partnernr;
            // clsdata carries several flags as the strings "True" and "False".
            clsdata.UseEDOKA_Values = "True";
            clsdata.DokumenttypNr = form.dokumenttypnr;
            clsdata.Unterschrift_Links = form.unterschriftLinks;
            // A lookup result of 0 means no signer and is stored as "-1", the value the faksimile
            // branch tests.
            if (clsdata.Unterschrift_Links == "0")
                clsdata.Unterschrift_Links = "-1";

            clsdata.Unterschrift_Rechts = form.unterschriftRechts;
            if (clsdata.Unterschrift_Rechts == "0")
                clsdata.Unterschrift_Rechts = "-1";

            clsdata.Verantwortlich = form.verantwortlich;
            clsdata.Team = form.team;
            clsdata.Zustaendig = form.zustaendigkube;
            clsdata.Zustaendig = form.zustaendigkube;
            clsdata.Status = form.status;
            clsdata.Ersteller = form.ersteller;
            clsdata.DokumentDatum = form.dokumentdatum;
            clsdata.Termin = "01.01.1900";

            clsdata.Bezeichnung = form.bezeichnung;
            clsdata.dokumentwerte = form.dokumentwerte;
            // bool.ToString yields "True" or "False", and the comparison below relies on that
            // exact spelling.
            clsdata.Form_ohne_Unterschrift = form.formularOhneUnterschrift.ToString();
            clsdata.approval1 = 0;
            clsdata.approval2 = 0;
            clsdata.approved = 0;

            // A form without signature clears both signers whatever TGNr was given. This runs
            // before the faksimile branch, so approval1 and approval2 then stay 0.
            if (clsdata.Form_ohne_Unterschrift == "True")
            {
                clsdata.Unterschrift_Links = "-1";
                clsdata.Unterschrift_Rechts = "-1";
            }


            // For faksimile, the approval flags are set per remaining signer and approved is set
            // to 1; for example, a left signer only gives approval1 1 and approval2 0. Output is
            // switched to Windows even if PDF was requested.
            if (dokument.FaksimileUnterschrift == "Yes")
            {
                clsdata.As_Faksimile = "True";
                clsdata.sign = true;
                form.digitaleunterschrift = true;

                if (clsdata.Unterschrift_Links != "-1")
                {
                    clsdata.approval1 = 1;
                }
                if (clsdata.Unterschrift_Rechts != "-1")
                {
                    clsdata.approval2 = 1;
                }
                clsdata.approved = 1;


                form.erstellungsart = Erstellungsart.an_Windows;
            }


            clsdata.APIValues = dokument.APIValues;
            clsdata.TextToReplace = dokument.TextToReplace;

            if (dokument.PrintLogo == "Yes")
            {
                clsdata.PrintLogo = true;
            }
            else
            {
                clsdata.PrintLogo = false;
            }

            // Result_as_PDF follows the final erstellungsart, after the faksimile override.
            if (form.erstellungsart == Erstellungsart.an_PDF)
            {
                clsdata.Result_as_PDF = "True";
            }
            else
            {
                clsdata.Result_as_PDF = "False";
            }

            // digitaleunterschrift is true only after the faksimile branch, so this value matches
            // the one set there.
            if (form.digitaleunterschrift == true)
            {
                clsdata.As_Faksimile = "True";
            }
            else
            {
                clsdata.As_Faksimile = "False";
            }

            // The record is created before generation because the barcode lookup and the generator
            // both need its ID.
            dokumentid = db.Create_EDOKA_Doc(clsdata);

            clsdata.Dokumentid = dokumentid;

            // The barcode's type "1" values are read for the created record, so that they carry
            // its ID.
            if (clsdata.Barcode == true)
            {
                // The stored procedure's result is read by column position (1 and 3 to 9). Its
                // width and height then go into the mapping lookup together with the template's
                // top and left.
                if (clsdata.barcode_type == "1")
                {
                    DatabaseClient db_sp = new DatabaseClient(connectionstring);
                    db_sp.clear_parameter();
                    db_sp.add_parameter("@dokumentid", dokumentid);
                    db_sp.add_parameter("@DokumentidBR", "");
                    db_sp.add_parameter("@BARCODEFONTNAME", "");
                    db_sp.add_parameter("@BARCODEFONTSIZE", "");
                    db_sp.add_parameter("@BarcodeKantenlaenge", "");

                    db_sp.Get_Tabledata("sp_get_OnDoc_barcodetype_and_value", true, false);

                    clsdata.barcode_content = db_sp.dsdaten.Tables[0].Rows[0][1].ToString();
                    clsdata.barcode_formatn = db_sp.dsdaten.Tables[0].Rows[0][3].ToString();
                    clsdata.barcode_text = db_sp.dsdaten.Tables[0].Rows[0][4].ToString();
                    clsdata.barcode_kantenlaenge = db_sp.dsdaten.Tables[0].Rows[0][5].ToString();
                    clsdata.Zusatz_Font = db_sp.dsdaten.Tables[0].Rows[0][6].ToString();
                    clsdata.Zusatz_FontSize = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0][7]);
                    clsdata.barcode_width = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0][8]);
                    clsdata.barcode_height = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0][9]);

                    string sqlmapping = "select bcpt, bcpl, bcw, bch, bchorizontal from OnDocBarcodeMpping ";
                    sqlmapping += "where orig_bcpt = " + clsdata.barcode_top + " and orig_bcpl=" + clsdata.barcode_left + " ";
                    sqlmapping += "and orig_bcw=" + clsdata.barcode_width + " and orig_bch=" + clsdata.barcode_height;

                    db_sp.Get_Tabledata(sqlmapping);
                    if (db_sp.dsdaten.Tables[0].Rows.Count > 0)
                    {
                        clsdata.barcode_left = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0]["bcpl"]);
                        clsdata.barcode_top = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0]["bcpt"]);
                        clsdata.barcode_width = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0]["bcw"]);
                        clsdata.barcode_height = Convert.ToInt32(db_sp.dsdaten.Tables[0].Rows[0]["bch"]);
                    }
                }

                // Read for every barcode type from the first ondoc_appparams row. This runs after
                // the type-1 block, so its Zusatz font and size are replaced here.
                db.Get_Tabledata("Select * from ondoc_appparams");
                clsdata.barcode_font = db.dsdaten.Tables[0].Rows[0]["barcodefont"].ToString();
                // The numbers are converted through their string form, so a DBNull value becomes
                // "" and Convert.ToInt32 throws.
                clsdata.barcode_fontsize = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["barcodefontsize"].ToString());
                clsdata.Zusatz_Font = db.dsdaten.Tables[0].Rows[0]["Zusatzfont"].ToString();
                clsdata.Zusatz_FontSize = Convert.ToInt32(db.dsdaten.Tables[0].Rows[0]["ZusatzfontSize"].ToString());
                clsdata.barcode_textposition = db.dsdaten.Tables[0].Rows[0]["barcodetextposition"].ToString();
            }

            DocGenerator_from_EDOKA gendok = new DocGenerator_from_EDOKA(connectionstring, "", key);
            clsdok dok = new clsdok("", "", "", "");

            // Generation uses the record ID created above together with the fully filled clsdata.
            dok = gendok.Generate_Doc_EDOKA(dokumentid, ref clsdata);

            // The generated content is stored under the same ID that is returned to Main.
            db.Save_To_DB(dokumentid, "", dok.dokument);

            clsdata = null;
            form = null;
            db = null;
            gendok = null;
            dok = null;
            return dokumentid;
        }



        /// <summary>
        /// Builds size random letters, uppercase by default; for example, size 3 might give "KQZ".
        /// With lowerCase true the letters already come from a–z, so the final ToLower changes
        /// nothing.
        /// </summary>
        private static string RandomString(int size, bool lowerCase = false)
        {
            StringBuilder builder = new StringBuilder(size);

            // Unicode/ASCII Letters are divided into two blocks
            // (Letters 65–90 / 97–122):
            // The first group containing the uppercase letters and
            // the second group containing the lowercase.  

            // char is a single Unicode character  
            char offset = lowerCase ? 'a' : 'A';
            const int lettersOffset = 26; // A...Z or a..z: length = 26  

            for (var i = 0; i < size; i++)
            {
                // Next excludes its upper bound, so offset + 26 ('A' + 26 is '[') yields only 'A'
                // to 'Z'.
                var @char = (char)_random.Next(offset, offset + lettersOffset);
                builder.Append(@char);
            }

            return lowerCase ? builder.ToString().ToLower() : builder.ToString();
        }
    }
}
