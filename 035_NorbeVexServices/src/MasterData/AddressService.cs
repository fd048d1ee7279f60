using System.ServiceModel.Activation;
using NorbeVex.ServiceContracts.MasterData;
using NorbeVex.Model.MasterData;
using NorbeVex.DAL.MasterData;
using NorbeVex.Library.DataAccessLayer;

namespace NorbeVex.Services.MasterData
{
    [AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class AddressService : IAddressService
    {
    }
}
