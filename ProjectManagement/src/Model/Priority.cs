/*
 * Serializable data contract for a priority lookup value with a name, an active flag and
 * created/updated audit fields, all stored in plain backing fields. Unlike Project, it carries no
 * entity attributes and no tenant property.
 */
using System;
using System.Runtime.Serialization;

namespace ProjectManagement.Model
{
    /// <summary>
    /// This class symbolizes the Priority entity
    /// </summary>
    [Serializable]
    [DataContract]
    public class Priority
    {
        #region Fields

        /// <summary>
        /// Every field and property name carries the Priority_ prefix, so serialized member names
        /// include it too.
        /// </summary>
        private Guid _priority_Id;
        private string _priority_Name;
        private bool _priority_Status;
        private Guid _priority_CreatedBy;
        private DateTime _priority_CreatedOn;
        /// <summary>
        /// Updated-by and updated-on are nullable, so a priority with no update can hold null in
        /// both.
        /// </summary>
        private Guid? _priority_UpdatedBy;
        private DateTime? _priority_UpdatedOn;

        #endregion

        #region Public Properties

        [DataMember]
        public Guid Priority_Id
		{
			get { return _priority_Id; }
			set { _priority_Id = value; }
		}

		[DataMember]
		public string Priority_Name
		{
			get { return _priority_Name; }
			set { _priority_Name = value; }
		}

		[DataMember]
		public bool Priority_Status
		{
			get { return _priority_Status; }
			set { _priority_Status = value; }
		}

		[DataMember]
		public Guid Priority_CreatedBy
		{
			get { return _priority_CreatedBy; }
			set { _priority_CreatedBy = value; }
		}

		[DataMember]
		public DateTime Priority_CreatedOn
		{
			get { return _priority_CreatedOn; }
			set { _priority_CreatedOn = value; }
		}

		[DataMember]
		public Guid? Priority_UpdatedBy
		{
			get { return _priority_UpdatedBy; }
			set { _priority_UpdatedBy = value; }
		}

		[DataMember]
		public DateTime? Priority_UpdatedOn
		{
			get { return _priority_UpdatedOn; }
			set { _priority_UpdatedOn = value; }
		}
        

        #endregion
    }
}
