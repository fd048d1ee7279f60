/*
 * Builds per-entity privilege maps for the current tenant. Each public method first loads the
 * tenant's available privileges through the service locator, then reads an entity's privilege ids
 * from the configuration manager, falling back to the entity privilege DAL when the configuration
 * yields none. The ids are filtered to the available ones and each is wrapped in a new
 * EntityPrivilege record. A DbException is passed to the exception service and then rethrown as a
 * PrivilegeException.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Transactions;
using NorbeVex.Configuration;
using NorbeVex.DAL.AccessControlManagement;
using NorbeVex.Library;
using NorbeVex.Library.DataAccessLayer;
using NorbeVex.Model.AccessControlManagement;
using NorbeVex.ServiceContracts.AccessControlManagement;
using System.ServiceModel.Activation;

namespace NorbeVex.Services.AccessControlManagement
{
	/// <summary>
	/// Service for Entity Privileges
	/// </summary>
	[AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
	public class EntityPrivilegeService : NorbeVex.ServiceContracts.AccessControlManagement.IEntityPrivilegeService
	{


		/// <summary>
		/// Retrieves the Entity wise privilege list
		/// </summary>
		/// <param name="entityIds">The array identifier.</param>
		/// <returns>Privileges keyed by entity identifier</returns>
		/// <exception cref="NorbeVex.ServiceContracts.AccessControlManagement.PrivilegeException">Thrown when the privileges cannot be fetched.</exception>
		public Dictionary<string, Dictionary<string, EntityPrivilege>> GetAllEntityPrivileges(string[] entityIds)
		{
			NorbeVex.Library.Guard.NullOrEmptyEnumerable("entityIds", entityIds);
			try
			{
				// A null privilege id filter is passed, so the tenant's available privileges are
				// fetched once and reused for every entity in the loop.
				var availablePrivileges = ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivileges(null, UserIdentity.TenantID);

				if (availablePrivileges == null || availablePrivileges.Count == 0)
				{
					return null;
				}

				// This is a deferred query, so each Contains call below enumerates
				// availablePrivileges again.
				var availablePrivilegeIds = availablePrivileges.Select(p => p.Id);

				var controlManager = new CelloConfigurationManager();
				var lstEntityPrivilege = new Dictionary<string, Dictionary<string, EntityPrivilege>>();
				var entityPrivilegeDAL = DALImplementationFactory.Resolve<IEntityPrivilegeDAL>();
				foreach (var entityId in entityIds)
				{
					// Configuration takes precedence; the DAL is consulted only when this returns
					// null or an empty array.
					var entPrivileges = controlManager.GetEntityPrivileges(entityId);

					if (entPrivileges == null || entPrivileges.Length == 0)
					{
						var dictPrivileges = entityPrivilegeDAL.GetEntityPrivileges(entityId, UserIdentity.TenantID);

						if (dictPrivileges != null && dictPrivileges.Count > 0)
						{
							entPrivileges = dictPrivileges.Select(x => x.Value.PrivilegeId).ToArray();
						}
					}

					if (entPrivileges != null && entPrivileges.Length > 0)
					{
						// Example: configured ids ["P1","P2"] with available ids ["P1","P3"] give
						// {"P1": record for P1}. Duplicate ids in the array would make
						// ToDictionary throw an ArgumentException, which the DbException handler
						// does not catch. Each record gets a fresh Guid and the current local
						// time, so the results differ between calls.
						var lstPrivileges = entPrivileges
											.Where(e => availablePrivilegeIds.Contains(e))
											.ToDictionary(key => key, val => new EntityPrivilege
											{
												Id = Guid.NewGuid().ToString(),
												PrivilegeId = val,
												EntityId = entityId,
												CreatedBy = ProductAdminConstants.ProductAdminUserId,
												CreatedOn = DateTime.Now,
												Status = true
											});
						// The entity is added even when filtering leaves an empty dictionary.
						// Entities with no ids at all are left out, and a repeated entityId in the
						// input makes Add throw.
						lstEntityPrivilege.Add(entityId, lstPrivileges);
					}
				}

				return lstEntityPrivilege;
			}
			catch (DbException ex)
			{
				NorbeVex.Library.ExceptionService.HandleException(ex);
				// The original DbException is kept as the inner exception.
				throw new PrivilegeException("Exception while fetching EntityPrivilege details.", ex);
			}
		}

		/// <summary>
		/// Retrieves the Entity wise privilege list
		/// </summary>
		/// <param name="entityId">The entity identifier.</param>
		/// <returns>Privileges of the entity keyed by privilege identifier</returns>
		/// <exception cref="NorbeVex.ServiceContracts.AccessControlManagement.PrivilegeException">Thrown when the privileges cannot be fetched.</exception>
		public Dictionary<string, EntityPrivilege> GetEntityPrivileges(string entityId)
		{
			try
			{
				var availablePrivileges = ((IPrivilegeService)ServiceLocator.GetServiceImplementation(typeof(IPrivilegeService))).GetPrivileges(null, UserIdentity.TenantID);

				// Returns null rather than an empty dictionary when the tenant has no privileges;
				// callers must handle both null results.
				if (availablePrivileges == null || availablePrivileges.Count == 0)
				{
					return null;
				}

				var availablePrivilegeIds = availablePrivileges.Select(p => p.Id);

				var entPrivileges = new CelloConfigurationManager().GetEntityPrivileges(entityId);

				if (entPrivileges == null || entPrivileges.Length == 0)
				{
					var dictPrivileges = DALImplementationFactory.Resolve<IEntityPrivilegeDAL>().GetEntityPrivileges(entityId, UserIdentity.TenantID);

					if (dictPrivileges != null && dictPrivileges.Count > 0)
					{
						entPrivileges = dictPrivileges.Select(x => x.Value.PrivilegeId).ToArray();
					}
				}

				// The filtering and wrapping match GetAllEntityPrivileges, so the two methods
				// produce the same records for an entity.
				if (entPrivileges != null && entPrivileges.Count() > 0)
				{
					var lstPrivileges = entPrivileges
										.Where(e => availablePrivilegeIds.Contains(e))
										.ToDictionary(key => key, val => new EntityPrivilege
										{
											Id = Guid.NewGuid().ToString(),
											PrivilegeId = val,
											EntityId = entityId,
											CreatedBy = ProductAdminConstants.ProductAdminUserId,
											CreatedOn = DateTime.Now,
											Status = true
										});
					return lstPrivileges;
				}
				return null;
			}
			catch (DbException ex)
			{
				NorbeVex.Library.ExceptionService.HandleException(ex);
				throw new PrivilegeException("Exception while fetching EntityPrivilege details.", ex);
			}
		}
	}
}
