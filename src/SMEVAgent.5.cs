/*
 * Sends payment charges, refunds and receipts through the SMEV service client and records each
 * outcome on the entity tracked in a fresh UnitOfWork. The two charge methods share one state kept
 * in PackageId, PackageDate and IsSended. With no stored package they send the charge and may poll
 * its status; with a stored package they either recheck it or refuse to resend. Region options
 * supply the service address, unless Current.AddressSmevService is set, and the mode flags, and
 * each outcome is saved before the method returns or throws. The receipt methods only send, and
 * they skip sending when region option 70 holds "1".
 */
using IS.Core.Data;
using IS.GTNExpert.Core.Common;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.Common.Delegates;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using System.Windows.Forms;

namespace IS.GTNExpert.DAL.SMEV
{
    public partial class SMEVAgent
    {
        /// <summary>
        ///     Отправить начисления платежей.
        /// </summary>
        /// <param name="gisgmpCharge">Начисление</param>
        public bool AddChargeAndSend(GISGMPCharge gisgmpCharge, CreateEpguStatus8WithSend func = null)
        {
            // Returns true when the charge ends up marked sent and false when a package is still
            // being processed and has been stored for a later call. Throws ApplicationException
            // when the service reports any other error, or when a same-day package is still
            // pending in role-version mode. The caller's object supplies the Id for reloading,
            // takes the ChangeDate stamp and is the data sent on the unsigned paths.
            using (var unitOfWork = new UnitOfWork(false))
            {
                string uri;
                // A non-blank Current.AddressSmevService wins; otherwise the address comes from
                // region option 68.
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    uri = new RegionOptionDAO(unitOfWork).Get(68).ValueData;
                else
                    uri = Current.AddressSmevService;

                var smev = new SMEVServiceClient(_nameEndPoint, uri);

                // Option 119 equal to "1" selects the branches where the service builds the XML,
                // it is signed locally with Thumbprint, and the signed message is sent back.
                var smevEsia = new RegionOptionDAO(unitOfWork).Get(119).ValueData == "1";

                //Версия роли ГИС ГМП в СМЭВ 3
                var roleVersionGisGmpSmev = GISGMPHelper.CheckVersionGisGmpFromVersionSmev(
                        new RegionOptionDAO(unitOfWork).Get(221).ValueData, false, true);

                // Single throws unless exactly one row has this Id. The entity is reloaded so that
                // every field change below is tracked by this unit of work and written by
                // SaveChanges.
                var gisgmpCharge2 = unitOfWork.DbSet<GISGMPCharge>().Single(x => x.Id == gisgmpCharge.Id);

                if (roleVersionGisGmpSmev)
                {
                    // In role-version mode a stored package counts as pending only on the day it
                    // was sent. A PackageDate of yesterday, or none, clears PackageId in memory,
                    // so the charge is resent below. A PackageDate of today keeps it, and the next
                    // check then throws the wait message.
                    if (gisgmpCharge2.PackageDate == null || gisgmpCharge2.PackageDate.Value.Date < DateTime.Now.Date)
                        gisgmpCharge2.PackageId = null;
                    else
                    {
                        // обновление даты в постановлении 
                        if (gisgmpCharge.ChangeDate == null)
                        {
                            // The caller's object is stamped as well as the tracked one, so the
                            // caller sees the new ChangeDate even when the wait exception below
                            // stops the save.
                            gisgmpCharge.ChangeDate = DateTime.Now;
                            gisgmpCharge2.ChangeDate = DateTime.Now;
                        }
                    }
                }

                // A stored package means an earlier send has not finished. Outside role-version
                // mode its status is checked; in role-version mode the call refuses to resend.
                if (!string.IsNullOrEmpty(gisgmpCharge2.PackageId))
                {
                    if (!roleVersionGisGmpSmev)
                    {
                        // A null result from either check means the package was accepted; any text
                        // is either an error or the pending-processing marker.
                        string error = null;

                        if (smevEsia)
                        {
                            // The status request is itself signed: the service builds the check
                            // message, it is signed locally with Thumbprint, and the signed
                            // message is sent back with the package id.
                            var xmlDataForSign = smev.GetCheckPackageMessage(gisgmpCharge2.PackageId);
                            var signedXmlDataCheck = SmevClientSigner.SignXmlOnClient(xmlDataForSign, Thumbprint);
                            error = smev.CheckPackageClientSigned(signedXmlDataCheck, gisgmpCharge2.PackageId);
                        }
                        else
                        {
                            error = smev.CheckPackage(gisgmpCharge2.PackageId);
                        }

                        smev.Close();

                        // Accepted: the package fields are cleared so the next call starts a fresh
                        // send, and the status callback runs only after the save.
                        if (error == null)
                        {
                            gisgmpCharge2.IsSended = true;
                            gisgmpCharge2.PackageId = null;
                            gisgmpCharge2.PackageDate = null;
                            unitOfWork.SaveChanges();

                            if (gisgmpCharge2.PguId != null && func != null)
                            {
                                //Обнавление статуса СМЭВ 3.
                                func(gisgmpCharge2.PguId);
                            }

                            return true;
                        }
                        // Any text without the pending marker is a final error. The package is
                        // forgotten and saved before throwing, so a later call sends the charge
                        // again.
                        if (!error.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                        {
                            gisgmpCharge2.PackageId = null;
                            gisgmpCharge2.PackageDate = null;
                            unitOfWork.SaveChanges();
                            throw new ApplicationException(error);
                        }

                        // Reached only with the pending marker, so the stored package is kept and
                        // the caller is told the charge is not yet done.
                        if (error != null)
                            return false;
                    }
                    else
                    {
                        // Same-day package in role-version mode: nothing is checked or saved
                        // before throwing.
                        smev.Close();
                        throw new ApplicationException("Дождитесь окончания обработки начисления");
                    }
                }
                else
                {
                    string packageId = null;
                    string check = null;
                    try
                    {
                        // The wait cursor is restored in finally even when a service call or
                        // signing throws.
                        Cursor.Current = Cursors.WaitCursor;
                        if (smevEsia)
                        {
                            // Outside role-version mode the signed send is followed at once by a
                            // signed status check, because that result decides whether the charge
                            // is stored as sent or as pending.
                            if (!roleVersionGisGmpSmev)
                            {
                                var xmlData = smev.GetChargeMessageForAdd(gisgmpCharge2);
                                var signedXmlData = SmevClientSigner.SignXmlOnClient(xmlData, Thumbprint, true);
                                packageId = smev.AddClientSignedCharge(signedXmlData, gisgmpCharge2.Id);

                                var xmlDataForSign = smev.GetCheckPackageMessage(packageId);
                                var signedXmlDataCheck = SmevClientSigner.SignXmlOnClient(xmlDataForSign, Thumbprint);
                                check = smev.CheckPackageClientSigned(signedXmlDataCheck, packageId);

                                // While the pending marker persists, the status is polled up to 12
                                // more times on the calling thread.
                                if (check != null && check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                    for (var i = 0; i < 12; i++)
                                    {
                                        // Waits 3 s before the first recheck, 5 s before the
                                        // second and 10 s before each later one, so the 12
                                        // rechecks add at most 3 + 5 + 10 × 10 = 108 seconds of
                                        // blocking.
                                        System.Threading.Thread.Sleep((i == 0 ? 3 : (i == 1 ? 5 : 10)) * 1000);

                                        var xmlDataForSignCheck = smev.GetCheckPackageMessage(packageId);
                                        var signedXmlDataCheckPackage = SmevClientSigner.SignXmlOnClient(xmlDataForSignCheck, Thumbprint);
                                        check = smev.CheckPackageClientSigned(signedXmlDataCheckPackage, packageId);

                                        // Stops once the check returns null or any text other than
                                        // the pending marker; after the last pass check may still
                                        // hold the marker.
                                        if (check == null || !check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                            break;
                                    }
                            }
                            else
                            {
                                // In role-version mode the unsigned AddCharge is used even when
                                // option 119 is set, and its package id is stored below without a
                                // status check.
                                packageId = smev.AddCharge(gisgmpCharge);
                            }
                        }
                        else
                        {
                            // Without option 119 the send returns either a package id or null, and
                            // no status check follows here.
                            packageId = smev.AddCharge(gisgmpCharge);
                        }
                        smev.Close();
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }

                    // The outcome is taken from check in the signed non-role path and from
                    // packageId in the others.
                    if (smevEsia)
                    {
                        if (!roleVersionGisGmpSmev)
                        {
                            // Accepted within the polling window: the charge is marked sent.
                            if (check == null)
                            {
                                // Setting the value through the change tracker and flagging it
                                // modified makes the UPDATE include PackageId as null even if the
                                // tracker saw no change.
                                unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).CurrentValue = null;
                                unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).IsModified = true;
                                gisgmpCharge2.IsSended = true;
                                unitOfWork.SaveChanges();

                                if (gisgmpCharge2.PguId != null && func != null)
                                {
                                    //Обнавление статуса СМЭВ 3.
                                    func(gisgmpCharge2.PguId);
                                }

                                return true;
                            }
                            // Final error: IsSended false is saved and no package id is stored, so
                            // the next call sends again rather than checking.
                            if (!check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                            {
                                gisgmpCharge2.IsSended = false;
                                unitOfWork.SaveChanges();
                                throw new ApplicationException(check);
                            }
                            // Still pending after polling: the new package id and send time are
                            // stored, and the next call takes the status-check branch above.
                            gisgmpCharge2.PackageId = packageId;
                            gisgmpCharge2.PackageDate = DateTime.Now;
                            gisgmpCharge2.IsSended = false;
                            unitOfWork.SaveChanges();
                            return false;
                        }
                        // Role-version mode with signing: the package id is stored with the send
                        // time, so the same-day check on the next call waits for it.
                        gisgmpCharge2.IsSended = false;
                        gisgmpCharge2.PackageId = packageId;
                        gisgmpCharge2.PackageDate = DateTime.Now;
                        unitOfWork.SaveChanges();
                        return false;
                    }
                    // Unsigned path: a returned package id means the service has not finished, so
                    // it is stored as pending with the send time and with ErrorText cleared.
                    if (packageId != null)
                    {
                        gisgmpCharge2.IsSended = false;
                        gisgmpCharge2.PackageId = packageId;
                        gisgmpCharge2.PackageDate = DateTime.Now;
                        gisgmpCharge2.ErrorText = null;
                        unitOfWork.SaveChanges();
                        return false;
                    }

                    // A null package id from AddCharge is taken as immediate acceptance: the
                    // charge is marked sent, ErrorText is cleared and PackageId is forced to null.
                    gisgmpCharge2.IsSended = true;
                    gisgmpCharge2.ErrorText = null;
                    unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).CurrentValue = null;
                    unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).IsModified = true;
                    unitOfWork.SaveChanges();

                    if (gisgmpCharge2.PguId != null && func != null)
                        func(gisgmpCharge2.PguId);
                }
            }

            // Reached only after the unsigned immediate-acceptance path; every other path returns
            // or throws earlier.
            return true;
        }

