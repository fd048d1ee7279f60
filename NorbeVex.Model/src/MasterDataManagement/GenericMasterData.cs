#region Namespace

using System;
using System.Runtime.Serialization;

#endregion Namespace

namespace NorbeVex.Model.MasterDataManagement
{
    /// <summary>
    /// A master data record whose columns are held in its properties.
    /// </summary>
    [Serializable]
    [DataContract]
    public class GenericMasterData : MasterDataEntity
    {
        /// <summary>
        /// Initializes a new instance of the GenericMasterData class.
        /// </summary>
        public GenericMasterData()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GenericMasterData class for the given entity identifier.
        /// </summary>
        public GenericMasterData(string entityIdentifier)
        {
            this.EntityIdentifier = entityIdentifier;
        }

        /// <summary>
        /// Creates a new generic master data record for the given entity identifier.
        /// </summary>
        public override MasterDataEntity Create(string entityIdentifier)
        {
            return new GenericMasterData(entityIdentifier);
        }
    }
}
