// TEMPORARY: operations of issue 6 not yet written; each is moved into SMEVServiceStub.GisGmpRead.cs and deleted here.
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
        public string AddClientSignedServiceCatalog(string signedXml) { throw new NotSupportedException("pending"); }
        public string AddServiceCatalog(List<GISGMPServiceCatalog> catalog) { throw new NotSupportedException("pending"); }
        public string ClientRequestQuittanceChargeStatus(string signedXml) { throw new NotSupportedException("pending"); }
        public string GetChargeBillId(long chargeId) { throw new NotSupportedException("pending"); }
        public string GetRefundId(long refundId, DateTime refundDate) { throw new NotSupportedException("pending"); }
        public string GetRequestCatalogMessage() { throw new NotSupportedException("pending"); }
        public string GetRequestPaymentsByChargeMessage(string chargeId) { throw new NotSupportedException("pending"); }
        public string GetRequestQuittancesByChargeMessage(string chargeId) { throw new NotSupportedException("pending"); }
        public string GetRequestPaymentsByPeriodMessage(DateTime? beginDate, DateTime? endDate) { throw new NotSupportedException("pending"); }
        public string GetRequestQuittancesByPeriodMessage(DateTime? beginDate, DateTime? endDate) { throw new NotSupportedException("pending"); }
        public string GetRequestPaymentsFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) { throw new NotSupportedException("pending"); }
        public string GetRequestQuittancesFullMessage(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate) { throw new NotSupportedException("pending"); }
        public string GetRequestPaymentsOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) { throw new NotSupportedException("pending"); }
        public string GetRequestQuittancesOnListIdentifireMessage(List<string> payerIdentifiers, DateTime? beginDate) { throw new NotSupportedException("pending"); }
        public string GetRequestQuittanceChargeStatusMessage(GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public string GetServiceCatalogMessageForAdd(List<GISGMPServiceCatalog> catalog) { throw new NotSupportedException("pending"); }
        public ValidateResultSmevAgent IsChargeBillIdUnique(ParamSmevAgent param) { throw new NotSupportedException("pending"); }
        public string RequestCatalogSigned(string signedXml) { throw new NotSupportedException("pending"); }
        public int RequestChargeStatus(List<string> chargeIdentifiers) { throw new NotSupportedException("pending"); }
        public int RequestCharges(string payerIdentifier) { throw new NotSupportedException("pending"); }
        public int RequestChargesOnListIdentifire(List<string> payerIdentifiers) { throw new NotSupportedException("pending"); }
        public List<GISGMPPayment> RequestPaymentsByCharge(string chargeId, long inspId, long? typeQuery) { throw new NotSupportedException("pending"); }
        public List<GISGMPQuittance> RequestQuittancesByCharge(string chargeId, long inspId, long? typeQuery) { throw new NotSupportedException("pending"); }
        public List<GISGMPPayment> RequestPaymentsByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) { throw new NotSupportedException("pending"); }
        public List<GISGMPQuittance> RequestQuittancesByPeriod(DateTime? beginDate, DateTime? endDate, long inspId) { throw new NotSupportedException("pending"); }
        public List<GISGMPPayment> RequestPaymentsFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) { throw new NotSupportedException("pending"); }
        public List<GISGMPQuittance> RequestQuittancesFull(List<string> payerIdentifiers, List<string> chargeIdentifiers, DateTime? beginDate, DateTime? endDate, long inspId, long personId) { throw new NotSupportedException("pending"); }
        public PaymentsOnListIdentifireResult RequestPaymentsOnListIdentifire(List<string> payerIdentifiers, DateTime? beginDate, long? inspId, string epguId, long? personId) { throw new NotSupportedException("pending"); }
        public List<GISGMPPayment> RequestPaymentsSigned(string signedXml) { throw new NotSupportedException("pending"); }
        public List<GISGMPQuittance> RequestQuittancesSigned(string signedXml) { throw new NotSupportedException("pending"); }
        public List<string> RequestQuittanceChargeStatus(GISGMPCharge charge) { throw new NotSupportedException("pending"); }
        public QuittancesOnListIdentifireResult RequestQuittancesOnListIdentifire(long? questionId, List<string> payerIdentifiers, DateTime beginDate, long inspId, long personId) { throw new NotSupportedException("pending"); }
        public int RequestServiceCatalog() { throw new NotSupportedException("pending"); }
    }
}
