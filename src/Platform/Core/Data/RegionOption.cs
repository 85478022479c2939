namespace IS.GTNExpert.Platform.Core.Data
{
    /// <summary>Опция региона (Id — номер опции)</summary>
    public class RegionOption
    {
        public long Id { get; set; }
        public string ValueData { get; set; }
    }
}
