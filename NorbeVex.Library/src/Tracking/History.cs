/*
 * Holds one change-tracking record as a plain data object. It stores an identifier, the identifier
 * of the item it refers to, a snapshot string, a changes string, when and by whom the change was
 * made, and a ChangeStatus action. Each property only reads or writes its own backing field, with
 * no validation, defaults or links between properties, so callers must supply consistent values
 * themselves.
 */
using System;
using NorbeVex.Library;

namespace NorbeVex.Library.Tracking
{
    /// <summary>
    /// Defines the History class
    /// </summary>
    public class History
    {
       #region Fields

        private string _id; 
        private string _referenceId;
        private string _snapShot;
        private string _changes;
        /// <summary>
        /// DateTime is a value type, so a new History reports DateTime.MinValue here until it is
        /// set, while the string fields start as null.
        /// </summary>
        private DateTime _changedDate;
        private string _changedBy;
        /// <summary>
        /// Starts at the enum's zero value until a caller assigns an action.
        /// </summary>
        private ChangeStatus _changeAction;

        #endregion

        #region Properites

        public string Id 
        {
            get 
            { 
                return _id; 
            }
            set 
            {
                _id = value;
            }
        }

        public string ReferenceId 
        { 
            get 
            { 
                return _referenceId; 
            }
            set 
            {
                _referenceId = value;
            }
           
        }

        public string SnapShot 
        {
            set 
            {
                _snapShot = value;
            } 

            get 
            {
                return _snapShot;
            }

        }

        public string Changes 
        {
            set 
            { 
                _changes = value; 
            }
            get  
            { 
                return _changes; 
            }
        
        }

        public DateTime ChangedDate 
        {
            get 
            { 
                return _changedDate; 
            }

            set 
            { 
                _changedDate = value; 
            }
        }

        public string ChangedBy 
        {
            set 
            {
                _changedBy = value; 
            }
            get 
            { 
                return _changedBy; 
            }
        
        }

        public ChangeStatus ChangeAction 
        {
            get 
            { 
                return _changeAction; 
            }

            set 
            { 
                _changeAction = value; 
            }
        }
        #endregion
        #region Constructor
        
        /// <summary>
        /// Constructor for History Class.
        /// </summary>
        public History()
        {

        }
		
		
		#endregion
    }
}
