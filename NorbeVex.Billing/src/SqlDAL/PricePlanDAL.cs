/*
 * Persists price plans and their owned graph of line items, price tables and price slabs through
 * an Entity Framework ObjectContext, opening a fresh context per call. Create adds the whole
 * graph. Delete and DeleteByPackageId load the graph and mark children for removal before the
 * plan. Update compares the incoming plan with a stored copy to delete, insert or modify each line
 * item and slab. Plan queries filter by tenant, and the lookups return only plans whose Status is
 * true. IsPricePlanAssigned uses a raw count query against tenant licences instead of the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Globalization;
using System.Transactions;

using NorbeVex.Library;
using NorbeVex.Library.Helpers;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Billing.DAL;
using NorbeVex.Billing.Model;

namespace NorbeVex.Billing.SqlDAL
{
    public class PricePlanDAL : IPricePlanDAL
    {
        /// <summary>
        /// CreatedOn is stamped here, replacing any caller value. Each line item, its price table
        /// and its slabs are added explicitly, then a single SaveChanges writes the whole graph,
        /// and the plan's Id is returned afterwards.
        /// </summary>
        public Guid Create(PricePlan entity)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                entity.CreatedOn = DateTime.Now;

                ctx.PricePlans.AddObject(entity);

                if (entity.LineItems != null && entity.LineItems.Count > 0)
                {
                    foreach (PricePlanLineItem lineItem in entity.LineItems)
                    {
                        ctx.PricePlanLineItems.AddObject(lineItem);

                        if (lineItem.PriceTable != null)
                        {
                            ctx.PriceTables.AddObject(lineItem.PriceTable);

                            if (lineItem.PriceTable.PriceSlabs != null && lineItem.PriceTable.PriceSlabs.Count > 0)
                            {
                                foreach (PriceSlab slab in lineItem.PriceTable.PriceSlabs)
                                {
                                    ctx.PriceSlabs.AddObject(slab);
                                }
                            }
                        }
                    }
                }

                ctx.SaveChanges();
            }

            return entity.Id;
        }

        public void Delete(Guid pricePlanId, Guid tenantId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // The Include paths load the full graph so DeleteRelatedEntities can mark every
                // child for deletion. A missing plan, or one owned by another tenant, leaves the
                // method doing nothing.
                PricePlan entity = (from x in ctx.PricePlans.Include("LineItems").Include("LineItems.PriceTable").Include("LineItems.PriceTable.PriceSlabs")
                                    where x.Id == pricePlanId && x.TenantId == tenantId
                                    select x).FirstOrDefault();

                if (entity != null)
                {
                    ctx.PricePlans.Attach(entity);
                    DeleteRelatedEntities(ctx, entity);
                    ctx.DeleteObject(entity);
                    // One SaveChanges removes the slabs, tables, line items and the plan together.
                    ctx.SaveChanges();
                }
            }
        }

        public void DeleteByPackageId(Guid packageId, Guid tenantId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                IQueryable<PricePlan> plans = from x in ctx.PricePlans.Include("LineItems").Include("LineItems.PriceTable").Include("LineItems.PriceTable.PriceSlabs")
                                              where x.PackageId == packageId && x.TenantId == tenantId
                                              select x;

                if (plans.Count() > 0)
                {
                    // Every matching plan, with its children, is marked for deletion in the same
                    // context and then saved once.
                    plans.ToList().ForEach(entity =>
                    {
                        ctx.PricePlans.Attach(entity);
                        DeleteRelatedEntities(ctx, entity);
                        ctx.DeleteObject(entity);
                    });
                    ctx.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Returns true if another plan of the tenant already uses the name. Passing id excludes
        /// that plan, so saving a plan under its own current name returns false.
        /// </summary>
        public bool CheckDuplicatePlanName(Guid? id, string name, Guid tenantId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                IQueryable<PricePlan> plans = from x in ctx.PricePlans
                                              where x.TenantId == tenantId && x.Name == name
                                              select x;
                if (id != null)
                {
                    plans = from x in plans
                            where x.Id != id.Value
                            select x;
                }

                return plans.Count() > 0;
            }
        }

        public PricePlan GetPricePlan(Guid pricePlanId, Guid tenantId)
        {
            // Suppress keeps this read out of any ambient transaction, so it does not enlist in a
            // caller's TransactionScope.
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
                {
                    return (from x in ctx.PricePlans.Include("LineItems").Include("LineItems.PriceTable").Include("LineItems.PriceTable.PriceSlabs")
                            where x.Id == pricePlanId && x.TenantId == tenantId && x.Status == true
                            select x).FirstOrDefault();
                }
            }
        }

        public Dictionary<Guid, PricePlan> GetPricePlans(Guid[] pricePlanIds, Guid tenantId)
        {
            using (new TransactionScope(TransactionScopeOption.Suppress))
            {
                using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
                {
                    // Ids with no active plan for the tenant are simply absent from the
                    // dictionary, and an empty array yields an empty dictionary.
                    return (from x in ctx.PricePlans.Include("LineItems").Include("LineItems.PriceTable").Include("LineItems.PriceTable.PriceSlabs")
                            where pricePlanIds.Contains(x.Id) && x.TenantId == tenantId && x.Status == true
                            select x).ToDictionary(x => x.Id, y => y);
                }
            }
        }

        public Dictionary<Guid, PricePlan> GetPricePlansByPackageId(Guid packageId, Guid tenantId)
        {
            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                IQueryable<PricePlan> plans = from x in ctx.PricePlans.Include("LineItems").Include("LineItems.PriceTable").Include("LineItems.PriceTable.PriceSlabs")
                                              where x.PackageId == packageId && x.TenantId == tenantId && x.Status == true
                                              select x;

                if (plans.Count() > 0)
                {
                    return plans.ToDictionary(x => x.Id, y => y);
                }

                // Callers get null rather than an empty dictionary when the package has no active
                // plans.
                return null;
            }
        }

        public void Update(PricePlan entity)
        {
            // original is read through GetPricePlan, so only an active plan of the same tenant is
            // updated, and otherwise the call returns silently. Its graph is the baseline for
            // deciding which children are new, changed or removed.
            PricePlan original = this.GetPricePlan(entity.Id, entity.TenantId);
            if (original == null)
                return;

            // Creation fields are copied from the stored plan so the incoming values cannot
            // overwrite them.
            entity.CreatedOn = original.CreatedOn;
            entity.CreatedBy = original.CreatedBy;

            using (BillingModelObjectContext ctx = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                entity.UpdatedOn = DateTime.Now;

                if (entity.LineItems != null && entity.LineItems.Count > 0)
                {
                    //removing the line items which has been removed
                    DeleteRemovedLineItems(entity, original, ctx);

                    //Insert or update line items
                    foreach (PricePlanLineItem lineItem in entity.LineItems)
                    {
                        UpdateLineItem(original, ctx, lineItem);
                    }
                }
                else
                {
                    // An incoming plan with no line items marks every stored line item, table and
                    // slab of the plan for deletion.
                    DeleteRelatedEntities(ctx, original);
                }

                ctx.PricePlans.Attach(entity);
                // The plan itself is marked Modified, so all its scalar columns are written in the
                // same SaveChanges as the queued child changes.
                ctx.ObjectStateManager.ChangeObjectState(entity, EntityState.Modified);
                ctx.SaveChanges();
            }
        }

        /// <summary>
        /// A line item is Modified when its Id exists in the stored plan and Added otherwise. Its
        /// price table is Modified only when the stored line item has the same PriceTableId; a
        /// different id adds the table as a new row.
        /// </summary>
        private static void UpdateLineItem(PricePlan orginal, BillingModelObjectContext ctx, PricePlanLineItem lineItem)
        {
            PricePlanLineItem originalLineItem = null;
            if (orginal.LineItems != null && orginal.LineItems.Any(x => x.Id == lineItem.Id))
            {
                originalLineItem = orginal.LineItems.Single(x => x.Id == lineItem.Id);
            }

            if (lineItem.PriceTable != null)
            {
                DeleteAndUpdatePriceSlabs(ctx, lineItem, originalLineItem);

                if (originalLineItem != null && originalLineItem.PriceTableId == lineItem.PriceTableId)
                {
                    ctx.PriceTables.Attach(lineItem.PriceTable);
                    ctx.ObjectStateManager.ChangeObjectState(lineItem.PriceTable, EntityState.Modified);
                }
                else
                {
                    ctx.PriceTables.AddObject(lineItem.PriceTable);
                }
            }

            if (originalLineItem != null)
            {
                ctx.PricePlanLineItems.Attach(lineItem);
                ctx.ObjectStateManager.ChangeObjectState(lineItem, EntityState.Modified);
            }
            else
            {
                ctx.PricePlanLineItems.AddObject(lineItem);
            }
        }

        /// <summary>
        /// Stored slabs missing by Id from the incoming table are deleted, and all of them are
        /// deleted when the incoming slab list is null. Incoming slabs whose Id matches a stored
        /// slab are Modified, and the rest are Added. For example, stored A and B with incoming B
        /// and C delete A, modify B and add C.
        /// </summary>
        private static void DeleteAndUpdatePriceSlabs(BillingModelObjectContext ctx, PricePlanLineItem lineItem, PricePlanLineItem originalLineItem)
        {
            //delete the price slabs which are removed
            if (originalLineItem != null && originalLineItem.PriceTable.PriceSlabs != null)
            {
                foreach (PriceSlab ops in originalLineItem.PriceTable.PriceSlabs)
                {
                    if (lineItem.PriceTable.PriceSlabs == null || !lineItem.PriceTable.PriceSlabs.Any(x => x.Id == ops.Id))
                    {
                        ctx.PriceSlabs.Attach(ops);
                        ctx.PriceSlabs.DeleteObject(ops);
                    }
                }
            }

            //Insert or update price slabs
            if (lineItem.PriceTable.PriceSlabs != null && lineItem.PriceTable.PriceSlabs.Count > 0)
            {
                foreach (PriceSlab ps in lineItem.PriceTable.PriceSlabs)
                {
                    if (originalLineItem != null && originalLineItem.PriceTable != null && originalLineItem.PriceTable.PriceSlabs != null && originalLineItem.PriceTable.PriceSlabs.Any(x => x.Id == ps.Id))
                    {
                        ctx.PriceSlabs.Attach(ps);
                        ctx.ObjectStateManager.ChangeObjectState(ps, EntityState.Modified);
                    }
                    else
                    {
                        ctx.PriceSlabs.AddObject(ps);
                    }
                }
            }
        }

        /// <summary>
        /// Marks for deletion each stored line item whose Id no longer appears in the incoming
        /// plan. Only the line item object itself is marked here.
        /// </summary>
        private static void DeleteRemovedLineItems(PricePlan entity, PricePlan orginal, BillingModelObjectContext ctx)
        {
            if (orginal.LineItems != null)
            {
                foreach (PricePlanLineItem oli in orginal.LineItems)
                {
                    if (!entity.LineItems.Any(x => x.Id == oli.Id))
                    {
                        ctx.PricePlanLineItems.Attach(oli);
                        ctx.PricePlanLineItems.DeleteObject(oli);
                    }
                }
            }
        }

        /// <summary>
        /// Marks every line item, its price table and its slabs for deletion in ctx without saving,
        /// leaving SaveChanges to the caller. ToList copies each collection first, because deleting
        /// an object in the context can change the navigation collection being iterated.
        /// </summary>
        private static void DeleteRelatedEntities(BillingModelObjectContext ctx, PricePlan entity)
        {
            if (entity.LineItems != null && entity.LineItems.Count > 0)
            {
                entity.LineItems.ToList().ForEach(lineItem =>
                {
                    ctx.PricePlanLineItems.Attach(lineItem);
                    ctx.PricePlanLineItems.DeleteObject(lineItem);

                    if (lineItem.PriceTable != null)
                    {
                        ctx.PriceTables.Attach(lineItem.PriceTable);
                        ctx.PriceTables.DeleteObject(lineItem.PriceTable);

                        if (lineItem.PriceTable.PriceSlabs != null && lineItem.PriceTable.PriceSlabs.Count > 0)
                        {
                            //delete the price slabs which are removed
                            lineItem.PriceTable.PriceSlabs.ToList().ForEach(ps =>
                            {
                                ctx.PriceSlabs.Attach(ps);
                                ctx.PriceSlabs.DeleteObject(ps);
                            });
                        }
                    }
                });
            }
        }

        public bool IsPricePlanAssigned(Guid id)
        {
            using (BillingModelObjectContext context = new BillingModelObjectContext(BillingConstants.GetBillingModelConnectionObject()))
            {
                // The count runs as a parameterized command on the context's underlying store
                // connection, outside the entity model.
                DbConnection conn = ((EntityConnection)(context.Connection)).StoreConnection;
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = "SELECT COUNT(*) FROM TenantLicense WHERE TenantLicense_PricePlanId=@id;";
                DbParameter para = cmd.CreateParameter();
                para.ParameterName = "@id";
                para.Value = id;
                cmd.Parameters.Add(para);

                // The using block closes the store connection, opened just below, once the count
                // has been read.
                using (conn)
                {
                    cmd.Connection.Open();
                    // Any TenantLicense row that references the plan counts as assigned, so a
                    // count of 2 returns true.
                    return Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                }
            }
        }
    }
}
