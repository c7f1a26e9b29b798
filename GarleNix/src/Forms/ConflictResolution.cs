/*
 * Shows a read-only grid that compares an Outlook record with a Norvivo record field by field, and
 * lets the user choose which side wins and whether to repeat that choice. The constructor
 * translates the control texts, builds three column headers, fills the rows through loadData and
 * copies the starting control state into the public properties. loadData turns each Outlook
 * property into a module field name, renames two fields for calendar modules, and formats enum
 * values through getPropertyValue. The change handlers keep OutlookWin, NorvivoWin and
 * SameActionEnabled current, and the accept button only closes the form, so after closing these
 * three properties hold the user's choice.
 */
using GarleNix.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace GarleNix.Forms
{
    public partial class ConflictResolution : Form
    {
        #region member variables
        /// <summary>
        /// Record for the Outlook column; its Properties list decides which rows are built.
        /// </summary>
        OutlookBaseModel outlookModel;
        /// <summary>
        /// Record for the third column; it is read at the same index as outlookModel.Properties, so
        /// its list must be at least as long.
        /// </summary>
        OutlookBaseModel norvivoModel;
        /// <summary>
        /// Three translated header texts; their order fixes column 0 as the field label, 1 as the
        /// Outlook value and 2 as the Norvivo value.
        /// </summary>
        ArrayList headers;
        private bool _outlookWin;
        private bool _norvivoWin;
        private bool _performSameAction;
        /// <summary>
        /// Module name used to fetch field details and to test for calendar-type modules.
        /// </summary>
        private string module;
        private Utils olAddinUtils;
        #endregion

        #region Constructors

        public ConflictResolution(OutlookBaseModel outlookData, OutlookBaseModel norvivoData, string conflictModule)
        {
            InitializeComponent();

            // Translate all fields.
            LanguageTranslator.translateLangStrinsForAllControls(this.Controls);
            this.Text = LanguageTranslator.getTranslatedString(this.Text);

            // These fields must be set before loadData runs, because loadData reads the utils,
            // module, headers and both models.
            olAddinUtils = new Utils();
            module = conflictModule;
            headers = new ArrayList();
            headers.Add(LanguageTranslator.getTranslatedString("CNFLT_RESOLUTION_FIELDNAMES"));
            headers.Add(LanguageTranslator.getTranslatedString("CNFLT_RESOLUTION_OUTLOOK"));
            headers.Add(LanguageTranslator.getTranslatedString("CNFLT_RESOLUTION_VTIGERCRM"));
            this.outlookModel = outlookData;
            this.norvivoModel = norvivoData;
            this.loadData();
            this.loadIconPicture();
            // CheckedChanged fires only on a change, so the starting radio and checkbox state is
            // copied here. The designer checks olwin, so OutlookWin starts true and NorvivoWin
            // false until the user switches.
            this.OutlookWin = this.olwin.Checked;
            this.NorvivoWin = this.vtWin.Checked;
            this.SameActionEnabled = this.sameAction.Checked;
        }

        /// <summary>
        /// Runs the main constructor, then replaces the checkbox text with a count; numConflicts 5
        /// gives the translated perform-action text, " 5 ", then the translated conflicts text.
        /// </summary>
        public ConflictResolution(OutlookBaseModel outlookData, OutlookBaseModel norvivoData, string conflictModule, int numConflicts)
            : this(outlookData, norvivoData, conflictModule)
        {
            this.sameAction.Text = LanguageTranslator.getTranslatedString("CNFLT_RESOLUTION_PEFORM_ACTION") + " "
                + numConflicts + " " + LanguageTranslator.getTranslatedString("CNFLT_RESOLUTION_CONFLICTS");
        }

        #endregion
        /// <summary>
        /// The two radio buttons share one container, so at most one of OutlookWin and NorvivoWin
        /// is true.
        /// </summary>
        public bool OutlookWin
        {
            get { return this._outlookWin; }
            set { this._outlookWin = value; }
        }
        public bool NorvivoWin
        {
            get { return this._norvivoWin; }
            set { this._norvivoWin = value; }
        }

        /// <summary>
        /// Mirrors the sameAction checkbox, which starts unchecked in the designer.
        /// </summary>
        public bool SameActionEnabled
        {
            get { return this._performSameAction; }
            set { this._performSameAction = value; }
        }
        /// <summary>
        /// Takes the form icon from the shared utils object.
        /// </summary>
        private void loadIconPicture()
        {
            this.Icon = this.olAddinUtils.getFormIconImage();
        }
        private void acceptButton_Click(object sender, EventArgs e)
        {
            // The dialog only closes here; the user's choice is already held in OutlookWin,
            // NorvivoWin and SameActionEnabled, which the change handlers keep current.
            this.Close();
        }

        public void checkDuplicate()
        {

        }

        /// <summary>
        /// Rebuilds the grid: three text columns from headers, then one row per Outlook property
        /// whose field has details in the module description.
        /// </summary>
        private void loadData()
        {
            bool conditionalMapping = false;
            Dictionary<string, string> calConditionalMapping = new Dictionary<string, string>();
            // Clearing first means headers are not added twice if loadData runs again.
            this.clearPrevData();
            this.conflictTable.RowHeadersVisible = false;

            NorvivoModuleDescription moduleInstance = this.olAddinUtils.getModuleInstance(this.module);
            #region Simple conditional mapping set
            // Only calendar-type modules use the start_time and end_time replacements.
            if (Utils.getCalendarTypeModules().Contains(this.module))
            {
                conditionalMapping = true;
                calConditionalMapping.Add("start_time", "date_start");
                calConditionalMapping.Add("end_time", "due_date");
            }
            #endregion
            Hashtable fields = moduleInstance.getModuleFieldDetails();
            for (int i = 0; i < this.headers.Count; i++)
            {
                DataGridViewColumn column = new DataGridViewColumn();
                DataGridViewCell cell = new DataGridViewTextBoxCell();
                column.HeaderText = headers[i].ToString();
                column.Name = headers[i].ToString();
                column.ReadOnly = true;
                column.Visible = true;
                column.CellTemplate = cell;
                this.conflictTable.Columns.Add(column);
            }
            /* Add data to the conflict table from outlookModel.Properties and norvivoModel.Properties;
               both lists hold their properties in the same order, so the same index is used for each row.
               Fields without details in the module description are not shown. */
            for (int i = 0; i < this.outlookModel.Properties.Count; i++)
            {
                // The row is added before the field is known and removed again below when no
                // details exist.
                int rowIndex = this.conflictTable.Rows.Add();
                string property = this.outlookModel.Properties[i].ToString();
                // The model's mapping gives the module field name; for a calendar module, a
                // property mapped to start_time is looked up as date_start.
                string fieldName = (string)this.outlookModel.getPropertyFieldMapping()[property];
                LogManager.writeToDebug("the property name is " + property);
                /* For calendar modules some field names are replaced by the fields whose labels are displayed. */
                if (conditionalMapping && calConditionalMapping.ContainsKey(fieldName))
                    fieldName = calConditionalMapping[fieldName];
                LogManager.writeToDebug(" the fieldName is " + fieldName);
                // A Hashtable lookup gives null for a missing key, so unknown fields reach the
                // else branch.
                NorvivoFieldDetails fieldObj = (NorvivoFieldDetails)fields[fieldName];
                if (fieldObj != null)
                {
                    this.conflictTable.Rows[rowIndex].Cells[0].Value = fieldObj.Label;
                    // If the Norvivo read throws, the Outlook cell already set keeps its value.
                    try
                    {
                        this.conflictTable.Rows[rowIndex].Cells[1].Value = this.getPropertyValue(this.outlookModel, this.outlookModel.Properties[i].ToString());
                        this.conflictTable.Rows[rowIndex].Cells[2].Value = this.getPropertyValue(this.norvivoModel, this.norvivoModel.Properties[i].ToString());
                    }
                    catch (System.Exception)
                    {
                        //values that cannot be read or formatted are left empty
                    }
                }
                else
                    this.conflictTable.Rows.RemoveAt(rowIndex);

            }
        }
        // Clear the conflict table of any previous values.
        private void clearPrevData()
        {
            this.conflictTable.Columns.Clear();
            this.conflictTable.Rows.Clear();
        }

        #region helper methods
        /// <summary>
        /// Reads the named property by reflection and turns importance, meeting status and
        /// sensitivity values into translated labels.
        /// </summary>
        private object getPropertyValue(OutlookBaseModel model, string propertyName)
        {
            /*Formatting of eventstatus, priority, sensitivity. */
            Type type = model.GetType().GetProperty(propertyName).PropertyType;
            object retObj = model.GetType().GetProperty(propertyName).GetValue(model, null);
            // High and low map to their own labels; every other importance shows as normal.
            if (type.Equals(typeof(OlImportance)))
            {
                /*Formatting priority, which is stored as an importance enum*/
                if (retObj.ToString() == OlImportance.olImportanceHigh.ToString())
                    return LanguageTranslator.getTranslatedString("LBL_HIGH");
                else if (retObj.ToString() == OlImportance.olImportanceLow.ToString())
                    return LanguageTranslator.getTranslatedString("LBL_LOW");
                else
                    return LanguageTranslator.getTranslatedString("LBL_NORMAL");
            }
            else if (type.Equals(typeof(OlMeetingStatus)))
            {
                //Formatting event status
                model.setWsValues();
                string key = "eventstatus";
                // setWsValues puts the status under "values".
                Hashtable values = (Hashtable)model.NorvivoWsValues["values"];
                // Status text is lowered before comparing, so "Planned" gives LBL_PLANNED; a
                // status matching none of the three falls through and the raw enum value is
                // returned.
                if (values[key].ToString().ToLower() == "held")
                    return LanguageTranslator.getTranslatedString("LBL_HELD");
                else if (values[key].ToString().ToLower() == "planned")
                    return LanguageTranslator.getTranslatedString("LBL_PLANNED");
                else if (values[key].ToString().ToLower() == "not held")
                    return LanguageTranslator.getTranslatedString("LBL_NOT_HELD");
            }
            else if (type.Equals(typeof(OlSensitivity)))
            {
                // Only olNormal shows as public; every other sensitivity shows as private.
                if (retObj.ToString() == OlSensitivity.olNormal.ToString())
                    return LanguageTranslator.getTranslatedString("LBL_PUBLIC");
                else
                    return LanguageTranslator.getTranslatedString("LBL_PRIVATE");
            }
            // Values of other types go back unchanged for the grid to display.
            return retObj;
        }
        #endregion

        #region Resolution Option Controls change

        /// <summary>
        /// Shared by both radio buttons; a switch fires it for the button losing its check and for
        /// the one gaining it, and both states are read each time so the two properties agree.
        /// </summary>
        private void conflictOptionChanged(object sender, EventArgs e)
        {
            this.OutlookWin = this.olwin.Checked;
            this.NorvivoWin = this.vtWin.Checked;
        }
        /// <summary>
        /// Keeps SameActionEnabled equal to the checkbox whenever the user toggles it.
        /// </summary>
        private void sameActionStateChanged(object sender, EventArgs e)
        {
            this.SameActionEnabled = this.sameAction.Checked;
        }
        #endregion
    }
}
