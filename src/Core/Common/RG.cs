namespace IS.GTNExpert.Core.Common
{
    /// <summary>
    /// Коды регионов
    /// </summary>
    public enum RG : byte
    {
        Krasnoyarsk = 24
    }
}