        public bool AddChargeKrasn(GISGMPCharge gisgmpCharge, CreateEpguStatus8WithSend func = null)
        {
            var question = new SMEVQuestion();

            // Sets the shared Current.RegionCode before any option is read, and the value stays
            // set after the method returns. Otherwise this follows AddChargeAndSend, except that
            // ChangeDate is not stamped and the signed send with polling runs regardless of
            // role-version mode.
            Current.RegionCode = (byte)RG.Krasnoyarsk;
            using (var unitOfWork = new UnitOfWork(false))
            {
                string uri;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    uri = new RegionOptionDAO(unitOfWork).Get(68).ValueData;
                else
                    uri = Current.AddressSmevService;

                var smev = new SMEVServiceClient(_nameEndPoint, uri);

                var smevEsia = new RegionOptionDAO(unitOfWork).Get(119).ValueData == "1";

                //Версия роли ГИС ГМП в СМЭВ 3
                var roleVersionGisGmpSmev = GISGMPHelper.CheckVersionGisGmpFromVersionSmev(
                        new IS.GTNExpert.DAL.Common.RegionOptionDAO(unitOfWork).Get(221).ValueData,
                        false, true);

                // Reloaded so the outcome fields below are tracked and saved; Single throws unless
                // exactly one row has this Id.
                var gisgmpCharge2 = unitOfWork.DbSet<GISGMPCharge>().Single(x => x.Id == gisgmpCharge.Id);

                if (roleVersionGisGmpSmev)
                {
                    // A package from an earlier day, or with no date, is dropped in memory so the
                    // charge is resent; a same-day package makes the call throw below.
                    if (gisgmpCharge2.PackageDate == null || gisgmpCharge2.PackageDate.Value.Date < DateTime.Now.Date)
                        gisgmpCharge2.PackageId = null;
                }

                // Unlike AddChargeAndSend, which uses IsNullOrEmpty, an empty-string PackageId
                // here counts as a stored package and goes to the status check.
                if (gisgmpCharge2.PackageId != null)
                {
                    if (!roleVersionGisGmpSmev)
                    {
                        string error = null;

                        if (smevEsia)
                        {
                            var xmlDataForSign = smev.GetCheckPackageMessage(gisgmpCharge2.PackageId);
                            var signedXmlDataCheck = SmevClientSigner.SignXmlOnClient(xmlDataForSign, Thumbprint);
                            error = smev.CheckPackageClientSigned(signedXmlDataCheck, gisgmpCharge2.PackageId);
                        }
                        else
                        {
                            error = smev.CheckPackage(gisgmpCharge2.PackageId);
                        }

                        smev.Close();

                        // Null means accepted: the package fields are cleared and saved before the
                        // optional status callback.
                        if (error == null)
                        {
                            gisgmpCharge2.IsSended = true;
                            gisgmpCharge2.PackageId = null;
                            gisgmpCharge2.PackageDate = null;
                            unitOfWork.SaveChanges();

                            if (gisgmpCharge2.PguId != null && func != null)
                                func(gisgmpCharge2.PguId);

                            return true;
                        }
                        // Text without the pending marker drops and saves the package, then
                        // throws; with the marker the package stays stored and false is returned.
                        if (!error.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                        {
                            gisgmpCharge2.PackageId = null;
                            gisgmpCharge2.PackageDate = null;
                            unitOfWork.SaveChanges();
                            throw new ApplicationException(error);
                        }

                        if (error != null)
                            return false;
                    }
                    else
                    {
                        smev.Close();
                        throw new ApplicationException("Дождитесь окончания обработки начисления");
                    }
                }
                else
                {
                    string packageId = null;
                    string check = null;
                    try
                    {
                        Cursor.Current = Cursors.WaitCursor;
                        // The signed send is always followed by a signed status check and the same
                        // polling as in AddChargeAndSend: up to 12 rechecks over at most 108
                        // seconds.
                        if (smevEsia)
                        {
                            var xmlData = smev.GetChargeMessageForAdd(gisgmpCharge2);
                            var signedXmlData = SmevClientSigner.SignXmlOnClient(xmlData, Thumbprint, true);
                            packageId = smev.AddClientSignedCharge(signedXmlData, gisgmpCharge2.Id);

                            var xmlDataForSign = smev.GetCheckPackageMessage(packageId);
                            var signedXmlDataCheck = SmevClientSigner.SignXmlOnClient(xmlDataForSign, Thumbprint);
                            check = smev.CheckPackageClientSigned(signedXmlDataCheck, packageId);

                            if (check != null && check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                for (var i = 0; i < 12; i++)
                                {
                                    System.Threading.Thread.Sleep((i == 0 ? 3 : (i == 1 ? 5 : 10)) * 1000);

                                    var xmlDataForSignCheck = smev.GetCheckPackageMessage(packageId);
                                    var signedXmlDataCheckPackage = SmevClientSigner.SignXmlOnClient(xmlDataForSignCheck, Thumbprint);
                                    check = smev.CheckPackageClientSigned(signedXmlDataCheckPackage, packageId);

                                    if (check == null || !check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                                        break;
                                }
                        }
                        else
                        {
                            packageId = smev.AddCharge(gisgmpCharge);
                        }
                        smev.Close();
                    }
                    finally
                    {
                        Cursor.Current = Cursors.Default;
                    }

                    // Signed path: a null check means accepted, non-pending text is thrown after
                    // saving IsSended false, and a pending result stores the package id with the
                    // current time.
                    if (smevEsia)
                    {
                        if (check == null)
                        {
                            // Flagging the property modified forces PackageId = null into the
                            // UPDATE.
                            unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).CurrentValue = null;
                            unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).IsModified = true;
                            gisgmpCharge2.IsSended = true;
                            unitOfWork.SaveChanges();

                            if (gisgmpCharge2.PguId != null && func != null)
                                func(gisgmpCharge2.PguId);

                            return true;
                        }
                        if (!check.Contains("Обработка начисления еще НЕ ЗАВЕРШЕНА"))
                        {
                            gisgmpCharge2.IsSended = false;
                            unitOfWork.SaveChanges();
                            throw new ApplicationException(check);
                        }
                        gisgmpCharge2.PackageId = packageId;
                        gisgmpCharge2.PackageDate = DateTime.Now;
                        gisgmpCharge2.IsSended = false;
                        unitOfWork.SaveChanges();
                        return false;
                    }
                    // Unsigned path: a package id means pending and null means accepted, as in
                    // AddChargeAndSend.
                    if (packageId != null)
                    {
                        gisgmpCharge2.IsSended = false;
                        gisgmpCharge2.PackageId = packageId;
                        gisgmpCharge2.PackageDate = DateTime.Now;
                        gisgmpCharge2.ErrorText = null;
                        unitOfWork.SaveChanges();
                        return false;
                    }

                    gisgmpCharge2.IsSended = true;
                    gisgmpCharge2.ErrorText = null;
                    unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).CurrentValue = null;
                    unitOfWork._context.Entry(gisgmpCharge2).Property(u => u.PackageId).IsModified = true;
                    unitOfWork.SaveChanges();

                    if (gisgmpCharge2.PguId != null && func != null)
                        func(gisgmpCharge2.PguId);
                }
            }

            return true;
        }

