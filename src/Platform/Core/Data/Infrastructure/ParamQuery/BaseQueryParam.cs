namespace IS.GTNExpert.Platform.Core.Data.Infrastructure.ParamQuery
{
    /// <summary>Базовые параметры выборки DAO</summary>
    public class BaseQueryParam
    {
    }
}
