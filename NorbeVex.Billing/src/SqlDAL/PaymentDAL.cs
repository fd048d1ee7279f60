/*
 * Reads and writes three kinds of payment rows: per-tenant API accounts, per-tenant account
 * settings and payment audits. Each public method opens its own PaymentModelContext and disposes
 * it before returning, so no context or tracked entity is shared between calls. API account
 * credentials pass through a pair of helpers: writes encrypt a separate copy before it is added,
 * and reads decrypt the loaded row in place, both keyed by the tenant id. Updates attach the given
 * object and mark it Modified instead of loading it first, while deletes load the row and do
 * nothing when none matches. Audit search stacks optional filters onto one query, counts the
 * matches, then pages them.
 */
namespace NorbeVex.Billing.SqlDAL
{
    using NorbeVex.Billing.DAL;
    using NorbeVex.Billing.Model;
    using NorbeVex.Library;
    using NorbeVex.Library.Encryption;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Payment dal
    /// </summary>
    public class PaymentDAL : IPaymentDAL
    {
        /// <summary>
        /// get api account
        /// </summary>
        /// <param name="tenantId">tennat id</param>
        /// <param name="type">account type</param>
        /// <returns>Payment Api Account object</returns>
        public PaymentApiAccount GetApiAccount(Guid tenantId, PaymentAccountType type)
        {
            // Because the context is disposed on return, the returned object is no longer tracked
            // by any context.
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // The enum is cast outside the lambda so the query compares the integer column
                // AccountTypeValue with a captured int.
                var typeValue = (int)type;
                // SingleOrDefault gives null when no row matches and throws if the tenant has more
                // than one account of this type.
                PaymentApiAccount result = db.PaymentApiAccounts.SingleOrDefault(x => x.TenantId == tenantId && x.AccountTypeValue == typeValue);
                // Decryption runs before the context is disposed; a null result passes through
                // unchanged.
                return DecryptApiAccount(result);
            }
        }