        /// <summary>
        ///     Отправить возврат
        /// </summary>
        /// <param name="gisgmpRefund">Возврат платежей</param>
        public bool AddRefund(GISGMPRefund gisgmpRefund)
        {
            // The version check runs before any database work; when it fails, its ResultText
            // becomes the exception message.
            var question = new SMEVQuestion();
            if (!CheckServiceVersion(out question))
                throw new ApplicationException(question.ResultText);

            using (var unitOfWork = new UnitOfWork(false))
            {
                // The address always comes from region option 68 here; Current.AddressSmevService
                // is not consulted.
                var uri = new RegionOptionDAO(unitOfWork).Get(68);

                var smev = new SMEVServiceClient(_nameEndPoint, uri.ValueData);

                var gisgmpRefund2 = unitOfWork.DbSet<GISGMPRefund>().Single(x => x.Id == gisgmpRefund.Id);

                var smevEsia = new RegionOptionDAO(unitOfWork).Get(119).ValueData == "1";

                // A stored PackageId blocks a resend until it is cleared; unlike charges, no date
                // or status check is made.
                if (gisgmpRefund2.PackageId != null)
                    throw new ApplicationException("Дождитесь окончания обработки!");

                string packageId = null;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // Both branches make the same unsigned call, so option 119 does not change the
                    // request.
                    if (smevEsia)
                    {
                        packageId = smev.AddRefund(gisgmpRefund);
                    }
                    else
                    {
                        packageId = smev.AddRefund(gisgmpRefund);
                    }
                }
                finally
                {
                    // Close runs in finally, before the cursor is restored, whether or not
                    // AddRefund throws.
                    smev.Close();
                    Cursor.Current = Cursors.Default;
                }

                // A returned package id means the refund is pending: it is stored without a send
                // date and false is returned. Null means accepted, and PackageId is forced to null
                // in the update.
                if (packageId != null)
                {
                    gisgmpRefund2.IsSended = false;
                    gisgmpRefund2.PackageId = packageId;
                    gisgmpRefund2.ErrorText = null;
                    unitOfWork.SaveChanges();
                    return false;
                }

                gisgmpRefund2.IsSended = true;
                gisgmpRefund2.ErrorText = null;
                unitOfWork._context.Entry(gisgmpRefund2).Property(u =>u.PackageId).CurrentValue = null;
                unitOfWork._context.Entry(gisgmpRefund2).Property(u => u.PackageId).IsModified = true;
                unitOfWork.SaveChanges();
            }

