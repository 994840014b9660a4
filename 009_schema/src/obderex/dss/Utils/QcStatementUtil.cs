/*
 * Answers questions about the QC statements of one certificate, as produced by
 * DssUtils.GetQCStatementsIdList. Each query finds a statement by object identifier through
 * Contains, then reports whether it is present, its info, or a type derived from the info text.
 * PrintQcInfo builds a readable Polish summary from these lookups, and ToString builds a raw one
 * from the statements.
 */
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509.Qualified;
using Org.BouncyCastle.X509;
using System;
using System.Collections.Generic;
using System.Linq;

namespace obderex.dss.Utils
{
    public class QcStatementUtil
    {
        public static readonly DerObjectIdentifier QcCompilance = new DerObjectIdentifier("0.4.0.1862.1.1");
        public static readonly DerObjectIdentifier QcLimitValue = new DerObjectIdentifier("0.4.0.1862.1.2");
        public static readonly DerObjectIdentifier QcRetentionPeriod = new DerObjectIdentifier("0.4.0.1862.1.3");
        public static readonly DerObjectIdentifier QcSSCD = new DerObjectIdentifier("0.4.0.1862.1.4");
        public static readonly DerObjectIdentifier QcPDS = new DerObjectIdentifier("0.4.0.1862.1.5");
        public static readonly DerObjectIdentifier QcType = new DerObjectIdentifier("0.4.0.1862.1.6");
        /// <summary>
        /// Stored as given and enumerated on each query, so a lazy sequence is re-run every time.
        /// </summary>
        private IEnumerable<QCStatement> _qcStatements;

        public enum QcTypes
        {
            QcTypeSign,
            QcTypeSeal,
            QcTypeWeb,
            QcTypeNone,
        }
        public QcStatementUtil(IEnumerable<QCStatement> qcStatements)
        {
            _qcStatements = qcStatements;
        }
        public bool IsQualified()
        {
            // Presence alone counts here. The limit and retention checks below also require a
            // non-null StatementInfo.
            return Contains(QcCompilance) != null;
        }
        public bool IsQcLimitValue()
        {
            var qc = Contains(QcLimitValue);
            return qc?.StatementInfo != null;
        }
        public bool IsRetentionPeriod()
        {
            var qc = Contains(QcRetentionPeriod);
            return qc?.StatementInfo != null;
        }
        public bool IsQSCD()
        {
            return Contains(QcSSCD) != null;
        }
        public string GetQcPDS()
        {
            var qc = Contains(QcPDS);
            return qc?.StatementInfo?.ToString();
        }

        public QcTypes GetQcType()
        {
            var qc = Contains(QcType);
            var qcType = qc?.StatementInfo?.ToString();
            // The info is matched by its text, and the tests run in order. For example, info whose
            // text contains 0.4.0.1862.1.6.2 fails the first test and returns QcTypeSeal.
            if(qcType == null) return QcTypes.QcTypeNone;
            if(qcType.Contains("0.4.0.1862.1.6.1"))
            {
                return QcTypes.QcTypeSign;
            }
            if(qcType.Contains("0.4.0.1862.1.6.2"))
            {
                return QcTypes.QcTypeSeal;
            }
            if(qcType.Contains("0.4.0.1862.1.6.3"))
            {
                return QcTypes.QcTypeWeb;
            }
            return QcTypes.QcTypeNone;
        }
        
        public string GetQcTypeAsString()
        {
            // QcTypeNone and any other value fall to the default label.
            switch(GetQcType())
            {
                case QcTypes.QcTypeSeal: return "Pieczęć";
                case QcTypes.QcTypeSign: return "Podpis";
                case QcTypes.QcTypeWeb: return "Internet";
                default: return "Nieznany";
            }
        }

        /// <summary>
        /// Linear scan that returns the first statement with an equal identifier, or null when none
        /// matches.
        /// </summary>
        protected QCStatement Contains(DerObjectIdentifier qc)
        {
            foreach(var qcs in _qcStatements)
            {
                if(qcs.StatementId.Equals(qc))
                {
                    return qcs;
                }
            }
            return null;
        }
        public string PrintQcInfo()
        {
            // The last line shows the enum name from GetQcType, not the Polish label from
            // GetQcTypeAsString. GetQcPDS is evaluated twice when present.
            return $"Czy kwalifikowany : {(IsQualified() ? "TAK" : "NIE")}" + "\n" +
                $"Czy ma limit użycia : {(IsQcLimitValue() ? "TAK" : "NIE")}" + "\n" +
                $"Czy ma okres retencji : {(IsRetentionPeriod() ? "TAK" : "NIE")}" + "\n" +
                $"Czy klucz prywatny rezyduje na bezpiecznym urządzeniu : {(IsQSCD() ? "TAK" : "NIE")}" + "\n" +
                $"Czy jest informacja o PKI : {(GetQcPDS() != null ? "TAK(" + GetQcPDS() + ")" : "NIE")}" + "\n" +
                $"Typ poświadczenia : {GetQcType().ToString()}";
        }
        public override string ToString()
        {
            string ret = string.Empty;
            foreach(var item in _qcStatements)
            {
                // Writes one line per statement, each ending in a newline. No statements gives an
                // empty string.
                ret = ret + $"{item.StatementId?.ToString()} : {item.StatementInfo?.ToString()}" + "\n";
            }
            return ret;
        }
    }
}
