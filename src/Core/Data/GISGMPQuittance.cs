namespace IS.GTNExpert.Core.Data
{
    /// <summary>Квитанция ГИС ГМП</summary>
    public class GISGMPQuittance
    {
        public long Id { get; set; }
    }
}
