namespace IS.GTNExpert.Core.Data
{
    /// <summary>Платёж ГИС ГМП</summary>
    public class GISGMPPayment
    {
        public long Id { get; set; }
    }
}
