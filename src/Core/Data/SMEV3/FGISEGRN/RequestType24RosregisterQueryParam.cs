namespace IS.GTNExpert.Core.Data.SMEV3.FGISEGRN
{
    /// <summary>
    /// Запрос в ФГИС ЕГРН вида 24
    /// </summary>
    public class RequestType24RosregisterQueryParam : RosregisterQueryParam
    {
        public RequestType24RosregisterQueryParam()
        {
            ActionCode = "24";
        }
    }
}
