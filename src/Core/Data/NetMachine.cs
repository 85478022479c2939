/*
 * Workstation login record: machine name, network number, optional inspector and session Guid.
 */
using System;

namespace IS.GTNExpert.Core.Data
{
    /// <summary>Попытка входа с рабочего места</summary>
    public class NetMachine
    {
        public long Id { get; set; }
        public string MachineName { get; set; }
        public string NetNumber { get; set; }
        public long? Inspector_Id { get; set; }
        public Guid? SessionId { get; set; }
    }
}
