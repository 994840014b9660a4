using System;
using System.Collections.Generic;
using wpe.access.types;

namespace wpe.access.report
{
    /// <summary>
    /// Raport z walidacji prostej pliku z jednym lub wieloma podpisami elektronicznymi
    /// </summary>
    public class SeriesSimpleReport
    {
        /// <summary>
        /// Pobierz/Ustaw identyfikator walidacji
        /// 
        /// Weryfikacje realizowane za pośrednictwem usługi validation.api i validation/series charakteryzuje
        /// parametr <b>complexValidationId</b> w przypadku realizacji wielu weryfikacji w ramach jednego żądania. Weryfikacji tworząca tzw. SERIES alokuje unikalny identyfikator
        /// należący do tej właściwości. W ramach właściwości znajduje się lista pozycji simple, które zawierają raporty dedykowane weryfikacji poszczególnych plików.
        /// </summary>
        /// <value></value>
        public string DocumentName { get; set; }
        /// <summary>
        /// Pobierz/Ustaw statystycznie czas weryfikacji
        /// </summary>
        /// <value></value>
        public string ValidationTime { get; set; }
        /// <summary>
        /// Pobierz/Ustaw informację o stanie danych dokumentów przesłanych do walidacji, OK - dane poprawne NOK - dane przesyłane z błędem, 
        /// Wpisy w wynikach raportu zawierającym cyfrową informację o błędzie dotyczącej plików
        /// PreIndication - OK | NOK
        /// </summary>
        /// <value></value>
        public string PreIndication {get;set;}
        /// <summary>
        /// Pobierz/Ustaw lista wykonanych odwzorowań skrótu (dla wielu plików) dot. plików oryginalnych zawartych w z tego samego archiwum
        /// </summary>
        /// <value></value>
        public IList<DocumentHash> Originals { get; set; }
        /// <summary>
        /// Pobierz/Ustaw lista raportów z weryfikacji
        /// </summary>
        /// <value></value>
        public IList<SeriesSignature> Signatures { get; set; }
        /// <summary>
        /// Pobierz/Ustaw dokument w formie binarnej/nazwa/hashAlg np. SHA-512 w wnioskowanym pliku XML, PDF lub HTML
        /// </summary>
        /// <value></value>
        public RemoteDocument Report { get; set; }
        /// <summary>
        /// Pobierz/Ustaw liczba złożonych w sygnaturach pochodzących z dokumentu
        /// </summary>
        /// <value></value>
        public int SignaturesCount { get; set; } = 0;
        /// <summary>
        /// Pobierz/Ustaw liczba prawidłowo (dot. walidacji) złożonych w sygnaturach pochodzących z dokumentu
        /// </summary>
        /// <value></value>
        public int ValidSignaturesCount { get; set; } = 0;
        /// <summary>
        /// Pobierz/Ustaw liczba kontrasygnat wraz wartością ujemną zwracaną w przypadku błędu weryfikacji
        /// </summary>
        /// <value></value>
        public int CounterSignaturesCount { get; set; } = 0;

        public override string ToString()
        {
            string info = "Nazwa dokumentu z podpisami : " + DocumentName + 
                "\nCzas weryfikacji : " + ValidationTime  + "\n";
            // The detailed block only runs when SignaturesCount is above zero. Otherwise only
            // PreIndication is printed.
            if(SignaturesCount > 0) {
                info += "Liczba złożonych podpisów : " + SignaturesCount + "\nLiczba prawidłowych podpisów : " + ValidSignaturesCount 
                + "\nLiczba asygnat : " + CounterSignaturesCount + "\nDotyczy plików oryginalnych : ";
                string org = "";
                // Originals, Signatures and Report have no default values, so a null value in any
                // of them throws here once there are signatures to print.
                foreach(DocumentHash doc in Originals){
                    org += doc.Name + ",";
                }
                // Trims the trailing comma. For originals a.pdf and b.pdf the text becomes
                // "a.pdf,b.pdf".
                if (org.Length > 0 && org.LastIndexOf(',') == org.Length-1) {
                    info  += org.Substring(0,org.Length-1);
                }
                int idx = 0;
                foreach(SeriesSignature item in Signatures) {
                    info += "\nSignature " + (++idx) + ":\n" + item.ToString() + "\n";
                }
            
                // Report must be non-null at this point.
                info += "Raport zapisano w pliku : " + Report.Name;
            } else
            {
                info += PreIndication;
            }
            return info;
        }

    }
}
