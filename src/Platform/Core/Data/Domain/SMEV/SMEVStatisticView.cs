namespace IS.GTNExpert.Platform.Core.Data.Domain.SMEV
{
    /// <summary>Статистика запросов СМЭВ по адресу и типу</summary>
    public class SMEVStatisticView
    {
        public string Url { get; set; }
        public string Type { get; set; }
        public int CountQuery { get; set; }
    }
}
