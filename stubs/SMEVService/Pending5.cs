// TEMPORARY: operations of issue 5 not yet written; each is moved into SMEVServiceStub.Agencies.cs and deleted here.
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
        public long AccreditationeRequest(string number, long inspId, long? personId, bool isDeclaration) { throw new NotSupportedException("pending"); }
        public long AccreditationRequestSmev3(string number, long? personId, long inspId, bool isDeclaration, string pguId) { throw new NotSupportedException("pending"); }
        public long FNSRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) { throw new NotSupportedException("pending"); }
        public long FNSFullRequest(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) { throw new NotSupportedException("pending"); }
        public long FNSRequestSmev3(bool isUL, long inspId, long? personId, string epguId, string inn, string ogrn, string ogrnip) { throw new NotSupportedException("pending"); }
        public long FederalLicenseRequest(string inn, string ogrn, long inspId, long? personId, string pguId) { throw new NotSupportedException("pending"); }
        public long FederalLicenseRequestSmev3(string inn, string ogrn, long? personId, long inspId, string pguId, string referenceMessageId) { throw new NotSupportedException("pending"); }
        public long FnsDivisionSendMessage(FnsDivisionRequestTypeEnum requestType, long? personId, long inspId, long inspectorateId, string pguId) { throw new NotSupportedException("pending"); }
        public long GetFNSResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) { throw new NotSupportedException("pending"); }
        public long GetFNSFullResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) { throw new NotSupportedException("pending"); }
        public long GetAdministrativeViolationResponse(bool isUL, long inspId, long? personId, string querySmevId, long? queryId) { throw new NotSupportedException("pending"); }
        public long MVDRequestSmev3(long? personId, long inspId, string epguId, string firstName, string surname, string middleName, DateTime? birthdate, string driverLicenseNum, string grz) { throw new NotSupportedException("pending"); }
        public long RequestAdministrativeViolation(bool isUL, long inspId, long? personId, long? operationId, string epguId, DateTime? birthdate, string driverLicenseNum, string surname, string firstName, string middleName, string numDoc, string grz, string uniqNumber) { throw new NotSupportedException("pending"); }
        public long RsaRequestSmev3(long inspId, long? personId, string pguId, string vin, string grz) { throw new NotSupportedException("pending"); }
        public long SendRosregisterQuery(RosregisterQueryParam param) { throw new NotSupportedException("pending"); }
    }
}
