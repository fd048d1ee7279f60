/*
 * Saves an authentication profile for a subject, then records the subject's authentication type as
 * the user's LoginProvider setting. Five subject fields are checked through Guard, a new Id is
 * assigned, and the DAL saves the record. The user settings update then runs with the current
 * identity recorded as AddedBy.
 */
using NorbeVex.AuthServer.Extensions.DAL;
using NorbeVex.AuthServer.Extensions.Models;
using NorbeVex.Library;
using NorbeVex.Model.SettingsManagement;
using NorbeVex.Model.UserManagement;
using NorbeVex.ServiceContracts.SettingsManagement;
using NorbeVex.ServiceContracts.UserManagement;
using System;
using System.Collections.Generic;

namespace NorbeVex.AuthServer.Extensions.Services
{
    public class SubjectDetailsService
    {
        public string SaveAuthenticationProfile(SubjectDetails subject)
        {
            Guard.Null("subject", subject, false);
            Guard.Null("subject.AuthenticationTypeId", subject.AuthenticationTypeId, true);
            Guard.Null("subject.UserId", subject.UserId, true);
            Guard.Null("subject.ProviderId", subject.ProviderId, true);
            Guard.Null("subject.ProviderUserId", subject.ProviderUserId, true);
            Guard.Null("subject.TenantId", subject.TenantId, true);

            // Any Id supplied by the caller is overwritten, so every save gets a new identifier.
            subject.Id = Guid.NewGuid();

            string successId = new SubjectDetailsDAL().SaveSubjectDetails(subject);

            // Runs only after the save has returned, so a failure here leaves the saved subject in
            // place.
            ServiceLocator.Resolve<IUserSettingsService>()
                .UpdateUserSettings(new UserSettings(){
                    AddedBy = UserIdentity.UserId,
                    Setting = new Settings(){
                        Attributes = new Dictionary<string, string>(){
                            {"LoginProvider", subject.AuthenticationTypeId.ToString()}
                        }
                    }, UserId = subject.UserId.ToString()
                });

            // Returns the string produced by the DAL save.
            return successId;
        }
    }
}
