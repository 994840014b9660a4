using System;
using System.Collections.Generic;
using wpe.access.report.up7;
using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Raport walidacji prostej pliku z jednym lub wieloma podpisami elektronicznymi 
    /// </summary>


    public class SimpleReport : RemoteStatus
    {
        /// <summary>
        /// Identyfikator walidacji
        /// </summary>
        /// <value></value>
        public string ValidationId { get; set; }
        /// <summary>
        /// Pobierz/Ustaw identyfikator walidacji złożonej
        /// 
        /// Weryfikacje realizowane za pośrednictwem usługi <b>validation.api</b> i <b>validation/series</b> charakteryzuje
        /// parametr complexValidationId w przypadku realizacji wielu weryfikacji w ramach jednego żądania.
        /// Weryfikacji tworząca tzw. SERIES alokuje unikalny identyfikator należący do tej właściwości. 
        /// W ramach właściwości znajduje się lista pozycji simple, które zawierają raporty dedykowane
        /// weryfikacji poszczególnych plików.
        /// </summary>
        /// <value></value>
        public string ComplexID { get; set; }
        /// <summary>
        /// Pobierz/Ustaw hash dokumentu
        /// </summary>
        /// <value></value>
        public DocumentHash DocumentHash { get; set; }
        /// <summary>
        /// Pobierz/Ustaw nazwa dokumentu
        /// </summary>
        /// <value></value>
        public string DocumentName { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista wykonanych hashów (dla wielu plików) dot. plików oryginalnych zawartych z tego samego archiwum
        /// </summary>
        /// <value></value>
        public IList<DocumentHash> OrgDocHashes { get; set; }
        /// <summary>
        /// Pobierz/Ustaw wynik walidacji tj. prawidłowość dokumentu, podpisów i czy plików bazowych nie było większej liczby niż sygnatur XAdES i CAdES
        /// </summary>
        /// <value></value>
        public bool Valid { get; set; }
        /// <summary>
        /// Pobierz/Ustaw okres generacji raportu. "Epoch": "DEFAULT"
        /// </summary>
        /// <value></value>
        public string Epoch { get; set; }
        /// <summary>
        /// Pobierz/Ustaw statystycznie czas weryfikacji
        /// </summary>
        /// <value></value>
        public string ValidationTime { get; set; }
        /// <summary>
        /// Pobierz/Ustaw liczba złożonych w sygnaturach pochodzących z dokumentu
        /// </summary>
        /// <value></value>
        public int SignaturesCount { get; set; }
        /// <summary>
        /// Pobierz/Ustaw ilość dobrych podpisów
        /// </summary>
        /// <value></value>
        public int ValidSignaturesCount { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista raportów z weryfikacji (może być pusta w przypadku głównej sygnatury PADES lub struktury ASIC-S)
        /// </summary>
        /// <value></value>
        public IList<Signature> Signatures { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista raportów walidacji (przesyłana, jeżeli weryfikacja 7 włączona wyłacznie) Jeżeli w zapytaniu ustawimy EXTENDED_2.X to TRUE (nie używane w WPE) lub egzemplarz VerificationResult7
        /// </summary>
        /// <value></value>
        public IList<VerificationResult7> Results7 { get; set; }
        /// <summary>
        /// Pobierz/Ustaw dokument w formie binarnej/nazwa/hashAlg np. SHA-512 w wnioskowanym pliku XML, PDF lub HTML
        /// </summary>
        /// <value></value>
        public RemoteDocument Report { get; set; }

        /// <summary>
        /// The lists start empty so ToString can count and loop over them safely when the JSON
        /// omits them.
        /// </summary>
        public SimpleReport()
        {
            Signatures = new List<Signature>();
            OrgDocHashes = new List<DocumentHash>();
            Results7 = new List<VerificationResult7>();
        }
        public override string ToString()
        {
            return ToString(false);
        }

        public string ToString(bool debug)
        {
            // RemoteStatus does not override ToString, so base.ToString() gives the type name.
            // ComplexID has no newline after it.
            string info = base.ToString() + "\n\n" +
                "Validation id: " + ValidationId + "\n" +
                (ComplexID == null ? "" : "Complex id: " + ComplexID) +
                "Document hash: \n" + DocumentHash?.ToString() + "\n" +
                "Document name: " + DocumentName + "\n" +
                "General result: " + Valid + "\n" +
                "Okres generacji raportu: " + Epoch + "\n" +
                "Validation time: " + ValidationTime + "\n" +
                "Number of signatures: " + SignaturesCount + "\n" +
                "Number od valid signatures: " + ValidSignaturesCount + "\n";
            int org = 0;
            foreach (DocumentHash hash in OrgDocHashes)
            {
                info += "Original " + (++org) + "\n" +
                hash.ToString() + "\n";
            }
            // With no Signatures, Results7 and Report are not printed at all, even when they hold
            // data.
            if (Signatures.Count == 0) {
                info += "Dokument nie zawiera podpisów !!!!!!!!";
            } else {
                // Signature details appear only in debug mode, while the Results7 entries are
                // always listed.
                if (debug) {
                    int idx = 0;
                    foreach (Signature item in Signatures)
                    {
                        info += "Signature " + (++idx) + ":\n" + item.ToString() + "\n";
                    }
                }
                info += "\n";
                int idx2 = 0;
                foreach (VerificationResult7 item in Results7)
                {
                    info += "Signature " + (++idx2) + ":\n" + item.ToString() + "\n";
                }
                if (Report != null)
                {
                    info += "\nDodano raport : " + Report.Name;
                }
            }
            return info + "\n";

        }

        public bool Empty() {
            // A ValidationId of "NO_HASH" is treated the same as a missing one.
            return ValidationId == null || "NO_HASH".Equals(ValidationId);
        }
    }

}
