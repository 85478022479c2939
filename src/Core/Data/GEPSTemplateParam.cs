/*
 * Parameter of a ГЭПС template, linked by an optional GEPSTemplate_Id.
 */
namespace IS.GTNExpert.Core.Data
{
    /// <summary>Параметр шаблона ГЭПС</summary>
    public class GEPSTemplateParam
    {
        public long Id { get; set; }
        public long? GEPSTemplate_Id { get; set; }
    }
}
