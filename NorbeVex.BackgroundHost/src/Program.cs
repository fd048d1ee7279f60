using System;
using System.Threading;
using NorbeVex.Billing.Services;
using NorbeVex.DataBackup.Services;
using NorbeVex.Library;
using NorbeVex.Notification.BatchService.BatchEmailDetails;
using NorbeVex.Notification.BatchService.BatchFtpDetails;
using NorbeVex.Notification.BatchService.BatchSystemNotificationDetails;
using NorbeVex.WorkFlow.Service;

namespace NorbeVex.BackgroundHost
{
    /// <summary>
    /// The background program: starts the engines the product's host services started (billing
    /// scheduler, data backup, notification queues, workflow batch and tracking). Their own timers
    /// and settings (App.config) decide when they work.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Start();
            Console.WriteLine("NorbeVex background engines started");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Sets every engine going; each returns once its timer or loop runs.</summary>
        public static void Start()
        {
            BillingSchedulerEngine.Initialize(null);
            BackupEngine.InitializeService();
            EmailQueueService.Initialize();
            FtpQueueService.Initialize();
            SystemNotificationQueueService.Initialize();
            WorkFlowBatchManager.UserId = ProductAdminConstants.ProductAdminUserId;
            WorkFlowBatchManager.Initialize();
            WFTrackingManager.InitializeTrackService();
        }
    }
}
