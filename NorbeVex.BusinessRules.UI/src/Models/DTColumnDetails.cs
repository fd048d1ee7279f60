/*
 * Describes one decision-table column as an editable, bindable model. Choosing a variable rebuilds
 * the list of allowed control types, and choosing a control type picks the cell value type
 * (ColumnDataType) from that control and the variable's type. Setting the column type fills in a
 * default statement if there is none. Setting the statement on a range control checks that it has
 * at most two comma-separated parts and records errors through INotifyDataErrorInfo. GetCondition
 * and GetAction turn the statement into a rule condition or action. The constructor sets its
 * defaults before any variable exists, so the data type stays StringValue until a variable
 * arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using GalaSoft.MvvmLight;
using NorbeVex.Rules.Core;
using NorbeVex.BusinessRules.UI.Helpers;
using System.Globalization;

namespace NorbeVex.BusinessRules.UI.Models
{
    [DataContract]
    public class DTColumnDetails : ViewModelBase, INotifyDataErrorInfo
    {
        #region Private Fields
        private Guid id;
        private string groupName;
        private string columnName;
        private string displayName;
        private string description;
        /// <summary>
        /// Kept alongside _variableName: when no variable object is set, DTConvertor uses
        /// VariableName instead.
        /// </summary>
        private IRuleVariable _selectedVariable;
        private string _variableName;
        /// <summary>
        /// Holds a display string such as "Text Box" or "Date Picker Range"; SetDataType and the
        /// range checks match on these exact strings.
        /// </summary>
        private string _selectedControl;
        private ObservableCollection<string> controlTypes;
        private string _selectedColType;
        private ObservableCollection<string> _columnTypes;
        private string statement;
        private bool isMandatory;
        private Type _columnDataType;

        #endregion

        #region Ctor

        /// <summary>
        /// Setup default values for Control Type, Column Type, GroupName and display order
        /// </summary>
        public DTColumnDetails()
        {
            // Each instance gets a new Guid; FromDecisionTable does not assign Id, so converted
            // columns also get fresh ones.
            Id = Guid.NewGuid();
            // Takes the next value of a static counter shared by all instances, so the first three
            // columns created get 0, 1 and 2; FromDecisionTable overwrites this with the stored
            // index.
            DisplayIndex = index++;
            // Set while no variable exists, so the setter's default-statement branch is skipped.
            SelectedColumnType = "Condition";
            // With no variable yet, SetDataType returns early, and the next line supplies the data
            // type.
            SelectedControlType = "Text Box";
            GroupName = "----";
            ColumnDataType = typeof(StringValue);
            // Null yields only "Text Box", which matches the default control.
            SetControlTypes(null);
        }

        #endregion

        #region Public Properties

        [DataMember]
        public Guid Id
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged(()=>this.Id);
            }
        }

        [DataMember]
        public int DisplayIndex
        {
            get;
            set;
        }

        [DataMember]
        public string GroupName
        {
            get { return groupName; }
            set
            {
                groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        [DataMember]
        [Display(Description = "Should be unique and cannot be changed later.")]
        [Required(ErrorMessage = "Column name required!", AllowEmptyStrings = false)]
        public string ColumnName
        {
            get { return columnName; }
            set
            {
                columnName = value;
                RaisePropertyChanged("ColumnName");
            }
        }

        [DataMember]
        [Required(ErrorMessage = "Column Display name required!", AllowEmptyStrings = false)]
        public string DisplayName
        {
            // A null or empty display name reads back as ColumnName, so setting it empty restores
            // the fallback, and the Required check passes whenever ColumnName has a value.
            get { return string.IsNullOrEmpty(displayName) ? ColumnName : displayName; }
            set
            {
                displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }

        [DataMember]
        public string Description
        {
            get { return description; }
            set
            {
                description = value;
                RaisePropertyChanged("Description");
            }
        }

        [DataMember]
        public IRuleVariable SelectedVariable
        {
            get { return _selectedVariable; }
            set
            {
                _selectedVariable = value;
                RaisePropertyChanged(()=>this.SelectedVariable);
                // Only the list is rebuilt; SelectedControlType keeps its current value even if it
                // is no longer among the offered types.
                SetControlTypes(_selectedVariable);
                // The data type is derived again only for a Variable, from the stored control; for
                // example, an Int variable with "Text Box" yields IntValue. Any other variable
                // kind leaves ColumnDataType as it was.
                if (_selectedVariable is Variable) SetDataType(_selectedControl);
            }
        }

        /// <summary>
        /// Not serialized; DTConvertor uses it as the name when SelectedVariable is null.
        /// </summary>
        public string VariableName
        {
            get
            {
                return _variableName;
            }
            set
            {
                _variableName = value;
                RaisePropertyChanged(()=>this.VariableName);
            }
        }

        [DataMember]
        [Required(ErrorMessage = "Select a control type")]
        public string SelectedControlType
        {
            get { return _selectedControl; }
            set
            {
                // A null value leaves the stored control and data type unchanged, but observers
                // are still notified.
                if (value != null)
                {
                    _selectedControl = value;
                    SetDataType(_selectedControl);
                }
                RaisePropertyChanged(()=>this.SelectedControlType);
            }
        }

        public ObservableCollection<string> ControlTypes
        {
            get { return controlTypes; }
            set
            {
                controlTypes = value;
                RaisePropertyChanged(()=>this.ControlTypes);
            }
        }

        [DataMember]
        [Required(ErrorMessage = "Is this column is an Input or Output Column")]
        public string SelectedColumnType
        {
            get
            {
                return _selectedColType;
            }
            set
            {
                _selectedColType = value;
                RaisePropertyChanged(()=>this.SelectedColumnType);
                // Fills in a default assignment only when there is no statement and a variable is
                // set; for example, variable "Age" gives "Age = @va". An existing statement is
                // never overwritten. Because this goes through the Statement setter, range
                // validation also runs.
                if (string.IsNullOrEmpty(Statement) && SelectedVariable != null)
                {
                    this.Statement = string.Format(CultureInfo.InvariantCulture, "{0} = @va", SelectedVariable.Name);
                }
            }
        }

        private void SetDataType(string value)
        {
            // Without a variable, the data type stays as it was, which is StringValue straight
            // after construction.
            if (this.SelectedVariable == null) return;
            // Maps the control to a cell value type. Controls that are not listed, and numeric
            // controls whose variable type is neither Int nor Decimal, leave ColumnDataType
            // unchanged.
            switch (value)
            {
                case "Text Box":
                case "Spin Box":
                    switch (((SelectedVariable as Variable).Type))
                    {
                        case VariableType.Int:
                            this.ColumnDataType = typeof(IntValue);
                            break;
                        case VariableType.Decimal:
                            this.ColumnDataType = typeof(DecimalValue);
                            break;
                    }
                    break;
                case "Check Box":
                    this.ColumnDataType = typeof(BoolValue);
                    break;
                case "Date Picker":
                    this.ColumnDataType = typeof(DateValue);
                    break;
                case "Drop Down Box":
                    this.ColumnDataType = typeof(LookupValue);
                    break;
                case "Text Box Range":
                case "Spin Box Range":
                    switch (((SelectedVariable as Variable).Type))
                    {
                        case VariableType.Int:
                            this.ColumnDataType = typeof(IntValueRange);
                            break;
                        case VariableType.Decimal:
                            this.ColumnDataType = typeof(DecimalValueRange);
                            break;
                    }
                    break;
                case "Drop Down Box Range":
                    // A range drop-down stores a StringListValue rather than a range type.
                    this.ColumnDataType = typeof(StringListValue);
                    break;
                case "Date Picker Range":
                    this.ColumnDataType = typeof(DateValueRange);
                    break;
            }
        }

        public ObservableCollection<string> ColumnTypes
        {
            get
            {
                // Built lazily from the ColumnType enum names, giving "Condition" and "Action";
                // DTConvertor compares SelectedColumnType against the literal "Condition".
                if (_columnTypes == null)
                {
                    string[] arr = new String[]
                    { 
                        ColumnType.Condition.ToString(),
                        ColumnType.Action.ToString()
                    };
                    _columnTypes = new ObservableCollection<string>(arr);
                }
                return _columnTypes;
            }
            set
            {
                _columnTypes = value;
                RaisePropertyChanged(()=>this.ColumnTypes);
            }
        }


        [Required(AllowEmptyStrings = false)]
        [Display(Description = "Use '@va' for cell value. For Range values use ',' to seperate two conditions.")]
        [DataMember]
        public string Statement
        {
            get { return statement; }
            set
            {
                statement = value;
                // Only range controls are validated. "a > 1, a < 5" splits into two parts and
                // clears the error, while "a, b, c" gives three parts and records one. The value
                // is stored before the check, so a statement that fails is still kept.
                if (this.SelectedControlType.Contains("Range"))
                {
                    var conditions = Statement.Split(new[] { ',' });
                    if (conditions.Length > 2)
                    {
                        AddErrorForProperty("Statement", "Should contain maximum two conditions only!");
                    }
                    else
                    {
                        ClearErrorFromProperty("Statement");
                    }
                }
                RaisePropertyChanged(() => this.Statement);
            }
        }

        [DataMember]
        [Display(Description = "Whether the user must enter a valid value in this column to proceed further.")]
        public bool IsMandatory
        {
            get { return isMandatory; }
            set
            {
                isMandatory = value;
                RaisePropertyChanged(()=>this.IsMandatory);
            }
        }        
        public Type ColumnDataType
        {
            get { return _columnDataType; }
            set
            {
                _columnDataType = value;
                RaisePropertyChanged(() => this.ColumnDataType);
            }
        }

        #endregion
        #region INotifyDataErrorInfo
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// A null or empty name returns null. Any other name gets an empty list created on first
        /// request, so a property that has never been checked returns an empty list.
        /// </summary>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            else
            {
                MakeOrCreatePropertyErrorList(propertyName);
                return _currentErrors[propertyName];
            }
        }
        public bool HasErrors
        {
            get
            {
                // True when any property has at least one stored message; lists emptied by
                // ClearErrorFromProperty do not count.
                return _currentErrors.Where(c => c.Value.Count > 0).Count() > 0;
            }
        }
        private void FireErrorsChanged(string property)
        {
            if (this.ErrorsChanged != null)
            {
                this.ErrorsChanged(this, new DataErrorsChangedEventArgs(property));
            }
        }
        /// <summary>
        /// Error messages per property; lists are created on demand and later cleared, never
        /// removed.
        /// </summary>
        readonly Dictionary<string, List<string>> _currentErrors = new Dictionary<string, List<string>>();
        public void ClearErrorFromProperty(string property)
        {
            MakeOrCreatePropertyErrorList(property);
            // Clears every message for the property, not only the condition-count one.
            _currentErrors[property].Clear();
            FireErrorsChanged(property);
        }
        public void AddErrorForProperty(string property, string error)
        {
            MakeOrCreatePropertyErrorList(property);
            // Messages accumulate, so setting two failing statements in a row stores the same
            // message twice until a passing value clears the list.
            _currentErrors[property].Add(error);
            FireErrorsChanged(property);
        }
        private void MakeOrCreatePropertyErrorList(string propertyName)
        {
            if (!_currentErrors.ContainsKey(propertyName))
            {
                _currentErrors[propertyName] = new List<string>();
            }
        }

        #endregion
        #region Private Methods
        /// <summary>
        /// Set Available Control types based on selected Variable type
        /// </summary>
        private void SetControlTypes(IRuleVariable _selectedVariable)
        {
            // A fresh collection is assigned each time, so bindings see a ControlTypes replacement
            // rather than changes to its items.
            ObservableCollection<string> controlTypes = new ObservableCollection<string>();
            // LookupVariable is tested before Variable, so a lookup variable gets only "Drop Down
            // Box" even if it is also a Variable.
            if (_selectedVariable is LookupVariable)
            {
                controlTypes.Add("Drop Down Box");
            }
            else if (_selectedVariable is Variable)
            {
                // Numeric variables offer both single and range editors. A Variable whose type
                // matches no case here gets an empty list.
                switch (((_selectedVariable as Variable).Type))
                {
                    case VariableType.String:
                        controlTypes.Add("Text Box");
                        break;
                    case VariableType.Int:
                    case VariableType.Decimal:
                        controlTypes.Add("Text Box");
                        controlTypes.Add("Text Box Range");
                        controlTypes.Add("Spin Box");
                        controlTypes.Add("Spin Box Range");
                        break;
                    case VariableType.Date:
                        controlTypes.Add("Date Picker");
                        controlTypes.Add("Date Picker Range");
                        break;
                    case VariableType.Bool:
                        controlTypes.Add("Check Box");
                        break;
                }
            }
            else
            {
                // Null, or any other variable kind, falls back to a plain text box.
                controlTypes.Add("Text Box");
            }
            this.ControlTypes = controlTypes;
        }

        #endregion

        #region Rule Members

        public IRuleCondition GetCondition(object value, ExecutionMode mode, WorkingMemory wm)
        {
            string condition = string.Empty;
            condition = Statement;
            // An empty statement means no condition. Otherwise the statement is wrapped in
            // parentheses and joined with AND; for example, "Age > 18" becomes "(Age > 18)".
            if (string.IsNullOrEmpty(condition)) return null;
            GenericCondition cond = new GenericCondition("(" + condition + ")");
            cond.LogicalOperator = LogicalOperator.And;
            return cond;
        }

        public IRuleAction GetAction(object value, ExecutionMode mode, WorkingMemory wm)
        {
            string action = string.Empty;
            action = Statement;
            // The action text is passed through as written, without the parentheses a condition
            // gets.
            if (string.IsNullOrEmpty(action)) return null;
            return new GenericAction(action);
        }

        #endregion      

        /// <summary>
        /// Shared by all instances and read only by the constructor.
        /// </summary>
        static int index = 0;        
    }
}
