/*
 * Entity Framework context that opens the named connection through
 * CelloDbContext.GetCelloDbConnection and exposes the ExceptionSubscriptions set used by
 * LoggerDAL's subscription methods.
 */
using NorbeVex.Model;
using NorbeVex.Model.Logger;
using System.Data.Entity;


namespace NorbeVex.SqlDAL.Logger
{
    /// <summary>
    /// Database context for exception subscriptions
    /// </summary>
    internal class LoggerDbContext : CelloDbContext
    {
        public LoggerDbContext(string connectionStringName)
            : base(CelloDbContext.GetCelloDbConnection(connectionStringName), null, null, false, true, false)

        {

        }

        public virtual DbSet<ExceptionSubscription> ExceptionSubscriptions { get; set; }
    }
}
