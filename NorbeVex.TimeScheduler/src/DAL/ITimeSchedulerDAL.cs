using System.Collections.Generic;
using NorbeVex.TimeScheduler.Model;
using NorbeVex.Model;

namespace NorbeVex.TimeScheduler.DAL
{
    /// <summary>
    /// Storage contract for time schedule rows, with no Quartz.NET involvement.
    /// </summary>
    public interface ITimeSchedulerDAL
    {
        /// <summary>
        /// It is used to Create the Time Schedule.
        /// </summary>
        /// <param name="timeSchedule">timeSchedule instance</param>
        /// <returns>Time Schedule Id</returns>
        string CreateTimeSchedule(TimeSchedule timeSchedule);
        /// <summary>
        /// It is used to Update Time Schedule
        /// </summary>
        /// <param name="timeSchedule">timeSchedule object</param>
        void UpdateTimeSchedule(TimeSchedule timeSchedule);
        /// <summary>
        /// It is used to Delete the particular Time Schedule
        /// </summary>
        /// <param name="timeScheduleId">Time Schedule Id</param>
        void DeleteTimeSchedule(string timeScheduleId);
        /// <summary>
        /// It is used to search the Time Schedule
        /// </summary>
        /// <param name="searchCondition">search condition instance</param>
        /// <returns>Collection of Time Schedule</returns>
        Dictionary<string, TimeSchedule> SearchTimeSchedule(ISearchCondition searchCondition);
    }
}
