/*
 * Kind of punishment, represented here only by its Id.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Вид наказания</summary>
    public class PunishmentType
    {
        public long Id { get; set; }
    }
}