        public Dictionary<Guid, PaymentApiAccount> GetApiAccounts(Guid tenantId)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // ToDictionary runs the query and calls DecryptApiAccount on each loaded row. An
                // unknown tenant gives an empty dictionary.
                return db.PaymentApiAccounts.Where(x => x.TenantId == tenantId).ToDictionary(x => x.Id, y => DecryptApiAccount(y));
            }
        }

        /// <summary>
        /// create api account
        /// </summary>
        /// <param name="account">api account</param>
        /// <returns>account id</returns>
        public Guid CreateApiAccount(PaymentApiAccount account)
        {
            // Encryption builds a new object, so the caller's account keeps its plain-text
            // credentials while the encrypted copy is what gets added.
            var entity = EncryptApiAccount(account);

            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                db.PaymentApiAccounts.AddObject(entity);
                db.SaveChanges();
                // The copy was given the caller's Id, so returning account.Id gives the key of the
                // saved row.
                return account.Id;
            }
        }

        /// <summary>
        /// update api account
        /// </summary>
        /// <param name="account">api account</param>
        public void UpdateApiAccount(PaymentApiAccount account)
        {
            // The caller's object is encrypted into a new instance, leaving its own values
            // untouched.
            var entity = EncryptApiAccount(account);

            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // AddObject followed by switching the state to Modified makes SaveChanges send an
                // update for the row with this key, without reading it first, so every mapped
                // member of the encrypted copy is written.
                db.PaymentApiAccounts.AddObject(entity);
                db.ObjectStateManager.ChangeObjectState(entity, System.Data.Entity.EntityState.Modified);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// delete api account 
        /// </summary>
        /// <param name="tenantId">tennat id</param>
        /// <param name="type">account type</param>
        public void DeleteApiAccount(Guid tenantId, PaymentAccountType type)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                var typeValue = (int)type;
                // The loaded row is attached to this context, which DeleteObject needs before it
                // can mark the row for deletion.
                db.PaymentApiAccounts.MergeOption = System.Data.Entity.Core.Objects.MergeOption.AppendOnly;
                var entity = db.PaymentApiAccounts.SingleOrDefault(x => x.TenantId == tenantId && x.AccountTypeValue == typeValue);
                // A missing account is not an error: nothing is deleted and SaveChanges is not
                // called.
                if (entity != null)
                {
                    db.PaymentApiAccounts.DeleteObject(entity);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// get account setting
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <returns>tenant setting</returns>
        public PaymentAccountSetting GetAccountSetting(Guid tenantId)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Returns null when the tenant has no setting and throws if it has more than one.
                return db.PaymentAccountSettings.SingleOrDefault(x => x.TenantId == tenantId);
            }
        }

        /// <summary>
        /// List Tenant Payment Accounts
        /// </summary>
        /// <param name="tenantIds">tenant id</param>
        /// <returns>Tenant Payment Account Settings</returns>
        public Dictionary<Guid, PaymentAccountSetting> SearchAccountSettings(Guid[] tenantIds)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Contains on the id array becomes an IN filter. Tenants without a setting are
                // simply absent from the result, and two settings for one tenant would make
                // ToDictionary throw on the repeated key.
                return db.PaymentAccountSettings.Where(x => tenantIds.Contains(x.TenantId)).ToDictionary(x => x.TenantId, y => y);
            }
        }

        /// <summary>
        /// create account setting
        /// </summary>
        /// <param name="entity">account setting</param>
        public void CreateAccountSetting(PaymentAccountSetting entity)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Settings are stored as given, with no encryption step.
                db.PaymentAccountSettings.AddObject(entity);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// update account setting
        /// </summary>
        /// <param name="entity">account setting</param>
        public void UpdateAccountSetting(PaymentAccountSetting entity)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Same attach-and-mark-Modified pattern as UpdateApiAccount, so the row is updated
                // without being read first.
                db.PaymentAccountSettings.AddObject(entity);
                db.ObjectStateManager.ChangeObjectState(entity, System.Data.Entity.EntityState.Modified);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// delete account setting
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        public void DeleteAccountSetting(Guid tenantId)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Loading through this context attaches the row so it can be deleted; a missing
                // setting leaves the table unchanged.
                db.PaymentAccountSettings.MergeOption = System.Data.Entity.Core.Objects.MergeOption.AppendOnly;
                var entity = db.PaymentAccountSettings.SingleOrDefault(x => x.TenantId == tenantId);
                if (entity != null)
                {
                    db.PaymentAccountSettings.DeleteObject(entity);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Create Payment Audit Entry
        /// </summary>
        /// <param name="entity">Payment Audit entity</param>
        /// <returns>Id</returns>
        public Guid CreatePaymentAudit(PaymentAudit entity)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                db.PaymentAudits.AddObject(entity);
                db.SaveChanges();
                // The id is read after saving, from the same object that was added.
                return entity.Id;
            }
        }

        /// <summary>
        /// Update Payment Audit Entry
        /// </summary>
        /// <param name="entity">Payment Audit entity</param>
        public void UpdatePaymentAudit(PaymentAudit entity)
        {
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                // Attached and marked Modified, so the whole audit row is overwritten by key
                // without a prior read.
                db.PaymentAudits.AddObject(entity);
                db.ObjectStateManager.ChangeObjectState(entity, System.Data.Entity.EntityState.Modified);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Search audits
        /// </summary>
        /// <param name="condition">search condition</param>
        /// <returns>search result</returns>
        public PaymentAuditSearchResult SearchPaymentAudits(PaymentAuditSearchCondition condition)
        {
            PaymentAuditSearchResult result = new PaymentAuditSearchResult();
            using (var db = new PaymentModelContext(BillingConstants.GetPaymentModelConnectionObject()))
            {
                IQueryable<PaymentAudit> query = (from x in db.PaymentAudits
                                                  select x).AsQueryable();

                // The filters only compose the query; nothing runs against the database until
                // Count and ToDictionary below.
                query = ApplySearchCondition(condition, query);
                // Newest transactions come first, with ties broken by invoice number. LINQ to
                // Entities rejects Skip on an unordered query, so the ordering must come before
                // paging; it also keeps pages stable.
                query = query.OrderByDescending(x => x.TransactionDate).ThenBy(x => x.InvoiceNo);

                // Counted after filtering but before paging, so TotalCount reports all matches,
                // not just the current page.
                result.TotalCount = query.Count();

                // PageNo is 1-based: PageNo 3 with PageSize 20 skips 40 rows and takes 20. If
                // either value is zero or negative, every match is returned.
                if (condition.PageNo > 0 && condition.PageSize > 0)
                {
                    query = query.Skip((condition.PageNo - 1) * condition.PageSize).Take(condition.PageSize);
                }
                // Items are keyed by audit Id.
                result.Items = query.ToDictionary(x => x.Id, y => y);
                return result;
            }
        }

        /// <summary>
        /// Each criterion that is set adds its own Where, so criteria combine with AND. Null or
        /// empty criteria are skipped, and an empty condition leaves the query unfiltered.
        /// </summary>
        private static IQueryable<PaymentAudit> ApplySearchCondition(PaymentAuditSearchCondition condition, IQueryable<PaymentAudit> query)
        {
            if (condition.TenantIds != null && condition.TenantIds.Length > 0)
            {
                query = query.Where(x => condition.TenantIds.Contains(x.TenantId));
            }
            if (condition.InvoiceId.HasValue)
            {
                query = query.Where(x => condition.InvoiceId.Value == x.InvoiceId);
            }
            if (!string.IsNullOrEmpty(condition.InvoiceNo))
            {
                query = query.Where(x => condition.InvoiceNo == x.InvoiceNo);
            }
            if (!string.IsNullOrEmpty(condition.TransactionId))
            {
                query = query.Where(x => condition.TransactionId == x.TransactionId);
            }
            if (!string.IsNullOrEmpty(condition.Status))
            {
                // A comma list matches any of its statuses: "Paid,Failed" becomes
                // ["Paid","Failed"]. Entries are not trimmed, so a space after a comma becomes
                // part of the value compared.
                string[] lstStatus = condition.Status.Split(',');
                query = query.Where(x => lstStatus.Contains(x.Status));
            }
            if (condition.AccountType.HasValue)
            {
                // Cast to int before the lambda so the integer column is compared with a plain
                // captured value.
                int type = (int)condition.AccountType.Value;
                query = query.Where(x => type == x.AccountTypeValue);
            }
            query = ApplyAmountCondition(condition, query);
            query = ApplyDateCondition(condition, query);
            return query;
        }

        /// <summary>
        /// Both bounds are inclusive. For example, MinAmount 10 with MaxAmount 50 keeps rows where
        /// 10 ≤ Amount ≤ 50, while only MinAmount 10 keeps Amount ≥ 10. The three branches exclude
        /// each other, and with neither bound set the query is returned unchanged.
        /// </summary>
        private static IQueryable<PaymentAudit> ApplyAmountCondition(PaymentAuditSearchCondition condition, IQueryable<PaymentAudit> query)
        {
            if (condition.MinAmount.HasValue && condition.MaxAmount.HasValue)
            {
                query = query.Where(x => x.Amount >= condition.MinAmount.Value && x.Amount <= condition.MaxAmount.Value);
            }
            else if (condition.MinAmount.HasValue && (!condition.MaxAmount.HasValue))
            {
                query = query.Where(x => x.Amount >= condition.MinAmount.Value);
            }
            else if ((!condition.MinAmount.HasValue) && condition.MaxAmount.HasValue)
            {
                query = query.Where(x => x.Amount <= condition.MaxAmount.Value);
            }
            return query;
        }

        /// <summary>
        /// Same pattern as the amount filter: both ends are inclusive and compared as full values,
        /// so the time part of FromDate and ToDate counts.
        /// </summary>
        private static IQueryable<PaymentAudit> ApplyDateCondition(PaymentAuditSearchCondition condition, IQueryable<PaymentAudit> query)
        {
            if (condition.FromDate.HasValue && condition.ToDate.HasValue)
            {
                query = query.Where(x => x.TransactionDate >= condition.FromDate.Value && x.TransactionDate <= condition.ToDate.Value);
            }
            else if (condition.FromDate.HasValue && (!condition.ToDate.HasValue))
            {
                query = query.Where(x => x.TransactionDate >= condition.FromDate.Value);
            }
            else if ((!condition.FromDate.HasValue) && condition.ToDate.HasValue)
            {
                query = query.Where(x => x.TransactionDate <= condition.ToDate.Value);
            }
            return query;
        }

        /// <summary>
        /// decrypt credentails
        /// </summary>
        /// <param name="entity">object</param>
        private static PaymentApiAccount DecryptApiAccount(PaymentApiAccount entity)
        {
            // Null is returned as is, so callers that found no row get null rather than an
            // exception.
            if (entity == null)
            {
                return entity;
            }
            // The encryption service is resolved on each call from the ServiceLocator.
            var encrptor = ServiceLocator.Resolve<IPasswordEncrptionService>();
            // The tenant id string goes with every encrypt and decrypt call, so a value must be
            // decrypted with the same tenant id it was encrypted with. Both helpers take it from
            // the entity's own TenantId.
            string tenantid = entity.TenantId.ToString();
            // The loaded entity is overwritten in place. UserName and Password are always
            // decrypted, while Signature and AppId are decrypted only when non-empty, so null or
            // empty values stay as stored.
            entity.UserName = encrptor.DecryptPassword(tenantid, entity.UserName);
            entity.Password = encrptor.DecryptPassword(tenantid, entity.Password);
            if (!string.IsNullOrEmpty(entity.Signature))
            {
                entity.Signature = encrptor.DecryptPassword(tenantid, entity.Signature);
            }
            if (!string.IsNullOrEmpty(entity.AppId))
            {
                entity.AppId = encrptor.DecryptPassword(tenantid, entity.AppId);
            }

            return entity;
        }

        /// <summary>
        /// encrypt credentials
        /// </summary>
        /// <param name="entity">object</param>
        private static PaymentApiAccount EncryptApiAccount(PaymentApiAccount entity)
        {
            if (entity == null)
            {
                return entity;
            }
            var encrptor = ServiceLocator.Resolve<IPasswordEncrptionService>();
            string tenantid = entity.TenantId.ToString();
            // Only these members are copied before the credentials are added. The new object is
            // what gets stored, and the input entity is not changed.
            var result = new PaymentApiAccount { TenantId = entity.TenantId, AccountType = entity.AccountType, Email = entity.Email, Id = entity.Id, Mode = entity.Mode };

            result.UserName = encrptor.EncryptPassword(tenantid, entity.UserName);
            result.Password = encrptor.EncryptPassword(tenantid, entity.Password);
            // When Signature or AppId is null or empty, it is not set on the copy, which keeps its
            // default for that member.
            if (!string.IsNullOrEmpty(entity.Signature))
            {
                result.Signature = encrptor.EncryptPassword(tenantid, entity.Signature);
            }
            if (!string.IsNullOrEmpty(entity.AppId))
            {
                result.AppId = encrptor.EncryptPassword(tenantid, entity.AppId);
            }

            return result;
        }
    }
}
