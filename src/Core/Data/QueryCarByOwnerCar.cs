namespace IS.GTNExpert.Core.Data
{
    /// <summary>ТС из ответа на запрос по владельцу</summary>
    public class QueryCarByOwnerCar
    {
        public long Id { get; set; }
        public long? QueryCarByOwner_Id { get; set; }
    }
}
