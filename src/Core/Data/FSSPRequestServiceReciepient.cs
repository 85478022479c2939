/*
 * FSSP recipient division, identified by its code and VKSP code.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Получатель (подразделение) ФССП</summary>
    public class FSSPRequestServiceReciepient
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public string CodeVKSP { get; set; }
    }
}