            return true;
        }

        /// <summary>
        ///     Отправить квитанцию
        /// </summary>
        /// <param name="chargeIdentifire">УИН протокола или постановления, имеющегося в ГИС ГМП</param>
        /// <param name="paymentIdentifire">Идентификатор платежа, связанного с начислением,принятым или найденным в ГИС ГМП</param>
        public void SendQuittance(string chargeIdentifire, string[] paymentIdentifire, out long? smevId)
        {
            // smevId stays null whenever the method returns early.
            smevId = null;

            var question = new SMEVQuestion();
            // Unlike AddRefund, a failed version check returns silently, and option 70 set to "1"
            // also ends the call without sending.
            if (!CheckServiceVersion(out question))
                return;

            using (var unitOfWork = new UnitOfWork(false))
            {
                if (new RegionOptionDAO(unitOfWork).Get(70).ValueData == "1") return;

                string uri;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    uri = new RegionOptionDAO(unitOfWork).Get(68).ValueData;
                else
                    uri = Current.AddressSmevService;

                var smev = new SMEVServiceClient(_nameEndPoint, uri);

                // ToList throws ArgumentNullException for a null paymentIdentifire. The id
                // returned by the service, which may be null, is passed out to the caller.
                smevId = smev.SendQuittance(chargeIdentifire, paymentIdentifire.ToList(), Current.Inspector_Id);

                smev.Close();
            }
        }

