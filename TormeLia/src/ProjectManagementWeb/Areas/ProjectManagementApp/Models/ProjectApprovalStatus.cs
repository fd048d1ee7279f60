/*
 * Supplies shared string values for project approval states, including an All value alongside the
 * individual statuses.
 */
namespace ProjectManagementWeb.Areas.ProjectManagementApp.Models
{
      using System;
      using System.Web;

    public static class ProjectApprovalStatus
    {
          public static String All = "All";
          public static String Approved = "Approved";
          public static String Rejected = "Rejected";
          public static String WaitingForApproval = "WaitingForApproval";
    }
}
