using IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery;

namespace IS.GTNExpert.Core.Data.Infrastructure.ParamQuery.Smev
{
    /// <summary>Параметры выборки ТС из ответа на запрос по владельцу</summary>
    public class QueryCarByOwnerCarQueryParam : BaseQueryParam
    {
        public long? QueryCarByOwner_Id { get; set; }
    }
}
