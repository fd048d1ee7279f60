/*
 * Provides create, update, delete and lookup operations for time schedules, plus a path that also
 * registers a schedule as a Quartz job. Record operations check their input, call the
 * ITimeSchedulerDAL implementation from the DAL factory and wrap database errors in
 * TimeScheduleException. AddTimeScheduleToQuartz first resolves the job definition and loads its
 * job class by reflection. It then schedules a durable job with a simple trigger under a
 * tenant-qualified name. Only after that does it store the record, and it removes the Quartz job
 * again if storing fails. QuartzJobListener reads the job and user ids from the job data map after
 * each run.
 */
namespace NorbeVex.TimeScheduler.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Globalization;
    using System.Linq;
    using System.ServiceModel.Activation;

    using NorbeVex.EventScheduler.Model;
    using NorbeVex.EventScheduler.ServiceContracts;
    using NorbeVex.EventScheduler.Services;
    using NorbeVex.Library;
    using NorbeVex.Library.DataAccessLayer;
    using NorbeVex.TimeScheduler.DAL;
    using NorbeVex.TimeScheduler.Model;
    using NorbeVex.TimeScheduler.ServiceContracts;

    using Quartz;
    using Quartz.Impl;

    /// <summary>
    /// Provides time schedule related services
    /// </summary>
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class TimeSchedulerService : ITimeSchedulerService
    {
        #region Constants

        /// <summary>
        /// Quartz group shared by every job and trigger this service creates; the rollback delete
        /// needs the same group to find the job again.
        /// </summary>
        private const string GroupName = "NxG";

        #endregion

        #region Public methods

        /// <summary>
        /// Create time schedule Details
        /// </summary>
        /// <param name="timeSchedule">TimeSchedule details</param>
        /// <returns>Time Schedule Id</returns>
        public string CreateTimeSchedule(TimeSchedule timeSchedule)
        {
            // Validation runs outside the try, so its argument exceptions reach the caller
            // unwrapped; it also fills an empty CreatedBy before the insert.
            ValidateTimeScheduleDetails(timeSchedule);

            try
            {
                return DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>().CreateTimeSchedule(timeSchedule);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While Inserting Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Adds the specified time schedule to the quartz scheduler.
        /// </summary>
        /// <param name="timeSchedule">Time schedule.</param>
        /// <param name="jobParameters">Job parameters.</param>
        /// <returns>TimeScheduleId</returns>
        public string AddTimeScheduleToQuartz(
            TimeSchedule timeSchedule,
            IList<JobParameter> jobParameters)
        {
            // The -1 goes into SimpleTrigger's repeat-count position, where Quartz reads it as
            // repeat indefinitely. With the one-day interval, the job fires daily from
            // StartDateTime until EndDateTime, or without end when none is set.
            return AddTimeScheduleToQuartz(timeSchedule, jobParameters, -1, new TimeSpan(1, 0, 0, 0));
        }

        /// <summary>
        /// Adds the specified time schedule to the quartz scheduler.
        /// </summary>
        /// <param name="timeSchedule">Time schedule.</param>
        /// <param name="jobParameters">Job parameters.</param>
        /// <param name="triggerType">Type of the trigger.</param>
        /// <param name="timeSpan">The time span.</param>
        /// <returns>The time schedule id</returns>
        public string AddTimeScheduleToQuartz(
            TimeSchedule timeSchedule,
            IList<JobParameter> jobParameters,
            int triggerType,
            TimeSpan timeSpan)
        {
            // Validation also fills CreatedBy, which both the UserId entry below and the stored
            // record use.
            ValidateTimeScheduleDetails(timeSchedule);

            var schedulerService = new SchedulerService();

            string jobId = timeSchedule.JobId;
            // The job definition's JobType string decides which class Quartz will run for this
            // schedule.
            Job job = schedulerService.GetJob(jobId);
            Guard.Null("job", job, false);

            try
            {
                // Create instance of job type and schedule
                object jobInstance = CreateJobInstance(job);

                // CreateJobInstance returns null in three cases: JobType is empty, it is not
                // exactly "type, assembly", or the class lacks an IJob interface. That null is
                // reported here, and the general catch below then wraps it again.
                if (jobInstance == null)
                {
                    throw new TimeScheduleException(string.Format(
                    CultureInfo.CurrentCulture, "Could Not created job instance of type - \"{0}\"", job.JobType));
                }

                // The instance only serves to resolve and check the type. JobDetail takes the
                // Type, and Quartz creates its own instances when the trigger fires.
                Type jobType = jobInstance.GetType();

                // Puts the tenant into the job and trigger names so that the same reference, schedule and
                // job ids for different tenants get different jobs and triggers.
                string scheduleName = timeSchedule.JobReferenceName + "_" + GetCurrentTenantId() + "_" + timeSchedule.ScheduleId + "_" + timeSchedule.JobId;

                // Reference "Report", tenant "T1", schedule "S9" and job "J3" give
                // "QRTZ_JOB_Report_T1_S9_J3". The three flags make the job non-volatile, durable
                // and requesting recovery in Quartz.NET's JobDetail constructor.
                var jobDetail = new JobDetail(
                    "QRTZ_JOB_" + scheduleName,
                    GroupName,
                    jobType,
                    false,
                    true,
                    true);

                // QuartzJobListener reads "JobId" and "UserId" back from this map to write the
                // audit entry after each run.
                jobDetail.JobDataMap["JobId"] =
                    job.JobId;
                // CreatedBy was already filled from the current user by validation, so "Admin" is
                // used only when that user id was also null.
                jobDetail.JobDataMap["UserId"] =
                    timeSchedule.CreatedBy ?? "Admin";
                jobDetail.JobDataMap.Put("JOBPARAMS", jobParameters);

                // The trigger name is the job name with a "QRTZ_TRIGGER_" prefix. The triggerType
                // argument sits in Quartz's repeat-count position, and timeSpan is the repeat
                // interval. The trigger starts at StartDateTime and stops at EndDateTime when one
                // is set.
                var simpleTrigger = new SimpleTrigger(
                    "QRTZ_TRIGGER_" + scheduleName,
                    GroupName,
                    timeSchedule.StartDateTime,
                    timeSchedule.EndDateTime,
                    triggerType,
                    timeSpan);

                IJobListener jobListener = new QuartzJobListener();

                IScheduler quartzScheduler = GetQuartzSchedulerConfig();

                // The listener is added only when the scheduler has no job listeners yet, so
                // repeated calls, or an earlier plugin registration, do not add it again.
                if (quartzScheduler.JobListenerNames.Count == 0)
                {
                    quartzScheduler.AddJobListener(jobListener);
                }

                // Quartz calls the registered listener for this job because the job names it here.
                jobDetail.AddJobListener(jobListener.Name);
                // The job is scheduled before the record is stored, so the delete below can undo
                // it if storing fails.
                quartzScheduler.ScheduleJob(jobDetail, simpleTrigger);

                try
                {
                    return DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>().CreateTimeSchedule(timeSchedule);
                }
                catch
                {
                    // Removes the job just scheduled, together with its trigger, so Quartz does
                    // not run a schedule that has no stored record. The original exception is then
                    // rethrown to the catches below.
                    quartzScheduler.DeleteJob(jobDetail.Name, GroupName);
                    throw;
                }
            }
            catch (DbException ex)
            {
                // Reached by database errors from the insert, after the Quartz job has already
                // been removed.
                throw new TimeScheduleException("Error While Inserting Time Schedule Details", ex);
            }
            catch (Exception ex)
            {
                // Every other failure is wrapped with the job-type message. That includes the
                // TimeScheduleException thrown above for a null instance and any errors from
                // Quartz or reflection.
                throw new TimeScheduleException(string.Format(
                        CultureInfo.InvariantCulture, "Could Not created job instance of type - \"{0}\"", job.JobType), ex);
            }
        }

        /// <summary>
        /// Update Time Schedule Details
        /// </summary>
        /// <param name="timeSchedule">Time Schedule instance</param>
        public void UpdateTimeSchedule(TimeSchedule timeSchedule)
        {
            // Unlike the create paths, this does not run ValidateTimeScheduleDetails, so CreatedBy
            // is not filled here; the DAL additionally requires a JobId.
            Guard.Null("timeSchedule", timeSchedule, false);
            Guard.NullOrEmpty("timeSchedule", timeSchedule.TimeScheduleId, true);

            try
            {
                DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>().UpdateTimeSchedule(timeSchedule);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While updating Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Delete Time Schedule Details
        /// </summary>
        /// <param name="timeScheduleId">Time Schedule Id</param>
        public void DeleteTimeSchedule(string timeScheduleId)
        {
            // Only the stored record is removed by this method.
            Guard.NullOrEmpty("timeScheduleId", timeScheduleId, false);
            try
            {
                DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>().DeleteTimeSchedule(timeScheduleId);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While deleting Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Get Time Schedule Details By Job Id
        /// </summary>
        /// <param name="jobId">Job Id</param>
        /// <returns>TimeSchedule instance</returns>
        public Dictionary<string, TimeSchedule> GetTimeScheduleByJobId(string jobId)
        {
            // Returns every schedule for the job, keyed by TimeScheduleId; the dictionary is empty
            // when none match.
            Guard.NullOrEmpty("jobId", jobId, false);
            try
            {
                ITimeSchedulerDAL timeScheduleDal = DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>();
                var searchCondition = new TimeScheduleSearchCondition
                {
                    JobId = jobId
                };

                return timeScheduleDal.SearchTimeSchedule(searchCondition);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While searching Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Get Time Schedule Details By Job Reference Name
        /// </summary>
        /// <param name="jobRefName">Job Reference Name</param>
        /// <returns>TimeSchedule instance</returns>
        public Dictionary<string, TimeSchedule> GetTimeScheduleByJobReferenceName(string jobRefName)
        {
            // Same search as by job id, filtering on the reference name instead.
            Guard.NullOrEmpty("jobRefName", jobRefName, false);
            try
            {
                ITimeSchedulerDAL timeScheduleDal = DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>();
                var searchCondition = new TimeScheduleSearchCondition
                {
                    JobReferenceName = jobRefName
                };
                return timeScheduleDal.SearchTimeSchedule(searchCondition);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While searching Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Get Time Schedule Details By Schedule Id
        /// </summary>
        /// <param name="scheduleId">Schedule Id</param>
        /// <returns>TimeSchedule instance</returns>
        public Dictionary<string, TimeSchedule> GetTimeScheduleByScheduleId(string scheduleId)
        {
            // Same search again, filtering on the schedule id.
            Guard.NullOrEmpty("scheduleId", scheduleId, false);
            try
            {
                ITimeSchedulerDAL timeScheduleDal = DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>();
                var searchCondition = new TimeScheduleSearchCondition
                {
                    ScheduleId = scheduleId
                };
                return timeScheduleDal.SearchTimeSchedule(searchCondition);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While searching Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Get Time Schedule Details By StartDate and EndDate
        /// </summary>
        /// <param name="startDate">Start Date</param>
        /// <param name="endDate">End Date</param>
        /// <returns>TimeSchedule instance</returns>
        public Dictionary<string, TimeSchedule> GetTimeSchedules(DateTime startDate, DateTime endDate)
        {
            // Both dates always go into the condition, so the DAL filters on start >= startDate
            // and end <= endDate. Rows whose end date is NULL fail the second comparison and are
            // left out.
            try
            {
                ITimeSchedulerDAL timeScheduleDal = DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>();
                var searchCondition = new TimeScheduleSearchCondition
                {
                    StartDateTime = startDate,
                    EndDateTime = endDate
                };

                return timeScheduleDal.SearchTimeSchedule(searchCondition);
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While searching Time Schedule Details", ex);
            }
        }

        /// <summary>
        /// Get Time Schedule Details By Time Schedule Id
        /// </summary>
        /// <param name="timeScheduleId">Time Schedule Id</param>
        /// <returns>TimeSchedule instance</returns>
        public TimeSchedule GetTimeSchedule(string timeScheduleId)
        {
            Guard.NullOrEmpty("timeScheduleId", timeScheduleId, false);
            try
            {
                ITimeSchedulerDAL timeScheduleDal = DALImplementationFactory.GetDALImplementation<ITimeSchedulerDAL>();
                var searchCondition = new TimeScheduleSearchCondition
                {
                    TimeScheduleId = timeScheduleId
                };

                Dictionary<string, TimeSchedule> timeScheduleDetails = timeScheduleDal.SearchTimeSchedule(searchCondition);

                // Returns the first match, or null when the search finds nothing.
                if (timeScheduleDetails != null && timeScheduleDetails.Count > 0)
                {
                    return timeScheduleDetails.Values.FirstOrDefault();
                }

                return null;
            }
            catch (DbException ex)
            {
                throw new TimeScheduleException("Error While searching Time Schedule Details", ex);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the quartz scheduler instance.
        /// </summary>
        /// <returns>Quartz scheduler instance</returns>
        private static IScheduler GetQuartzSchedulerConfig()
        {
            // StdSchedulerFactory reads its settings from the application configuration. It
            // returns an already created scheduler of the configured name when one exists, so each
            // call reaches the same scheduler.
            ISchedulerFactory sf = new StdSchedulerFactory();
            return sf.GetScheduler();
        }

        private static string GetCurrentTenantId()
        {
            return UserIdentity.TenantID;
        }

        private static void ValidateTimeScheduleDetails(TimeSchedule timeSchedule)
        {
            // This mutates its argument: an empty CreatedBy is replaced by the current user id,
            // which both create paths then store.
            if (timeSchedule == null)
            {
                throw new ArgumentNullException("timeSchedule", "timeSchedule cannot be null!");
            }

            if (string.IsNullOrEmpty(timeSchedule.JobId))
            {
                throw new ArgumentException("JobId cannot be null!");
            }

            if (string.IsNullOrEmpty(timeSchedule.JobReferenceName))
            {
                throw new ArgumentException("JobReferenceName cannot be null!");
            }

            if (string.IsNullOrEmpty(timeSchedule.CreatedBy))
            {
                timeSchedule.CreatedBy = UserIdentity.UserId;
            }
        }

        /// <summary>
        /// Creates the job instance.
        /// </summary>
        /// <param name="job">The job.</param>
        /// <returns>Job instance</returns>
        private static IJob CreateJobInstance(Job job)
        {
            // JobType must be "TypeName, AssemblyName", optionally with ".dll": "Jobs.ReportJob,
            // Jobs.dll" gives type "Jobs.ReportJob" in assembly "Jobs".
            if (!string.IsNullOrEmpty(job.JobType))
            {
                string[] jobType = job.JobType.Split(',');

                // Exactly two comma-separated parts are accepted; a name that also carries version
                // or culture parts has more commas and yields null.
                if (jobType.Count() == 2)
                {
                    string typeName = jobType[0].Trim();
                    string assembly = jobType[1].Replace(".dll", "").Trim();

                    // Activator loads the assembly by name and creates the type through its
                    // parameterless constructor. The object is accepted when it has an interface
                    // named IJob, matched ignoring case.
                    try
                    {
                        // Reflection, create instance
                        object jobInstance = Activator.CreateInstance(assembly, typeName).Unwrap();

                        if (jobInstance.GetType().GetInterface(typeof(IJob).Name, true) != null)
                        {
                            return (IJob)jobInstance;
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }
            }

            // Null means a missing, malformed or non-job type; AddTimeScheduleToQuartz turns it
            // into a TimeScheduleException.
            return null;
        }

        #endregion
    }
}
