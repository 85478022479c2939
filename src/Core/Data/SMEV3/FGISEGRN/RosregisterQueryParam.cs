/*
 * Base of ЕГРН (Росреестр) queries sent through СМЭВ 3: who asks and why, the object's region, and
 * the subject of the request. The KnownType attributes let DataContractSerializer accept the query
 * kinds for types 23 and 24 wherever this base type is declared. IsValidate gathers every problem
 * into one message instead of stopping at the first.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Запрос в ФГИС ЕГРН (Росреестр) через СМЭВ 3
    /// </summary>
    [KnownType(typeof(RequestType23RosregisterQueryParam))]
    [KnownType(typeof(RequestType24RosregisterQueryParam))]
    public abstract class RosregisterQueryParam
    {
        /// <summary>Код вида запроса</summary>
        public string ActionCode { get; set; }
        public long? Inspector_Id { get; set; }
        public long? Person_Id { get; set; }
        public string Pgu_Id { get; set; }
        /// <summary>Заявитель (инспекция)</summary>
        public DeclarantRosregisterParam Declarant { get; set; }
        /// <summary>Внешний номер запроса</summary>
        public string ExternalNumber { get; set; }
        /// <summary>Основание запроса</summary>
        public string ReasonQuery { get; set; }
        /// <summary>Код региона объекта</summary>
        public int RegionCode { get; set; }
        /// <summary>Предмет запроса</summary>
        public RequestRosregisterParam Request { get; set; }

        /// <summary>Проверяет обязательные данные; message — перечень ошибок</summary>
        public bool IsValidate(out string message)
        {
            var errors = new List<string>();
            // Null, zero and negative ids all count as a missing inspector.
            if (!Inspector_Id.HasValue || Inspector_Id <= 0)
                errors.Add("Не указан инспектор.");
            if (string.IsNullOrWhiteSpace(ExternalNumber))
                errors.Add("Не указан внешний номер запроса.");
            if (string.IsNullOrWhiteSpace(ReasonQuery))
                errors.Add("Не указано основание запроса.");
            if (RegionCode <= 0)
                errors.Add("Не указан код региона.");
            // Any one of a null declarant, a blank name, INN or OGRN, or a missing registration
            // date produces this single error.
            if (Declarant == null || string.IsNullOrWhiteSpace(Declarant.Name) || string.IsNullOrWhiteSpace(Declarant.Inn)
                || string.IsNullOrWhiteSpace(Declarant.OGRN) || !Declarant.RegistrationDate.HasValue)
                errors.Add("Не заполнены наименование, ИНН, ОГРН или дата регистрации заявителя.");
            // The subject appends its own errors to the same list; for example, a
            // CadastrNumberRequestRosregisterParam with a blank number adds one more line.
            if (Request == null)
                errors.Add("Не указан предмет запроса.");
            else
                Request.Validate(errors);
            // Errors are joined with Environment.NewLine; with none the message is empty and the
            // result is true, while a missing reason and region alone give two lines and false.
            message = string.Join(Environment.NewLine, errors);
            return errors.Count == 0;
        }
    }
}
