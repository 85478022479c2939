// TEMPORARY: operations of issue 7 not yet written; each is moved into SMEVServiceStub.GisGmpSend.cs and deleted here.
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
        public string AddCharge(GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public string AddClientSignedCharge(string signedXml, long chargeId) { throw new NotSupportedException("pending"); }
        public string AddClientSignedChargeSmev3(string signedXml, GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public string AddRefund(GISGMPRefund refund) { throw new NotSupportedException("pending"); }
        public string CheckPackage(string packageId) { throw new NotSupportedException("pending"); }
        public string CheckPackageClientSigned(string signedXml, string packageId) { throw new NotSupportedException("pending"); }
        public string GetChargeMessageForAdd(GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public string GetChargeMessageForAddSmev3(out string packageId, GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public string GetCheckPackageMessage(string packageId) { throw new NotSupportedException("pending"); }
        public long? SendAnnulmentQuittance(string chargeId, List<string> paymentIds, long inspId) { throw new NotSupportedException("pending"); }
        public long? SendAnnulmentQuittanceWithoutPayment(string chargeId, long inspId) { throw new NotSupportedException("pending"); }
        public long? SendQuittance(string chargeId, List<string> paymentIds, long inspId) { throw new NotSupportedException("pending"); }
        public long? SendQuittanceWithoutPayment(string chargeId, long inspId) { throw new NotSupportedException("pending"); }
    }
}
