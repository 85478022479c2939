// TEMPORARY: operations of issue 9 not yet written; each is moved into SMEVServiceStub.Fssp.cs and deleted here.
using System;
using System.Collections.Generic;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.Core.Data.Consts.SMEV;
using IS.GTNExpert.Core.Data.SMEV3.FGISEGRN;
using IS.GTNExpert.Core.Data.View;
using IS.GTNExpert.Core.Model;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Platform.Core.Data.Param;

namespace IS.GTNExpert.Stubs
{
    public partial class SMEVServiceStub
    {
        public string FSSPRequest(long administrativeViolationId, long inspId, string bankName, string bik, string bankAccount) { throw new NotSupportedException("pending"); }
        public string FSSPRequestCancel(long fsspRequestServiceId, long inspId, string textCancel, string textShortCancel, int type, decimal? sumNew, DateTime? datePay) { throw new NotSupportedException("pending"); }
        public string FSSPRequestMain(byte[] archive, string archiveName, string docType, string fileNumber, string fileTypeCode, string receiverDepartment, string copiesCount, string externalKey, long inspId) { throw new NotSupportedException("pending"); }
        public string FSSPRequestMainCancel(byte[] archive, string fileName, string docType, string numRequest, string uidDocument, string regionCode, string deloNum, string externalKey, int typeQuery, long inspId) { throw new NotSupportedException("pending"); }
        public byte[] GetSingZip(string xml, string fileName) { throw new NotSupportedException("pending"); }
    }
}
