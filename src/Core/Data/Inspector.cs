/*
 * Inspector linked to an inspectorate; [IgnoreDataMember] keeps the navigation property out of
 * data contract serialization.
 */
using System.Runtime.Serialization;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Инспектор</summary>
    public class Inspector
    {
        public long Id { get; set; }
        public long? Inspectorate_Id { get; set; }
        [IgnoreDataMember]
        public virtual Inspectorate Inspectorate { get; set; }
    }
}
