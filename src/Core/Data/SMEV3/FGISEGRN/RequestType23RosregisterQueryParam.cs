namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Запрос в ФГИС ЕГРН вида 23
    /// </summary>
    public class RequestType23RosregisterQueryParam : RosregisterQueryParam
    {
        public RequestType23RosregisterQueryParam()
        {
            ActionCode = "23";
        }
    }
}
