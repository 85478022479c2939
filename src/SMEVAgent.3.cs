/*
 * Forwards GIS GMP payment, quittance, charge, refund and service-catalog requests to
 * SMEVServiceClient and returns its results. Most methods follow one sequence: pass
 * CheckServiceVersion, open a UnitOfWork, read region options (blockSMEV, service address, signing
 * flag, ServerVersion, period), build a client from _nameEndPoint and the address, make one call,
 * then Close. The address comes from Current.AddressSmevService when it is not blank, and from the
 * addressSmevService region option otherwise. When signing applies, the client builds the request
 * message, SmevClientSigner signs it with Thumbprint, and a Signed variant of the call sends it.
 * Methods report a failed gate differently: an empty list, -1, an empty string, false, or an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using IS.Core.Data;
using IS.GTNExpert.Core.Data;
using IS.GTNExpert.DAL.Common;
using IS.GTNExpert.DAL.Common.SMEVServiceReference;
using IS.GTNExpert.Platform.Common;
using IS.GTNExpert.Platform.Core.Data;
using IS.GTNExpert.Platform.DAL.Common;
using IS.GTNExpert.Platform.Core.Data.Param;

namespace IS.GTNExpert.DAL.SMEV
{
	public partial class SMEVAgent
	{
		/// <summary>
		///		 Запрос квитанций по периоду
		/// </summary>
		/// <param name="beginDate"></param>
		/// <param name="endDate"></param>
		/// <returns></returns>
		public List<GISGMPQuittance> RequestQuittances(DateTime? beginDate, DateTime? endDate)
		{
			// Stays empty when the version check fails or blockSMEV is "1", so the caller cannot
			// tell either case from a period that has no quittances.
			List<GISGMPQuittance> result = new();
			SMEVQuestion checkException;

			// Only the boolean decides here. checkException is filled but not used by this
			// overload.
			if (CheckServiceVersion(out checkException) == false)
				return result;

			using (UnitOfWork unitOfWork = new(false))
			{
				var tmpDAO = new RegionOptionDAO(unitOfWork);

				// Only the exact value "1" blocks SMEV. Any other stored value, including an empty
				// one, lets the request go ahead.
				if (tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return result;

				var addressService = string.Empty;
				// A whitespace-only Current.AddressSmevService counts as blank, so the region
				// option supplies the address.
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);

				var isSignedSMEVToNSDI = tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.isSignSMEVToNSDI).ValueData == "1";

				var isSendSMEVToNSID =
					GISGMPHelper.CheckVersionGisGmpFromVersionSmev(tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.ServerVersion).ValueData);

				// Signing is used only when the flag is "1" and CheckVersionGisGmpFromVersionSmev
				// returns false for the stored ServerVersion. For example, flag "1" with a check
				// result of true takes the unsigned path.
				isSignedSMEVToNSDI = isSignedSMEVToNSDI && !isSendSMEVToNSID;

				if (isSignedSMEVToNSDI)
				{
					// The signed path builds the period message, signs it, and sends it. Unlike
					// the unsigned call, it passes no inspector id.
					result = workWithSMEV.RequestQuittancesSigned(SmevClientSigner.SignXmlOnClient(workWithSMEV.GetRequestQuittancesByPeriodMessage(beginDate, endDate), Thumbprint, false, false, null));
				}
				else
					result = workWithSMEV.RequestQuittancesByPeriod(beginDate, endDate, IS.GTNExpert.Platform.DAL.Common.Current.Inspector_Id).ToList();

				// Close is reached only if the service calls return normally. The using block
				// disposes the UnitOfWork either way.
				workWithSMEV.Close();
			}

			return result;
		}

		/// <summary>
		/// 		Запрос платежей по списку идентификаторов плательщиков
		/// </summary>
		/// <param name="payerIdentifiers">Список Иднтификаторов</param>
		/// <param name="inspector_Id">ИД инспектора (Если передан, то в запрос передается он, если нет текущий)</param>
		/// <param name="person_Id">ИД физ лица по которому были запрошены данные</param>
		/// <param name="resultShafl"></param>
		/// <returns></returns>
		public List<GISGMPPayment> RequestPayments(List<string> payerIdentifiers, long? inspector_Id, long? person_Id,
			bool? isUL, string epguId, out SMEVQuestion resultShafl, long? inspectorId = null)
		{
			List<GISGMPPayment> result = new();
			// resultShafl is assigned on every return path: the version-check result, a stored
			// SMEVQuestion, a summary of the result count, or an error description.
			resultShafl = new SMEVQuestion();
			SMEVQuestion checkException;

			// Unlike the quittance overloads, this method has no blockSMEV check, so it reaches
			// the service even when SMEV is blocked.
			if (CheckServiceVersion(out checkException) == false)
			{
				resultShafl = checkException;
				return result;
			}

			using (UnitOfWork unitOfWork = new(false))
			{
				// Every exception in this block is caught and reported through resultShafl instead
				// of being rethrown. The returned list holds whatever was assigned before the
				// failure, and it is empty if the service call itself threw.
				try
				{
					var addressService = string.Empty;
					if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
						addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
					else
						addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

					SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);

					// The ServerVersion option read here is read again after the call, when
					// resultShafl is chosen.
					var tmpDAO = new RegionOptionDAO(unitOfWork);
					var isSignedSMEVToNSDI = tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.isSignSMEVToNSDI).ValueData == "1";
					var isSendSMEVToNSID =
						GISGMPHelper.CheckVersionGisGmpFromVersionSmev(
							tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.ServerVersion).ValueData);

					isSignedSMEVToNSDI = isSignedSMEVToNSDI && !isSendSMEVToNSID;

					// periodInSMEV sets how many days back the payment search reaches from now.
					var periodDaysString = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.periodInSMEV);

					var periodDays = 0;
					// TryParse leaves 0 for missing or non-numeric text, so those cases fall
					// through to the default below. For example, "30" sets beginDate 30 days
					// before now, and "abc" or "0" sets it 365 days back.
					int.TryParse(periodDaysString.ValueData, out periodDays);

					if (periodDays == 0)
					{
						periodDays = 365;
					}

					// Uses local time (DateTime.Now), not UTC.
					var beginDate = DateTime.Now.AddDays(-periodDays);

					long? questionId = null;

					// The unsigned call takes the inspector id in this order: inspectorId if
					// given, then inspector_Id, then Current.Inspector_Id. The signed call passes
					// none of these ids, and it passes neither epguId nor person_Id.
					if (isSignedSMEVToNSDI)
					{
						// questionId is filled only by the unsigned call through its out
						// parameter, so after the signed call it is still null.
						result = workWithSMEV.RequestPaymentsSigned(
							SmevClientSigner.SignXmlOnClient(workWithSMEV.GetRequestPaymentsOnListIdentifireMessage(payerIdentifiers, beginDate),
							Thumbprint, false, false, null));
					}
					else
						result = workWithSMEV.RequestPaymentsOnListIdentifire(out questionId, payerIdentifiers, beginDate,
							inspectorId ?? inspector_Id ?? IS.GTNExpert.Platform.DAL.Common.Current.Inspector_Id, epguId, person_Id).ToList();

					// A stored question record is returned only when the version check is true and
					// the unsigned call produced an id. In every other case, resultShafl is built
					// from result.Count.
					if (GISGMPHelper.CheckVersionGisGmpFromVersionSmev(tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.ServerVersion).ValueData) && questionId.HasValue)
					{
						resultShafl = new SMEVQuestionDAO(unitOfWork).GetById(questionId.Value);
					}
					else if (result.Count > 0)
					{
						// For example, 3 payments give a short text that ends in "3" and a full
						// text that says 3 were loaded.
						resultShafl = new SMEVQuestion
						{
							ShortResultText = @"Платежи найдены. Количество платежей " + result.Count,
							ResultText = $"Загружено {result.Count} платежей по лицу."
						};
					}
					else
					{
						resultShafl = new SMEVQuestion
						{
							ShortResultText = @"Платежи отсутствую",
							ResultText = "Платежи по лицу отсутствуют."
						};
					}

					// Skipped when an exception is thrown above, because control jumps to the
					// catch block.
					workWithSMEV.Close();
				}
				catch (Exception e)
				{
					// The full exception message is stored twice: prefixed with _errorMessage in
					// ResultText, and on its own in ResultXml.
					resultShafl = new SMEVQuestion
					{
						ShortResultText = @"Ошибка",
						ResultText = _errorMessage + ExceptionHelper.GetFullMessage(e),
						ResultXml = ExceptionHelper.GetFullMessage(e)
					};
				}
			}

			return result;
		}

		/// <summary>
		///		 Запрос квитанций по списку идентификаторов плательщиков
		/// </summary>
		/// <param name="payerIdentifiers">Список Иднтификаторов</param>
		/// <returns></returns>
		public List<GISGMPQuittance> RequestQuittances(List<string> payerIdentifiers, long person_id)
		{
			List<GISGMPQuittance> result = new();
			SMEVQuestion checkException;
			// A failed version check throws ApplicationException with the ResultText here, while
			// the period overload returns an empty list.
			if (CheckServiceVersion(out checkException) == false)
				throw new ApplicationException(checkException.ResultText);


			using (UnitOfWork unitOfWork = new(false))
			{
				// A blocked SMEV still returns the empty list quietly rather than throwing.
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return result;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);

				var tmpDAO = new RegionOptionDAO(unitOfWork);
				var isSignedSMEVToNSDI = tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.isSignSMEVToNSDI).ValueData == "1";
				var isSendSMEVToNSID =
					GISGMPHelper.CheckVersionGisGmpFromVersionSmev(
						tmpDAO.Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.ServerVersion).ValueData);

				// Same rule as the other methods: signing only when the flag is "1" and the
				// ServerVersion check is false.
				isSignedSMEVToNSDI = isSignedSMEVToNSDI && !isSendSMEVToNSID;

				var periodDaysString = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.periodInSMEV);

				var periodDays = 0;
				int.TryParse(periodDaysString.ValueData, out periodDays);

				if (periodDays == 0)
				{
					periodDays = 365;
				}

				// Same window rule as RequestPayments: periodInSMEV days back from now, or 365
				// when the option is zero or unparseable.
				var beginDate = DateTime.Now.AddDays(-periodDays);

				if (isSignedSMEVToNSDI)
				{
					// The signed path sends only the identifiers and beginDate. The inspector and
					// person_id are not passed.
					result = workWithSMEV.RequestQuittancesSigned(
						SmevClientSigner.SignXmlOnClient(workWithSMEV.GetRequestQuittancesOnListIdentifireMessage(payerIdentifiers, beginDate),
							Thumbprint, false, false, null));
				}
				else
				{
					// questionId exists only inside this branch, is passed by ref, and is not read
					// after the call.
					long? questionId = null;
					result = workWithSMEV.RequestQuittancesOnListIdentifire(ref questionId, payerIdentifiers, beginDate,
						IS.GTNExpert.Platform.DAL.Common.Current.Inspector_Id, person_id).ToList();
				}

				workWithSMEV.Close();
			}

			return result;
		}

		/// <summary>
		///		Метод отправляет запрос на получение статусов обработки запросов к сервису начислений.
		/// </summary>
		/// <param name="payerIdentifiers"> Список идентификаторов начислений, для которых необходимо получить статусы. Минимальное кол-во элементов списка = 1.
		/// Максимальное кол-во элементов списка = 100.</param>
		/// <returns></returns>
		public int RequestCharges(List<string> payerIdentifiers)
		{
			// -1 means no request was sent: either the version check failed or blockSMEV is "1".
			// Otherwise the service's return value is passed through.
			int questionID = -1;

			if (CheckServiceVersion(out _) == false)
				return questionID;

			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return questionID;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);
				// This method has no signing branch and does not look at ServerVersion. The list
				// is passed as is, and its documented size limits are not checked here.
				questionID = workWithSMEV.RequestChargesOnListIdentifire(payerIdentifiers);

				workWithSMEV.Close();
			}

			return questionID;
		}

		/// <summary>
		///		Метод отправляет запрос на получение статусов обработки запросов к сервису начислений.
		/// </summary>
		/// <param name="chargeIdentifiers">
		///		Список идентификаторов начислений (chargeIdentifier),
		///		обработку для которых (в т.ч. и создание квитанций) нужно отменить
		///		Минимальное кол-во элементов списка = 1 Максимальное кол-во элементов списка = 10
		/// </param>
		/// <returns></returns>
		public int RequestChargeStatus(List<string> chargeIdentifiers)
		{
			int questionID = -1;
			SMEVQuestion checkException;
			// A failed version check throws, but a blocked SMEV returns -1. Callers must handle
			// both outcomes.
			if (CheckServiceVersion(out checkException) == false)
				throw new ApplicationException(checkException.ResultText);


			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return questionID;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);
				// Unsigned only. The identifiers go straight to the client's RequestChargeStatus.
				questionID = workWithSMEV.RequestChargeStatus(chargeIdentifiers);

				workWithSMEV.Close();
			}

			return questionID;
		}

		/// <summary>
		/// Запрос статуса квитанции по начислению
		/// </summary>
		/// <param name="gisgmpCharge"></param>
		/// <returns></returns>
		public List<string> RequestChargeQuittanceStatus(GISGMPCharge gisgmpCharge)
		{
			List<string> result = new();
			SMEVQuestion checkException;
			if (CheckServiceVersion(out checkException) == false)
				throw new ApplicationException(checkException.ResultText);

			// A charge whose IsSended is false is rejected before any database or service access.
			if (!gisgmpCharge.IsSended)
				throw new ApplicationException("Начисление не отправлено в ГИС ГМП");

			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return result;

				// The signing flag is used exactly as stored. Unlike the payment and quittance
				// methods, it is not combined with the ServerVersion check.
				var isSignSMEVToNSDI = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.isSignSMEVToNSDI).ValueData == "1";

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;


				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);

				if (isSignSMEVToNSDI)
				{
					var val = SmevClientSigner.SignXmlOnClient(workWithSMEV.GetRequestQuittanceChargeStatusMessage(gisgmpCharge), Thumbprint, false, false, null);
					// The signed path wraps the service's single string reply in a one-element
					// list. The unsigned path returns the client's list directly.
					result = new List<string> { workWithSMEV.ClientRequestQuittanceChargeStatus(val) };
				}
				else
				{
					result = workWithSMEV.RequestQuittanceChargeStatus(gisgmpCharge);
				}

				workWithSMEV.Close();
			}

			return result;
		}

		/// <summary>
		///		Метод отправляет запрос на получение статусов обработки запросов к сервису начислений.
		/// </summary>
		/// <param name="payerIdentifier">
		///		Идентификатор плательщика (payerIdentifier)
		/// </param>
		/// <returns></returns>
		public int RequestCharges(string payerIdentifier)
		{
			// Same contract as the list overload: -1 on a failed version check or a blocked SMEV.
			int questionID = -1;

			if (CheckServiceVersion(out _) == false)
				return questionID;

			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return questionID;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);
				// Sends one payer identifier, unsigned, and returns the service's value as the
				// result.
				questionID = workWithSMEV.RequestCharges(payerIdentifier);

				workWithSMEV.Close();
			}

			return questionID;
		}

		/// <summary>
		/// Проверяем, НЕ существует ли в системе начислений
		/// с таким же УИН во всей системе при попытке создания
		/// нового начисления
		/// </summary>
		/// <param name="param">Параметры проверки</param>
		/// <returns></returns>
		public ValidateResultSmevAgent IsChargeBillIdUnique(ParamSmevAgent param)
		{
			// A failed version check throws a plain Exception carrying ShortResultText, not
			// ResultText.
			if (CheckServiceVersion(out var checkException) == false)
				throw new Exception(checkException.ShortResultText);

			// The client comes from GetSMEVServiceClient, not from the address lookup. No
			// UnitOfWork is opened and no blockSMEV check is made.
			SMEVServiceClient workWithSMEV = GetSMEVServiceClient();
			ValidateResultSmevAgent result = workWithSMEV.IsChargeBillIdUnique(param);
			workWithSMEV.Close();
			return result;
		}

		/// <summary>
		/// Получает УИН (billId) в режиме плагина ГИС ГМП
		/// </summary>
		/// <param name="id">Ид Analytics.Data.GISGMPCharge</param>
		/// <returns></returns>
		public string GetChargeBillId(long id)
		{
			// Returns an empty string when the version check fails. Otherwise the work is done by
			// GetChargeBillIdWithoutChecking.
			if (CheckServiceVersion(out _) == false)
				return string.Empty;
			return GetChargeBillIdWithoutChecking(id);
		}

		/// <summary>
		/// Получает УИН (без проверки регионального параметра) особый случай отсутствия  GetRefundId (requestId для возвратов)
		/// </summary>
		/// <param name="id">Ид Analytics.Data.GISGMPCharge</param>
		/// <returns></returns>
		public string GetChargeBillIdWithoutChecking(long id)
		{
			// Skips both the version check and blockSMEV, and only resolves the address before
			// calling the service. This lets GetRefundId-style flows get a bill id even when the
			// regional gate would refuse.
			using (var unitOfWork = new UnitOfWork(false))
			{
				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);
				var workWithSMEVResult = workWithSMEV.GetChargeBillId(id);
				workWithSMEV.Close();
				return workWithSMEVResult;
			}
		}

		/// <summary>
		/// 		Получает уникальный номер запроса на заведение возврата (requestId)
		/// </summary>
		/// <param name="id">id возврата (Analytics.Data.GISGMPQuittance)</param>
		/// <returns></returns>
		public string GetRefundId(long id, DateTime refundDate)
		{
			if (CheckServiceVersion(out _) == false)
				return string.Empty;
			using (UnitOfWork unitOfWork = new(false))
			{
				// The address always comes from the region option. A non-blank
				// Current.AddressSmevService is not consulted here, unlike in the other methods.
				RegionOption addressService = new RegionOptionDAO(unitOfWork).Get(Platform.Common.PlatformRegionConstants.addressSmevService);
				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService.ValueData);
				var workWithSMEVResult = workWithSMEV.GetRefundId(id, refundDate);
				workWithSMEV.Close();
				return workWithSMEVResult;
			}
		}

		/// <summary>
		/// Returns false only when the version check fails. It returns true in every other case
		/// that does not throw, including when blockSMEV is "1" and nothing is sent.
		/// </summary>
		public bool AddServiceCatalog(List<GISGMPServiceCatalog> gisgmpServiceCatalog)
		{
			if (CheckServiceVersion(out _) == false)
				return false;

			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return true;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);

				// The signing flag is used as stored, with no ServerVersion check.
				var isSignSMEVToNSDI =
					new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.isSignSMEVToNSDI).ValueData == "1";

				if (isSignSMEVToNSDI)
				{
					// The third argument to SignXmlOnClient is true here, while every other call
					// in this class passes false.
					var val = SmevClientSigner.SignXmlOnClient(workWithSMEV.GetServiceCatalogMessageForAdd(gisgmpServiceCatalog), Thumbprint, true,
						false, null);
					workWithSMEV.AddClientSignedServiceCatalog(val);
				}
				else
				{
					workWithSMEV.AddServiceCatalog(gisgmpServiceCatalog);
				}

				workWithSMEV.Close();
			}

			return true;
		}

		/// <summary>
		/// Запрос справочника услуг ГИС ГПУ из СМЭВ
		/// </summary>
		/// <returns></returns>
		public int RequestServiceCatalog()
		{
			// -1 is returned when the version check fails or blockSMEV is "1". Otherwise the
			// service's value is returned.
			int result = -1;
			if (CheckServiceVersion(out _) == false)
				return result;

			using (UnitOfWork unitOfWork = new(false))
			{
				if (new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.blockSMEV).ValueData == "1")
					return result;

				var addressService = string.Empty;
				if (string.IsNullOrWhiteSpace(IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService))
					addressService = new RegionOptionDAO(unitOfWork).Get(IS.GTNExpert.Platform.Common.PlatformRegionConstants.addressSmevService).ValueData;
				else
					addressService = IS.GTNExpert.Platform.DAL.Common.Current.AddressSmevService;

				SMEVServiceClient workWithSMEV = new(_nameEndPoint, addressService);
				 // Unsigned call with no arguments. The service's return value becomes the result.
				 result = workWithSMEV.RequestServiceCatalog();
				workWithSMEV.Close();
			}

			return result;
		}
	}
}
