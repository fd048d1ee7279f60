/*
 * Loads a notification's stored definition through an INotificationDetailsDAL taken from
 * DALImplementationFactory, then replaces the placeholder content and destination objects it comes
 * back with by fully loaded, type-specific ones. Every public lookup checks its string arguments
 * first, and the tenant-aware overloads repeat a query without the tenant when the tenant query
 * finds nothing. The two private fillers change the NotificationDetails in place; content is
 * filled before destination, and the content filler also attaches a template fetched through
 * INotificationTemplateDAL. A DbException comes out as a NotificationException that carries the
 * ids, while other exceptions pass through unwrapped.
 */
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Library.Encryption;
using NorbeVex.Notification.DAL;
using NorbeVex.Notification.Model;
using System;
using System.Data.Common;
using System.Globalization;
using System.Security.Cryptography;
namespace NorbeVex.Notification.NotificationManager
{
	/// <summary>
	/// Holds no fields; each public call asks the factory for the DAL instance it uses and passes
	/// that same instance on to the fillers.
	/// </summary>
	public class DefaultNotificationDetailsManager : INotificationDetailsManager
	{
		/// <summary>
		/// Returns null when the DAL returns null for the id. Otherwise content and destination are
		/// each replaced only if the DAL gave a non-null placeholder for them, and the content
		/// keeps whatever LocaleId the DAL set, which then picks the template locale.
		/// </summary>
		public NotificationDetails GetNotificationDetails(string notificationId)
		{
			if (string.IsNullOrEmpty(notificationId))
			{
				throw new ArgumentNullException("notificationId", "Notification Id is null or empty.");
			}
			NotificationDetails result;
			try
			{
				INotificationDetailsDAL notificationDetailsDAL = (INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL));
				NotificationDetails notificationDetails = notificationDetailsDAL.GetNotificationDetails(notificationId);
				if (notificationDetails != null)
				{
					// Content goes first because its filler reads LocaleId from the placeholder
					// before swapping it out; the destination filler does not depend on the
					// result.
					if (notificationDetails.NotificationContent != null)
					{
						DefaultNotificationDetailsManager.FillNotificationContentDetails(notificationDetails, notificationDetailsDAL);
					}
					if (notificationDetails.NotificationDestination != null)
					{
						DefaultNotificationDetailsManager.FillNotificationDestinationDetails(notificationDetails, notificationDetailsDAL);
					}
				}
				result = notificationDetails;
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Id : {0}", new object[]
				{
					notificationId
				}), innerException);
			}
			return result;
		}
		/// <summary>
		/// Queries the master lookup with string.Empty as the tenant argument and returns whatever
		/// the DAL yields, null or empty included, without any fallback.
		/// </summary>
		public string GetNotificationIdFromNotificationMaster(string notificationId)
		{
			if (string.IsNullOrEmpty(notificationId))
			{
				throw new ArgumentNullException("notificationId", "Notification Id is null or empty.");
			}
			string notificationIdFromNotificationMaster;
			try
			{
				notificationIdFromNotificationMaster = ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetNotificationIdFromNotificationMaster(notificationId, string.Empty);
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Master Id : {0}", new object[]
				{
					notificationId
				}), innerException);
			}
			return notificationIdFromNotificationMaster;
		}
		/// <summary>
		/// Two-step lookup on one DAL instance: first with the given tenant, then, if that yields
		/// null or empty, again with string.Empty as the tenant.
		/// </summary>
		public string GetNotificationIdFromNotificationMaster(string notificationId, string tenantId)
		{
			if (string.IsNullOrEmpty(notificationId))
			{
				throw new ArgumentNullException("notificationId", "Notification Id is null or empty.");
			}
			if (string.IsNullOrEmpty(tenantId))
			{
				throw new ArgumentNullException("tenantId", "Tenant Id is null or empty.");
			}
			string result;
			try
			{
				INotificationDetailsDAL notificationDetailsDAL = (INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL));
				string text = notificationDetailsDAL.GetNotificationIdFromNotificationMaster(notificationId, tenantId);
				// Example: ("N1", "T7") is tried first; an empty answer leads to ("N1", ""), and
				// that second answer is returned even if it is also empty.
				if (string.IsNullOrEmpty(text))
				{
					text = notificationDetailsDAL.GetNotificationIdFromNotificationMaster(notificationId, string.Empty);
				}
				result = text;
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Master Id : {0}", new object[]
				{
					notificationId
				}), innerException);
			}
			return result;
		}
		/// <summary>
		/// Single-step name lookup with string.Empty as the tenant; the DAL result goes back
		/// unchanged.
		/// </summary>
		public string GetNotificationIdByNotificationName(string notificationName)
		{
			if (string.IsNullOrEmpty(notificationName))
			{
				throw new ArgumentNullException("notificationName", "notification Name is null or empty.");
			}
			string notificationIdByNotificationName;
			try
			{
				notificationIdByNotificationName = ((INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL))).GetNotificationIdByNotificationName(notificationName, string.Empty);
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Master Id : {0}", new object[]
				{
					notificationName
				}), innerException);
			}
			return notificationIdByNotificationName;
		}
		/// <summary>
		/// Same fallback pattern as the tenant-aware id lookup, keyed by notification name instead
		/// of id.
		/// </summary>
		public string GetNotificationIdByNotificationName(string notificationName, string tenantId)
		{
			if (string.IsNullOrEmpty(notificationName))
			{
				throw new ArgumentNullException("notificationName", "notification Name is null or empty.");
			}
			if (string.IsNullOrEmpty(tenantId))
			{
				throw new ArgumentNullException("tenantId", "Tenant Id is null or empty.");
			}
			string result;
			try
			{
				INotificationDetailsDAL notificationDetailsDAL = (INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL));
				string text = notificationDetailsDAL.GetNotificationIdByNotificationName(notificationName, tenantId);
				if (string.IsNullOrEmpty(text))
				{
					text = notificationDetailsDAL.GetNotificationIdByNotificationName(notificationName, string.Empty);
				}
				result = text;
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Master Name : {0}", new object[]
				{
					notificationName
				}), innerException);
			}
			return result;
		}
		/// <summary>
		/// Passes string.Empty as the locale, and that value reaches the template query unchanged.
		/// </summary>
		public NotificationDetails GetNotificationDetails(string notificationId, string tenantId)
		{
			return this.GetNotificationDetails(notificationId, tenantId, string.Empty);
		}
		/// <summary>
		/// Both ids are required; the locale is not checked and may be null or empty.
		/// </summary>
		public NotificationDetails GetNotificationDetails(string notificationId, string tenantId, string localeId)
		{
			if (string.IsNullOrEmpty(notificationId))
			{
				throw new ArgumentNullException("notificationId", "Notification Id is null or empty.");
			}
			if (string.IsNullOrEmpty(tenantId))
			{
				throw new ArgumentNullException("tenantId", "Tenant Id is null or empty.");
			}
			NotificationDetails result;
			try
			{
				INotificationDetailsDAL notificationDetailsDAL = (INotificationDetailsDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationDetailsDAL));
				// The tenant-less DAL overload runs only when the tenant query returns null, so
				// ("N1", "T7") with no tenant row falls back to the row found for "N1" alone.
				NotificationDetails notificationDetails = notificationDetailsDAL.GetNotificationDetails(notificationId, tenantId) ?? notificationDetailsDAL.GetNotificationDetails(notificationId);
				if (notificationDetails != null)
				{
					if (notificationDetails.NotificationContent != null)
					{
						// Has to be written onto the placeholder before filling, because the
						// filler captures LocaleId from it. This code passes the value only into
						// the template query, not onto the replacement content object.
						notificationDetails.NotificationContent.LocaleId = localeId;
						DefaultNotificationDetailsManager.FillNotificationContentDetails(notificationDetails, notificationDetailsDAL);
					}
					if (notificationDetails.NotificationDestination != null)
					{
						DefaultNotificationDetailsManager.FillNotificationDestinationDetails(notificationDetails, notificationDetailsDAL);
					}
				}
				result = notificationDetails;
			}
			catch (DbException innerException)
			{
				throw new NotificationException(string.Format(CultureInfo.InvariantCulture, "Exception while getting Notification Details. Notification Id : {0}, Tenant Id : {1}", new object[]
				{
					notificationId,
					tenantId
				}), innerException);
			}
			return result;
		}
		/// <summary>
		/// Swaps the placeholder destination, chosen by its NotificationDestinationType, for the
		/// record loaded by its NotificationDestinationId. Email and FTP records have their stored
		/// password run through DecryptPassword. Batch types wrap the same loaded record in a new
		/// batch object's CommonNotificationDestination. Fax and unrecognised types leave the
		/// destination null.
		/// </summary>
		private static void FillNotificationDestinationDetails(NotificationDetails notificationDetails, INotificationDetailsDAL notificationDal)
		{
			// Resolved on every call, including the system-notification and fax branches that
			// never use it.
			IPasswordEncrptionService passwordEncrptionService = (IPasswordEncrptionService)NorbeVex.Library.ServiceLocator.GetServiceImplementation(typeof(IPasswordEncrptionService));
			NotificationDestinationType notificationDestinationType = notificationDetails.NotificationDestination.NotificationDestinationType;
			switch (notificationDestinationType)
			{
			case NotificationDestinationType.Email:
			{
				NorbeVex.Notification.Model.Dispatch.EmailDestination emailDestinationDetails = notificationDal.GetEmailDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				// The loaded record now holds DecryptPassword's output in place of the stored SMTP
				// password, and that record becomes the destination.
				emailDestinationDetails.SmtpPassword = passwordEncrptionService.DecryptPassword(string.Empty, emailDestinationDetails.SmtpPassword);
				notificationDetails.NotificationDestination = emailDestinationDetails;
				return;
			}
			case NotificationDestinationType.BatchEmail:
			{
				// The id is read from the placeholder before the final assignment, because after
				// that the placeholder is no longer reachable from notificationDetails.
				NorbeVex.Notification.Model.Dispatch.BatchEmailDestination batchEmailDestination = new NorbeVex.Notification.Model.Dispatch.BatchEmailDestination();
				NorbeVex.Notification.Model.Dispatch.EmailDestination emailDestinationDetails = notificationDal.GetEmailDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				emailDestinationDetails.SmtpPassword = passwordEncrptionService.DecryptPassword(string.Empty, emailDestinationDetails.SmtpPassword);
				batchEmailDestination.CommonNotificationDestination = emailDestinationDetails;
				notificationDetails.NotificationDestination = batchEmailDestination;
				return;
			}
			// FTP and SFTP share one loader and one decryption step.
			case NotificationDestinationType.Ftp:
			case NotificationDestinationType.Sftp:
			{
				NorbeVex.Notification.Model.Dispatch.FtpDestination ftpDestinationDetails = notificationDal.GetFtpDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				ftpDestinationDetails.Password = passwordEncrptionService.DecryptPassword(string.Empty, ftpDestinationDetails.Password);
				notificationDetails.NotificationDestination = ftpDestinationDetails;
				return;
			}
			// Batch FTP and batch SFTP share a branch as well, each wrapping the decrypted FTP
			// record.
			case NotificationDestinationType.BatchFtp:
			case NotificationDestinationType.BatchSftp:
			{
				NorbeVex.Notification.Model.Dispatch.BatchFtpDestination batchFtpDestination = new NorbeVex.Notification.Model.Dispatch.BatchFtpDestination();
				NorbeVex.Notification.Model.Dispatch.FtpDestination ftpDestinationDetails = notificationDal.GetFtpDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				ftpDestinationDetails.Password = passwordEncrptionService.DecryptPassword(string.Empty, ftpDestinationDetails.Password);
				batchFtpDestination.CommonNotificationDestination = ftpDestinationDetails;
				notificationDetails.NotificationDestination = batchFtpDestination;
				return;
			}
			// Same outcome as the default branch, so callers receive a notification with no
			// destination.
			case NotificationDestinationType.Fax:
				notificationDetails.NotificationDestination = null;
				return;
			// System-notification destinations are loaded without any password handling.
			case NotificationDestinationType.SystemNotification:
				notificationDetails.NotificationDestination = notificationDal.GetSystemNotificationDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				return;
			case NotificationDestinationType.BatchSystemNotification:
			{
				NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination batchSystemNotificationDestination = new NorbeVex.Notification.Model.Dispatch.BatchSystemNotificationDestination();
				batchSystemNotificationDestination.CommonNotificationDestination = notificationDal.GetSystemNotificationDestinationDetails(notificationDetails.NotificationDestination.NotificationDestinationId);
				notificationDetails.NotificationDestination = batchSystemNotificationDestination;
				return;
			}
			default:
				notificationDetails.NotificationDestination = null;
				return;
			}
		}
		/// <summary>
		/// Text and BatchText use the text loader, File and BatchFile use the file loader, and both
		/// system-notification types use the system loader. Report and unrecognised types set the
		/// content to null. Unlike destinations, batch content is not wrapped in a separate batch
		/// object.
		/// </summary>
		private static void FillNotificationContentDetails(NotificationDetails notificationDetails, INotificationDetailsDAL notificationDal)
		{
			// Captured here because the switch below replaces the object that holds it.
			string localeId = notificationDetails.NotificationContent.LocaleId;
			switch (notificationDetails.NotificationContent.ContentType)
			{
			case NotificationContentType.Text:
				notificationDetails.NotificationContent = notificationDal.GetTextContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.File:
				notificationDetails.NotificationContent = notificationDal.GetFileContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.BatchText:
				notificationDetails.NotificationContent = notificationDal.GetTextContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.BatchFile:
				notificationDetails.NotificationContent = notificationDal.GetFileContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.SystemNotification:
				notificationDetails.NotificationContent = notificationDal.GetSystemNotificationContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.BatchSystemNotification:
				notificationDetails.NotificationContent = notificationDal.GetSystemNotificationContentDetails(notificationDetails.NotificationContent.NotificationContentId);
				break;
			case NotificationContentType.Report:
				notificationDetails.NotificationContent = null;
				break;
			default:
				notificationDetails.NotificationContent = null;
				break;
			}
			// A template is attached only when a content object was loaded and its TemplateId is
			// non-empty. The query uses that TemplateId, the captured locale and the loaded
			// object's ContentType, so the Report and default branches never reach it.
			if (notificationDetails.NotificationContent != null && !string.IsNullOrEmpty(notificationDetails.NotificationContent.TemplateId))
			{
				INotificationTemplateDAL notificationTemplateDAL = (INotificationTemplateDAL)DALImplementationFactory.GetDALImplementation(typeof(INotificationTemplateDAL));
				notificationDetails.NotificationContent.Template = notificationTemplateDAL.GetTemplateDetails(notificationDetails.NotificationContent.TemplateId, localeId, notificationDetails.NotificationContent.ContentType);
			}
		}
	}
}
