namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN.Interface
{
    /// <summary>
    /// Предмет запроса с кадастровым номером
    /// </summary>
    public interface ICadastrNumberParam
    {
        string CadastrNumber { set; }
    }
}
