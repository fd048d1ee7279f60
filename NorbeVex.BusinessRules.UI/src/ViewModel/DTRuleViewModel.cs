/*
 * Holds the state behind a decision table rule editor: the rule's rows, columns, column groups and
 * variables, all exposed as bindable collections. LoadRuleSet fetches the variables first, then
 * the ruleset XML for the TenantId and RuleName pair, and turns its first rule into rows and
 * columns. An editable placeholder row always sits at the end of DTRows, and a new one is appended
 * once the current one validates. Columns map to properties that CustomTypeHelper adds to and
 * removes from the DTRowData type. Mandatory columns get a RequiredAttribute, which drives row
 * validation. SaveRuleSet writes the rows and columns back as a one-rule ruleset through
 * ServiceProxy and reports the outcome through Messenger with the "Save" token.
 */
namespace NorbeVex.BusinessRules.UI.ViewModel
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;

    using NorbeVex.BusinessRules.UI.Helpers;
    using NorbeVex.BusinessRules.UI.Models;
    using NorbeVex.BusinessRules.UI.RuleServiceReference;
    using RuleContext = NorbeVex.BusinessRules.UI.RuleServiceReference.RuleContext;
    using ScreenContext = NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenContext;
    using ScreenType = NorbeVex.BusinessRules.UI.RuleServiceReference.ScreenType;
    using NorbeVex.BusinessRules.UI.Services;
    using NorbeVex.Rules.Core;
    using NorbeVex.Rules.Utils;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using GalaSoft.MvvmLight.Threading;

    #endregion

    /// <summary>
    /// Decision table MVVM class
    /// </summary>
    [Export]
    public class DTRuleViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// Filled by LoadVariables; GetVaiable searches it by name.
        /// </summary>
        private ObservableCollection<IRuleVariable> _variables;
        /// <summary>
        /// Built lazily by ColumnGroupsCollectionView and reset to null whenever ColumnGroups is
        /// replaced.
        /// </summary>
        private ICollectionView _colgropCollectionView;
        private ObservableCollection<ColumnGroup> columnGroups;
        private string _selectedColumnGroup;
        /// <summary>
        /// Trailing placeholder row that the user types into; it is excluded from GetRows,
        /// validation and saving, and its PropertyChanged handler appends a fresh placeholder once
        /// it becomes valid.
        /// </summary>
        public DTRowData emptyRow;

        /// <summary>
        /// Save rule command
        /// </summary>
        private RelayCommand _saveCommand;

        /// <summary>
        /// Command to save dt columns
        /// </summary>
        private RelayCommand _saveDTColumnCommand;

        /// <summary>
        /// Command to add new column
        /// </summary>
        private RelayCommand _addDTColumnCommand;

        /// <summary>
        /// Command to delete the column
        /// </summary>
        private RelayCommand _deleteDTColumnCommand;

        /// <summary>
        /// Rule Name
        /// </summary>
        private string ruleName;

        /// <summary>
        /// DTRows
        /// </summary>
        private ObservableCollection<DTRowData> _dtRows;

        /// <summary>
        /// Column Collection View
        /// </summary>
        private ICollectionView _columnsCollectionView;

        /// <summary>
        /// Collection of dt columns
        /// </summary>
        private ObservableCollection<DTColumnDetails> _dtColumns;

        /// <summary>
        /// Backs the CurrentDTColumn property
        /// </summary>
        private DTColumnDetails _currentDTColumn;

        #endregion

        #region Public Properties

        /// <summary>
        /// Current decision table rule instance
        /// </summary>
        public DecisionTableRuleData DecisionTableRule { get; set; }

        /// <summary>
        /// Current data column type
        /// </summary>
        private Type DTRowType { get; set; }

        public string WCFURL { get; set; }

        public string TenantId { get; set; }

        /// <summary>
        /// Set by LoadRuleSet from the service XML, or created by SaveRuleSet when nothing was
        /// loaded.
        /// </summary>
        public Ruleset RuleSet { get; private set; }

        #endregion
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the DTRuleViewModel class.
        /// </summary>
        public DTRuleViewModel()
        {
            // Empty collections are created up front so bindings, FillDefaultData and SaveRuleSet
            // never meet null; assigning DTColumns through its setter also attaches the
            // collection-changed handler.
            this.DecisionTableRule = new DecisionTableRuleData();
            this.DTRows = new ObservableCollection<DTRowData>();
            this.DTColumns = new ObservableCollection<DTColumnDetails>();
            this.ColumnGroups = new ObservableCollection<ColumnGroup>();
        }

        #endregion


        /// <summary>
        /// Asks the service for the variables available to this ruleset and reports through
        /// varCallback whether a list came back.
        /// </summary>
        private void LoadVariables(Action<bool> varCallback)
        {
            // The ruleset code and the screen name are both taken from RuleName, so RuleName and
            // TenantId must be set before loading.
            ScreenContext screenContext = new ScreenContext()
            {
                IsAddMode = true,
                IsNamedRule = false,
                IsTransposedScreen = false,
                ScreenName = RuleName,
                ScreenType = ScreenType.DecisionTable,
                RuleContext = new RuleContext() { TenantId = this.TenantId, RulesetCode = this.RuleName }
            };
            ServiceProxy.GetVariablesList(screenContext, (List<IRuleVariable> variables) =>
            {
                // A null reply still leaves Variables as an empty collection, so GetVaiable and
                // bindings never see null.
                if (variables != null)
                    this.Variables = new ObservableCollection<IRuleVariable>(variables);
                else
                    this.Variables = new ObservableCollection<IRuleVariable>();

                // True only when the service returned a list, even if that list is empty.
                varCallback(variables != null ? true : false
                    );
            });
        }
        /// <summary>
        /// Load rule schema
        /// </summary>
        /// <param name="callback">callback</param>
        public void LoadRuleSet(Action<bool, Exception> callback)
        {            
            // Without both TenantId and RuleName, no service call is made and the callback gets
            // false with no exception.
            if (!string.IsNullOrEmpty(this.TenantId) && !string.IsNullOrEmpty(this.RuleName))
            {
                // Variables are loaded before the ruleset; if they fail, the ruleset is not
                // requested at all.
                this.LoadVariables((bool loaded) =>
                {
                    if (loaded)
                        ServiceProxy.GetRuleSet(this.TenantId, this.RuleName, (xml, ex) =>
                        {
                            // An empty or null XML reply is passed on as a failure together with
                            // whatever exception the service gave.
                            if (!string.IsNullOrEmpty(xml))
                            {
                                // The `as` cast yields null if the XML does not describe a
                                // Ruleset, which sends control to the reset branch below.
                                this.RuleSet = XmlRepresentation.FromXML(xml) as Ruleset;
                                if (this.RuleSet != null && this.RuleSet.Count > 0)
                                {
                                    // Only the first rule in the ruleset is edited; any further
                                    // rules are ignored here and are dropped by SaveRuleSet, which
                                    // clears the set.
                                    IRule r = this.RuleSet[0];
                                    // The `as` cast gives null if the first rule is not a decision
                                    // table.
                                    this.DecisionTableRule = DTConvertor.FromDecisionTable(r as DecisionTable);

                                    // If conversion yields nothing, the editor keeps its previous
                                    // rows and columns, yet the callback below still reports
                                    // success.
                                    if (this.DecisionTableRule != null)
                                    {
                                        // Assigning through the setters raises change
                                        // notifications, and the DTColumns setter rewires the
                                        // collection handler and resets ColumnModified to false.
                                        this.DTRows = new ObservableCollection<DTRowData>(this.DecisionTableRule.Rows);
                                        this.DTColumns = new ObservableCollection<DTColumnDetails>(this.DecisionTableRule.Columns);
                                        // One group per distinct GroupName, in first-seen order;
                                        // for example, columns in groups A, B, A give groups A and
                                        // B.
                                        this.ColumnGroups = new ObservableCollection<ColumnGroup>(this.DTColumns.Select(c => c.GroupName).Distinct().Select(g => new ColumnGroup(g)).ToList());
                                        // Added last so the placeholder gets a default value for
                                        // every loaded column.
                                        this.AddEmptyRow();
                                    }

                                    callback(true, null);
                                }
                                else
                                {
                                    // A ruleset with no rules clears rows, columns and the rule
                                    // data and reports failure.
                                    this.DecisionTableRule = new DecisionTableRuleData();
                                    this.DTRows = new ObservableCollection<DTRowData>();
                                    this.DTColumns = new ObservableCollection<DTColumnDetails>();
                                    callback(false, ex);
                                }
                            }
                            else
                            {
                                callback(false, ex);
                            }
                        });
                    else
                        callback(false, null);
                });
            }
            else
            {
                callback(false, null);
            }
        }

        /// <summary>
        /// Returns the first variable whose Name matches exactly (case-sensitive), or null when
        /// none matches or no variables are loaded.
        /// </summary>
        public IRuleVariable GetVaiable(string variableName)
        {
            if (this.Variables == null || this.Variables.Count == 0)
                return null;

            var variables = this.Variables.Where(v => v.Name == variableName);
            return variables.Count() > 0 ? variables.First() : null;
        }
        public ObservableCollection<IRuleVariable> Variables
        {
            get { return this._variables; }

            set
            {
                this._variables = value;
                this.RaisePropertyChanged(() => this.Variables);
            }
        }

        #region ColumnGroup related properties

        /// <summary>
        /// Collection view for column groups
        /// </summary>
        public ICollectionView ColumnGroupsCollectionView
        {
            get
            {
                // The view is built over the collection ColumnGroups holds, and again after
                // ColumnGroups is replaced.
                if (this._colgropCollectionView == null)
                {
                    // The view wraps the current collection instance, so it must be rebuilt after
                    // ColumnGroups points at a new collection.
                    CollectionViewSource source = new CollectionViewSource();
                    source.Source = this.ColumnGroups;
                    this._colgropCollectionView = source.View;
                }

                return this._colgropCollectionView;
            }
        }

        public ObservableCollection<ColumnGroup> ColumnGroups
        {
            get { return this.columnGroups; }
            set
            {
                this.columnGroups = value;
                // Dropping the cached view makes the next read of ColumnGroupsCollectionView wrap
                // the new collection, and the second notification tells bindings to fetch it.
                this._colgropCollectionView = null;
                this.RaisePropertyChanged(() => this.ColumnGroups);
                this.RaisePropertyChanged(() => this.ColumnGroupsCollectionView);
            }
        }

        public string SelectedColumnGroup
        {
            get { return this._selectedColumnGroup; }
            set
            {
                this._selectedColumnGroup = value;
                this.RaisePropertyChanged(() => this.SelectedColumnGroup);
            }
        }
        #endregion

        #region DTRow Related Members

        /// <summary>
        /// Add empty row
        /// </summary>
        private void AddEmptyRow()
        {
            // The old placeholder stops being watched, so from now on it stays in DTRows as an
            // ordinary row.
            if (this.emptyRow != null)
                this.emptyRow.PropertyChanged -= new PropertyChangedEventHandler(emptyRow_PropertyChanged);

            // FillDefaultData gives the new placeholder one value per column, matching that
            // column's type.
            this.emptyRow = new DTRowData();
            this.FillDefaultData(this.emptyRow);

            // The handler is attached before the row joins DTRows, so the first edit from the grid
            // is seen.
            this.emptyRow.PropertyChanged += new PropertyChangedEventHandler(emptyRow_PropertyChanged);
            this.DTRows.Add(this.emptyRow);
        }

        /// <summary>
        /// Fills empty data to row
        /// </summary>
        /// <param name="row">row to be filled</param>
        private void FillDefaultData(DTRowData row)
        {
            // Add required property values
            foreach (DTColumnDetails col in this.DTColumns)
            {
                // Every column gets the default for its ColumnDataType, so each column property
                // exists on the row before it is bound or validated.
                row.SetPropertyValue(col.ColumnName, ReflectionHelpers.GetDefaultForType(col.ColumnDataType));
            }
        }

        /// <summary>
        /// Checks the count condition for empty row
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event arguments</param>
        private void emptyRow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Empty row is valid, then add new row
            if (Validator.TryValidateObject(this.emptyRow, new ValidationContext(this.emptyRow), new List<ValidationResult>()))
            {
                // The placeholder now holds valid data, so it becomes a real row and a new blank
                // placeholder is appended after it.
                this.AddEmptyRow();
            }
        }

        /// <summary>
        /// Inserts new row before specified row
        /// </summary>
        /// <param name="row"></param>
        public void InsertNewRow(DTRowData row)
        {
            // A null row or one not in DTRows is ignored.
            if (row != null)
            {
                // Insert at the found index pushes the given row down, so the new row lands
                // directly above it; for example, a row at index 2 moves to 3 and the new row
                // takes 2.
                int location = this.DTRows.IndexOf(row);

                if (location >= 0)
                {
                    // The inserted row is not watched, so editing it never appends rows.
                    DTRowData newRow = new DTRowData();
                    this.FillDefaultData(newRow);
                    this.DTRows.Insert(location, newRow);
                }
            }
        }

        /// <summary>
        /// Update rows
        /// </summary>
        public void UpdateRows()
        {
            // The placeholder handler is detached while properties and defaults are written, so
            // any change notification from the placeholder during the loop cannot trigger
            // validation and append extra rows.
            if (this.emptyRow != null)
                this.emptyRow.PropertyChanged -= new PropertyChangedEventHandler(emptyRow_PropertyChanged);

            // Columns with an empty ColumnName are skipped entirely.
            foreach (var col in DTColumns)
            {
                // If property not present, add new default property
                if (!string.IsNullOrEmpty(col.ColumnName) && !CustomTypeHelper<DTRowData>.HasProperty(col.ColumnName))
                {
                    // Mandatory columns get a RequiredAttribute, which is what makes
                    // Validator.TryValidateObject reject rows that leave them empty.
                    if (col.IsMandatory)
                    {
                        CustomTypeHelper<DTRowData>.AddProperty(col.ColumnName, col.ColumnDataType, new List<Attribute>() { new RequiredAttribute() });
                    }
                    else
                    {
                        CustomTypeHelper<DTRowData>.AddProperty(col.ColumnName, col.ColumnDataType);
                    }

                    // The new property is filled with its type's default on every row, the
                    // placeholder included.
                    foreach (DTRowData row in this.DTRows)
                        row.SetPropertyValue(col.ColumnName, ReflectionHelpers.GetDefaultForType(col.ColumnDataType)); ;
                }
                else if (!string.IsNullOrEmpty(col.ColumnName) && col.IsMandatory)
                {
                    // A column that already exists as a property but is now marked mandatory gets
                    // the RequiredAttribute added afterwards; for example, one created by
                    // AddColumn, which adds no attributes.
                    CustomTypeHelper<DTRowData>.AddAttributeToProperty(col.ColumnName, new List<Attribute>() { new RequiredAttribute() });
                }             
            }
			// Reattached only after every column is processed, so the placeholder watches the
			// final set of properties.
			if (this.emptyRow != null)
				this.emptyRow.PropertyChanged += new PropertyChangedEventHandler(emptyRow_PropertyChanged);
        }

        /// <summary>
        /// Updates the column
        /// </summary>
        /// <param name="colDetails">column details</param>
        private void UpdateColumn(DTColumnDetails colDetails)
        {
            // Matches on ColumnName; only the first match is removed, which fires
            // DTColumns_CollectionChanged and drops the matching row property.
            var cols = from c in this.DTColumns
                       where c.ColumnName == colDetails.ColumnName
                       select c;

            if (cols.Count() > 0)
            {
                this.DTColumns.Remove(cols.First());
            }

            // The column is appended with a display index one past the highest one; for example,
            // indexes 1 and 3 give 4, and an empty list gives 1.
            int maxDisplayIndex = 0;
            if (this.DTColumns.Count > 0)
                maxDisplayIndex = this.DTColumns.Max(x => x.DisplayIndex);

            colDetails.DisplayIndex = maxDisplayIndex + 1;
            this.DTColumns.Add(colDetails);

            // Making it current subscribes to its PropertyChanged, so renaming it is checked for
            // uniqueness.
            this.CurrentDTColumn = colDetails;
        }

        /// <summary>
        /// Unlike UpdateColumn, this adds the row property right away and does not replace a column
        /// of the same name; it adds no RequiredAttribute even for mandatory columns, which is left
        /// to UpdateRows.
        /// </summary>
        private void AddColumn(DTColumnDetails colDetails)
        {
            if (!CustomTypeHelper<DTRowData>.HasProperty(colDetails.ColumnName))
                CustomTypeHelper<DTRowData>.AddProperty(colDetails.ColumnName, colDetails.ColumnDataType);

            int maxDisplayIndex = 0;

            if (this.DTColumns.Count > 0)
                maxDisplayIndex = this.DTColumns.Max(x => x.DisplayIndex);

            colDetails.DisplayIndex = maxDisplayIndex + 1;
            this.DTColumns.Add(colDetails);
        }

        /// <summary>
        /// Adds new column
        /// </summary>
        public void AddNewColumn()
        {
            // A fresh column goes through UpdateColumn, so it gets the next display index and
            // becomes CurrentDTColumn.
            DTColumnDetails colDetails = new DTColumnDetails();
            this.UpdateColumn(colDetails);
        }

        /// <summary>
        /// Updates the display index
        /// </summary>
        /// <param name="colIndices">Column indices</param>
        public void UpdateColumnDisplayIndex(Dictionary<string, int> colIndices)
        {
            // Keys are matched against DisplayName, not ColumnName; unknown names are skipped and
            // only the first column with a matching name is updated.
            foreach (var kvp in colIndices)
            {
                var cols = from c in this.DTColumns
                           where c.DisplayName == kvp.Key
                           select c;

                if (cols.Count() > 0)
                {
                    cols.First().DisplayIndex = kvp.Value;
                }
            }
        }

        #endregion

        #region Command Related Members

        /// <summary>
        /// Gets the command to save rule
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                if (this._saveCommand == null)
                {
                    // The can-execute delegate always returns true, so the command is never
                    // disabled.
                    this._saveCommand = new RelayCommand(
                         () =>
                         {
                             this.SaveRuleSet();
                         },

                         () => true);
                }

                return this._saveCommand;
            }
        }

        /// <summary>
        /// Save rule set
        /// </summary>
        public void SaveRuleSet()
        {
            // With no columns there is nothing to save, and no message is sent.
            if (this.DTColumns.Count == 0)
                return;
            // UpdateRows runs first so every column has a row property, and mandatory columns
            // carry RequiredAttribute before validation.
            this.UpdateRows();
            // Row validation is skipped when the column collection has changed since it was last
            // assigned; then rows are saved as they are.
            if (!ColumnModified)
                if (!this.ValidateRowDatas()) return;

            // The placeholder row is left out of the saved rows.
            this.DecisionTableRule.Rows = this.DTRows.Where(r=>r != emptyRow).ToList();
            this.DecisionTableRule.Columns = this.DTColumns.ToList();
            DecisionTable dtRule = DTConvertor.ToDecisionTable(this.DecisionTableRule);
            // With no loaded ruleset, a new one is created and given an identifier before the code
            // and tenant are written.
            if (this.RuleSet == null)
            {
                this.RuleSet = new Ruleset();
                this.RuleSet.Identifier = new RulesetIdentifier();
            }

            this.RuleSet.Identifier.Code = this.RuleName;
            this.RuleSet.Identifier.TenantId = this.TenantId;

            // The ruleset ends up holding exactly this one decision table, replacing whatever
            // rules it held before.
            this.RuleSet.Clear();
            this.RuleSet.Add(dtRule);
            string xmlRuleSet = XmlRepresentation.ToXML<Ruleset>(this.RuleSet);

            // The save is asynchronous; the outcome is only reported through the callback below.
            ServiceProxy.SaveRuleSet(this.TenantId, this.RuleName, xmlRuleSet, (success) =>
            {
                // After column changes, listeners get a plain true on the "Save" token whether or
                // not the save succeeded; otherwise they get a success or error dialog message on
                // the same token.
                if (ColumnModified) Messenger.Default.Send(true, "Save");
                else
                Messenger.Default.Send(new DialogMessage(
                            success ? "Rule Saved Successfully!" : "Error while saving rule!",
                            (r) =>
                            {
                            }) { Caption = success ? "Success" : "Error" }, "Save");
            });
        }

        /// <summary>
        /// Validate rows
        /// </summary>
        /// <returns>whether validation is success or not</returns>
        private bool ValidateRowDatas()
        {
            // Every row is checked, without stopping at the first failure, so each invalid row is
            // flagged.
            bool validate = true;

            foreach (var row in DTRows.Where(r => r != emptyRow))
            {
                // Earlier errors and flags are cleared first, so a row that is now valid shows no
                // stale error.
                row.ClearErrors();
                row.IsValid = true;

                List<ValidationResult> res = new List<ValidationResult>();
                var validationContext = new ValidationContext(row);

                if (!Validator.TryValidateObject(row, validationContext, res))
                {
                    // The error is added through the dispatcher so it reaches the UI even when
                    // validation runs off the UI thread, while IsValid is set at once.
                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(
                        () =>
                        {
                            // Only the first validation result and its first member name are shown
                            // per row.
                            row.AddErrorForProperty(res[0].MemberNames.First(), res[0].ErrorMessage);
                        });
                    row.IsValid = false;
                    validate = false;
                }
            }

            return validate;
        }

        #endregion

        #region Column related members

        /// <summary>
        /// Gets the command for adding new DT Column
        /// </summary>
        public RelayCommand SaveDTColumnCommand
        {
            get
            {
                if (this._saveDTColumnCommand == null)
                {
                    // The action is empty, so executing this command does nothing.
                    this._saveDTColumnCommand = new RelayCommand(
                         () =>
                         {
                             
                         });
                }

                return this._saveDTColumnCommand;
            }
        }

        /// <summary>
        /// Event handler for property changed
        /// </summary>
        /// <param name="sender">source of the event</param>
        /// <param name="e">event arguments</param>
        private void CurrentDTColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ColumnName")
            {
                // The current column is itself in DTColumns, so a count of one means no other
                // column shares its new name; two or more marks it as a duplicate.
                if (this.DTColumns.Count(c => c.ColumnName == this.CurrentDTColumn.ColumnName) == 1) // 1 - For Copied column ( Same Column Name )
                {
                    this.CurrentDTColumn.ClearErrorFromProperty("ColumnName");
                }
                else
                {
                    this.CurrentDTColumn.AddErrorForProperty("ColumnName", "Column Name should be unique!");
                }
            }
        }

        /// <summary>
        /// Gets command for adding new dt column
        /// </summary>
        public RelayCommand AddingDTColumnCommand
        {
            get
            {
                if (this._addDTColumnCommand == null)
                {
                    // The action is empty, so executing this command does nothing.
                    this._addDTColumnCommand = new RelayCommand(
                         () =>
                         {
                         });
                }

                return this._addDTColumnCommand;
            }
        }

        /// <summary>
        /// Gets the command to delete the column
        /// </summary>
        public RelayCommand DeleteDTColumnCommand
        {
            get
            {
                if (this._deleteDTColumnCommand == null)
                {
                    this._deleteDTColumnCommand = new RelayCommand(
                         () =>                         
                         {
                             // With no current column nothing happens.
                             var dtCol = this.CurrentDTColumn;
                             if (dtCol == null)
                                 return;
                             // Only the row property is removed; the column stays in DTColumns,
                             // and CurrentDTColumn is left as it is.
                             CustomTypeHelper<DTRowData>.RemoveProperty(dtCol.ColumnName);
                         });
                }

                return this._deleteDTColumnCommand;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Rule name
        /// </summary>
        public string RuleName
        {
            get { return this.ruleName; }

            set
            {
                this.ruleName = value;
                this.RaisePropertyChanged(() => this.RuleName);
            }
        }

        /// <summary>
        /// Gets the rows
        /// </summary>
        /// <returns>rows in grid</returns>
        public IEnumerable<DTRowData> GetRows()
        {
            // Lazily filtered view over DTRows without the placeholder; it reflects the collection
            // at the moment it is enumerated.
            return this.DTRows.Where(r=>r!= emptyRow);
        }

        /// <summary>
        /// Gets or sets the DT rows
        /// </summary>
        public ObservableCollection<DTRowData> DTRows
        {
            get { return this._dtRows; }

            set
            {
                // Replacing the collection does not reattach the placeholder; LoadRuleSet calls
                // AddEmptyRow after assigning new rows.
                this._dtRows = value;
                this.RaisePropertyChanged(() => this.DTRows);
            }
        }



        /// <summary>
        /// Collection view for columns
        /// </summary>
        public ICollectionView ColumnsCollectionView
        {
            get
            {
                // The view is built over the collection DTColumns holds, and again after DTColumns
                // is replaced.
                if (this._columnsCollectionView == null)
                {
                    // The view wraps the current DTColumns instance, so it must be rebuilt after
                    // DTColumns is replaced.
                    CollectionViewSource source = new CollectionViewSource();
                    source.Source = this.DTColumns;
                    this._columnsCollectionView = source.View;
                }

                return this._columnsCollectionView;
            }
        }

        /// <summary>
        /// Gets or sets the DT columns
        /// </summary>
        public ObservableCollection<DTColumnDetails> DTColumns
        {
            get { return this._dtColumns; }

            set
            {
                // Detaching from the old collection stops its later changes from marking columns
                // as modified or removing row properties.
                if (this._dtColumns != null)
                {
                    this._dtColumns.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DTColumns_CollectionChanged);
                }

                this._dtColumns = value;
                // Clearing the cached view makes ColumnsCollectionView wrap the new collection on
                // its next read.
                this._columnsCollectionView = null;

                if (this._dtColumns != null)
                {
                    // A newly assigned collection counts as unmodified until its contents change.
                    ColumnModified = false;
                    this._dtColumns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(DTColumns_CollectionChanged);
                }

                this.RaisePropertyChanged(() => this.DTColumns);
                this.RaisePropertyChanged(() => this.ColumnsCollectionView);
            }
        }

        /// <summary>
        /// Set by any add, remove, move or replace in DTColumns and cleared only when DTColumns is
        /// assigned a non-null collection; SaveRuleSet reads it to skip row validation and choose
        /// which message to send.
        /// </summary>
        public bool ColumnModified = false;
        private void DTColumns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every kind of collection change counts as a modification, adds included.
            ColumnModified = true;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // On removal the removed column's property is dropped from the row type; only the
                // first item in OldItems is handled.
                CustomTypeHelper<DTRowData>.RemoveProperty(((DTColumnDetails)e.OldItems[0]).ColumnName);
            }
        }

        public Visibility CanShowNoDataGrid
        {
            get
            {
                // Visible only while there are no columns.
                return this.DTColumns.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            }
            set
            {
                // The value passed in is ignored; assigning anything just makes bindings read the
                // getter again.
                this.RaisePropertyChanged(() => this.CanShowNoDataGrid);
            }
        }
        /// <summary>
        /// Gets or sets the current DT Column
        /// </summary>
        public DTColumnDetails CurrentDTColumn
        {
            get { return this._currentDTColumn; }
            set
            {
                if (this._currentDTColumn != null)
                {
                    // The old column is unsubscribed so renaming it after it stops being current
                    // no longer runs the uniqueness check.
                    this._currentDTColumn.PropertyChanged -= this.CurrentDTColumn_PropertyChanged;
                }

                this._currentDTColumn = value;

                if (this._currentDTColumn != null)
                {
                    this._currentDTColumn.PropertyChanged += this.CurrentDTColumn_PropertyChanged;
                }

                this.RaisePropertyChanged(() => this.CurrentDTColumn);
                // The grid's visibility is refreshed each time the current column changes, since
                // that usually follows adding or changing columns.
                RaisePropertyChanged(() => CanShowNoDataGrid);
            }
        }

        #endregion
    }
}