        /// <summary>
        ///     Отправить квитанцию без платежей
        /// </summary>
        /// <param name="chargeIdentifire">УИН протокола или постановления, имеющегося в ГИС ГМП</param>
        public void SendQuittanceWithoutPayments(string chargeIdentifire)
        {
            var question = new SMEVQuestion();
            if (!CheckServiceVersion(out question))
                return;

            using (var unitOfWork = new UnitOfWork(false))
            {
                // Same early exits and address choice as SendQuittance, but no identifier is
                // returned to the caller.
                if (new RegionOptionDAO(unitOfWork).Get(70).ValueData == "1") return;

                string uri;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    uri = new RegionOptionDAO(unitOfWork).Get(68).ValueData;
                else
                    uri = Current.AddressSmevService;

                var smev = new SMEVServiceClient(_nameEndPoint, uri);

                smev.SendQuittanceWithoutPayment(chargeIdentifire, Current.Inspector_Id);

                smev.Close();
            }
        }

        /// <summary>
        ///     Отправить квитанцию об аннулировании
        /// </summary>
        /// <param name="chargeIdentifire">УИН протокола или постановления, имеющегося в ГИС ГМП</param>
        /// <param name="paymentIdentifire">Идентификатор платежа, связанный с начислением</param>
        public void SendAnnulmentQuittance(string chargeIdentifire, string[] paymentIdentifire)
        {
            var question = new SMEVQuestion();
            if (!CheckServiceVersion(out question))
                return;
            using (var unitOfWork = new UnitOfWork(false))
            {
                if (new RegionOptionDAO(unitOfWork).Get(70).ValueData == "1") return;

                string uri;
                if (string.IsNullOrWhiteSpace(Current.AddressSmevService))
                    uri = new RegionOptionDAO(unitOfWork).Get(68).ValueData;
                else
                    uri = Current.AddressSmevService;

                var smev = new SMEVServiceClient(_nameEndPoint, uri);

                // The payment variant is used only when the array has an element and its first
                // entry is not null. For example, { "a", null } sends both entries, while {} or {
                // null } falls back to the call without payments.
                if (paymentIdentifire.Any() && paymentIdentifire[0] != null)
                    smev.SendAnnulmentQuittance(chargeIdentifire, paymentIdentifire.ToList(), Current.Inspector_Id);
                else
                    smev.SendAnnulmentQuittanceWithoutPayment(chargeIdentifire, Current.Inspector_Id);

                smev.Close();
            }
        }
    }
}
