namespace IS.GTNExpert.Platform.DAL.Common
{
    /// <summary>Признак DAO, отдающего все записи справочника (GetAll)</summary>
    public interface IAbstractGetAllDAO
    {
    }
}
