/*
 * Reads the XML text of an FSSP request into FSSPRequestService and FSSPRequestServiceCancel
 * objects. Both public methods first pass the text to Parse, which loads it and checks the root
 * element name. Fields are then read with Value, which yields null for an absent element. The
 * cancel method always sets ExternalKey and DeloNum and chooses the remaining fields by the claim
 * type.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using IS.GTNExpert.Core.Data.Consts.NSI;

namespace IS.GTNExpert.Core.Data.FSSPService
{
    /// <summary>
    /// Разбор текста запроса ФССП (формат описан в FSSPMainBodyFormatFactory.cs)
    /// </summary>
    public class FSSPMainBodyFormat
    {
        /// <summary>Заполняет ExternalKey заявки из текста исполнительного документа</summary>
        public void GetFsspRequestServiceFromStringQuery(string query, ref FSSPRequestService request)
        {
            request.ExternalKey = Value(Parse(query, "FSSPDocument"), "ExternalKey");
        }

        /// <summary>Заполняет ExternalKey, DeloNum и поля вида заявления type из текста заявления</summary>
        public void GetFsspRequestServiceCancelFromStringQuery(string query, ref FSSPRequestServiceCancel cancel, int type)
        {
            var root = Parse(query, "FSSPCancel");
            cancel.ExternalKey = Value(root, "ExternalKey");
            cancel.DeloNum = Value(root, "DeloNum");
            // Any type value other than the two constants leaves the type-specific fields
            // untouched.
            if (type == FSSPRequestServiceCancelTypeConsts.I_REQ_SPI_REFUSE)
            {
                cancel.TextCancel = Value(root, "TextCancel");
                cancel.TextShortCancel = Value(root, "TextShortCancel");
            }
            else if (type == FSSPRequestServiceCancelTypeConsts.I_OP_CS_NOTECALL_ENDDBT)
            {
                var sum = Value(root, "SumNew");
                var date = Value(root, "DatePay");
                // XmlConvert uses XML Schema formats, so "1234.56" parses the same under any
                // culture; a blank or missing element gives null, while a malformed value throws
                // FormatException.
                cancel.SumNew = string.IsNullOrWhiteSpace(sum) ? (decimal?)null : XmlConvert.ToDecimal(sum);
                cancel.DatePay = string.IsNullOrWhiteSpace(date) ? (DateTime?)null : XmlConvert.ToDateTime(date, XmlDateTimeSerializationMode.Unspecified);
            }
        }

        private static XElement Parse(string query, string rootName)
        {
            // Blank text is refused before XDocument.Parse is reached and, like a wrong root name,
            // ends in ApplicationException; non-blank text that is not well-formed XML throws
            // XmlException from the parser instead.
            var root = string.IsNullOrWhiteSpace(query) ? null : XDocument.Parse(query).Root;
            if (root == null || root.Name.LocalName != rootName)
            {
                throw new ApplicationException("Неверный формат запроса ФССП: ожидается элемент " + rootName + ".");
            }
            return root;
        }

        private static string Value(XElement root, string name)
        {
            // Names are looked up in the root's own namespace, so a document with a default
            // namespace still matches; a missing element yields null instead of an exception.
            return root.Element(root.Name.Namespace + name)?.Value;
        }
    }
}
