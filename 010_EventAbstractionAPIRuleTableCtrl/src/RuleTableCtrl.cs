/*
 * Edits the reaction rules held by the R2ML RuleFactory singleton as a grid, with one
 * TableLayoutPanel row per rule. Each cell edit is written straight back into the rule base and
 * announced through ViewUpdateOccured. The reverse path is updateUI: it parses the XML text,
 * reloads the rules, clears the grid, redraws every row and then puts focus back on the last
 * edited cell. Cells are identified only by their control names, "txtbx&row&column", which the
 * text-change handler and RestoreFocus parse back into numbers. Empty or schema-invalid XML hides
 * the grid and shows a message with a clickable link in its place.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;

using R2ML;
using System.Collections.Generic;

namespace EventAbstractionAPI.RuleTableCtrl
{
	/// <summary>
	/// Row 0 of the grid holds the column headers and rule n is drawn in row n. Column 0 is the id
	/// label, columns 1 and 4 are buttons that open the XPath popup, and columns 2, 3, 5, 6 and 7
	/// are text boxes.
	/// </summary>
	public class RuleTableCtrl : UserControl
	{
        public delegate void UpdateHandler();

        /// <summary>
        /// Raised directly, with no null check, after every change this control makes to the rule
        /// base, whether from a cell edit, a new rule or a new document.
        /// </summary>
        public event UpdateHandler ViewUpdateOccured;

		/// <summary>
		/// Set to true only while getXML runs SerializeRules, then set back to false.
		/// </summary>
		public bool updatingOnUserEdit = false;

        private Label errorlabel = new Label();
        private LinkLabel errorlinkLabel = new LinkLabel();
        /// <summary>
        /// Holds the handler currently attached to the error link so that updateError can detach it
        /// before attaching the handler for the next error.
        /// </summary>
        private EventHandler _errorLinkClick;

        /// <summary>
        /// Number of rule rows drawn since the last ClearUI, which is also the grid row of the most
        /// recently drawn rule.
        /// </summary>
        private int _drawnRuleCount = 0;
        private bool _columnshidden = true;
		private bool _changingText = false;
		/// <summary>
		/// X holds the rule number and Y the column of the cell whose text last changed;
		/// RestoreFocus rebuilds the control name from these two values.
		/// </summary>
		private Point _lastFocusedControl;

        /// <summary>
        /// Non-null while an XPath popup opened by a cell button is being tracked;
        /// Control_TextChanged reads its xpathExpression when a column 4 button changes.
        /// </summary>
        private Options _optionsForm = null;
		private Intellisense _intellisense = null;
		/// <summary>
		/// Scratch array reused for the header labels in ClearUI and then replaced by a new array
		/// for every row drawn by DrawRule.
		/// </summary>
		private Control[] _controls = null;
		private Label _labelInst = null;
		/// <summary>
		/// The button that opened the current popup, which receives the popup's XPath expression
		/// when the popup deactivates.
		/// </summary>
		private object _clickedButton = null;
        private PopupWindowHelper _popupHelper = new PopupWindowHelper();

        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private Button button1;
        private SplitContainer splitContainer1;
        private Label label7;
        private Label label6;
        private Button button4;
        private Label label8;

        #region Code to Load and Fill the User Control ____________________________________________________________________

        public RuleTableCtrl()
		{
			InitializeComponent();
		}

        /// <summary>
        /// The condition and postcondition columns start hidden, which matches the initial true
        /// value of _columnshidden.
        /// </summary>
        private void RuleTableCtrl_Load(object sender, EventArgs e)
        {
            hideConditionColumns();
        }

        private void ClearUI()
        {
            _drawnRuleCount = 0;

            tableLayoutPanel1.SuspendLayout();
            // Clearing removes the designer header labels too, so header labels are recreated for
            // row 0. Suspending layout avoids a relayout for every added control. The removed
            // controls are disposed, so their window handles are released.
            Control[] removed = new Control[tableLayoutPanel1.Controls.Count];
            // The controls are copied out first because they cannot be disposed while the
            // collection is being cleared.
            tableLayoutPanel1.Controls.CopyTo(removed, 0);
            tableLayoutPanel1.Controls.Clear();
            foreach (Control control in removed)
                control.Dispose();

            #region Create a new group of layout controls

            // The eight header labels go into row 0, one per column, in the same column order that
            // DrawRule uses for each rule row.
            _controls = new Control[8];

            _controls[0] = new Label();
            _controls[0].Text = "Id";

            _controls[1] = new Label();
            _controls[1].Text = "Event obj set";

            _controls[2] = new Label();
            _controls[2].Text = "Event src";

            _controls[3] = new Label();
            _controls[3].Text = "Condition";

            _controls[4] = new Label();
            _controls[4].Text = "Action Obj Set";

            _controls[5] = new Label();
            _controls[5].Text = "Action Call";

            _controls[6] = new Label();
            _controls[6].Text = "Action Parameters";

            _controls[7] = new Label();
            _controls[7].Text = "Postcondition";

            for (int i = 0; i < 8; i++)
            {
                tableLayoutPanel1.Controls.Add(_controls[i], i, 0);
            }

            #endregion

            tableLayoutPanel1.ResumeLayout();
        }

		#region UpdateUIControls

		/*******************************************************************************************
		 * This method updates the UI with existing contents of the Rulebase so as to reflect
		 * things correctly on the UI.
		 *******************************************************************************************/

		private void UpdateUIControls()
		{
			string Event_src;
			string Event;
			string Precondition;
			string actionSource;
			string actionCall;
			string Action_parameter;
			string Postcondition;

			// Rules are drawn in list order after ClearUI has reset the counter, so the rule at
			// list position p lands in grid row p + 1 and its controls are named with p + 1.
			foreach (ReactionRule r in R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList)
			{
				Event_src		= r.triggeringEvent.messageEventExpression.sender;
				Event			= r.triggeringEvent.messageEventExpression.eventType;
				Precondition	= r.conditions;

				Action_parameter = "";
				#region Calculate Action and Action Params
                // The action source cell shows the name of the first context argument of whichever
                // action expression the rule has, checking the invoke expression first.
                if (r.producedAction.invokeActionExpression != null)
				{
					actionSource = r.producedAction.invokeActionExpression.contextArguement[0].name;
				}
                else if (r.producedAction.assignActionExpression != null)
				{
					actionSource = r.producedAction.assignActionExpression.contextArguement[0].name;
				}
				else
				{
                    r.producedAction.assignActionExpression.contextArguement = new ObjectVariable[1];
                    r.producedAction.assignActionExpression.contextArguement[0] = new ObjectVariable();
                    actionSource = r.producedAction.assignActionExpression.contextArguement[0].name; 
				}

                // This rendering is the inverse of what Control_TextChanged parses. An invoke with
                // operationID "Show" and arguments ("String", "hi") and ("", "3") is shown as
                // "Show()" in the action call cell and as "hi" in quotes followed by ", 3" in the
                // parameters cell.
                if (r.producedAction.invokeActionExpression != null)
				{
					actionCall = r.producedAction.invokeActionExpression.operationID + "()";

					for (int a = 0; a < r.producedAction.invokeActionExpression.arguements.Length; a++)
					{
						if (a > 0)
							Action_parameter += ", ";

						bool isStringType = false;
                        // A null datatypeID throws inside ToLower, and the empty catch turns that
                        // into an unquoted value; the assign branch below has no such guard.
                        try{
                            isStringType = r.producedAction.invokeActionExpression.arguements[a].datatypeID.ToLower() == "string";
                        }catch (Exception){}

                        if (isStringType)
							Action_parameter += "\"" + r.producedAction.invokeActionExpression.arguements[a].lexicalValue + "\"";
						else
							Action_parameter += r.producedAction.invokeActionExpression.arguements[a].lexicalValue;
					}
				}
                else if (r.producedAction.assignActionExpression != null)
				{
					actionCall = r.producedAction.assignActionExpression.propertyID;

                    for (int a = 0; a < r.producedAction.assignActionExpression.arguements.Length; a++)
					{
						if (a > 0)
							Action_parameter += ", ";

                        if (r.producedAction.assignActionExpression.arguements[a].datatypeID.ToLower() == "string")
							Action_parameter += "\"" + r.producedAction.assignActionExpression.arguements[a].lexicalValue + "\"";
						else
							Action_parameter += r.producedAction.assignActionExpression.arguements[a].lexicalValue;
					}
				}
				else
				{
					throw new Exception("ActionExpression not present. Check the R2ML file for the ProducedAction");
				}
				#endregion

				// Only the name of the first postcondition argument is shown in the postcondition
				// cell.
				Postcondition = r.postcondition.objectClassificationAtom.arguements[0].name;

				DrawRule(Event_src, Event, Precondition, actionSource, actionCall, Action_parameter, Postcondition);
			}
		}

		#endregion

        #endregion

        #region General Code ___________________________________________________________________________________________

        /// <summary>
        /// Adds a rule whose cells all start empty.
        /// </summary>
        public void NewRule()
        {
            NewRule("", "", "", "", "", "", "");
        }

        /// <summary>
        /// The new rule's id is the list count before the add, given as a string. The value
        /// returned by addReactionRule minus one is the index that FillNewRule fills in. The method
        /// returns the list count after the add.
        /// </summary>
        public int NewRule(string Event_src, string Event, string Precondition, string actionSource, string actionCall, string Action_parameter, string Postcondition)
		{
			FillNewRule(R2ML.RuleFactory.Instance.addReactionRule(R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList.Count.ToString()) - 1);

			DrawRule(Event_src, Event, Precondition, actionSource, actionCall, Action_parameter, Postcondition);
            ViewUpdateOccured();

            return R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList.Count;
		}

        #region UI Controls Functionality ____________________________________________________________________
        #region DrawRule

        /// <summary>
        /// The counter is incremented first, so the new row index equals _drawnRuleCount and the
        /// row is appended directly below the last drawn rule.
        /// </summary>
        private void DrawRule(string Event_src, string Event, string Precondition, string actionSource, string actionCall, string Action_parameter, string Postcondition)
        {
            _drawnRuleCount++;

            tableLayoutPanel1.SuspendLayout();
            #region Add a new instance of the group of controls

            _labelInst = new Label();
            tableLayoutPanel1.Controls.Add(_labelInst, 0, _drawnRuleCount);

            // controls will be redrawn for each new rule
            _labelInst.Text = _drawnRuleCount.ToString();
            _labelInst.Width = 40;

            _controls = new Control[8];

            _controls[1] = new Button();
            _controls[2] = new TextBox();
            // The condition, action call, parameter and postcondition cells are multiline text
            // boxes 40 pixels high. The event cell in column 2 stays single-line.
            _controls[3] = new TextBox(); ((TextBox)_controls[3]).Multiline = true; ((TextBox)_controls[3]).Height = 40;
            _controls[4] = new Button();
            _controls[5] = new TextBox(); ((TextBox)_controls[5]).Multiline = true; ((TextBox)_controls[5]).Height = 40;
            _controls[6] = new TextBox(); ((TextBox)_controls[6]).Multiline = true; ((TextBox)_controls[6]).Height = 40;
            _controls[7] = new TextBox(); ((TextBox)_controls[7]).Multiline = true; ((TextBox)_controls[7]).Height = 40;

            // Text is assigned before the TextChanged handlers are attached further down, so
            // filling a row from the rule base does not write the same values back into it.
            _controls[1].Text = Event_src;
            _controls[2].Text = Event;
            _controls[3].Text = Precondition;
            _controls[4].Text = actionSource;
            _controls[5].Text = actionCall;
            _controls[6].Text = Action_parameter;
            _controls[7].Text = Postcondition;

            for(int i=1; i<8; i++)
            {
                // Some properties common to all
                _controls[i].Name = "txtbx&" + _drawnRuleCount + "&" + i;
                _controls[i].Dock = DockStyle.Top;

                // The check compares exact types, so only a plain Button or ComboBox gets the
                // extra handler and a subclass of either would not.
                if (_controls[i].GetType() == typeof(Button))
                {
                    _controls[i].Click += new EventHandler(button_Click);
                }
                else if (_controls[i].GetType() == typeof(ComboBox))
                {
                    ((ComboBox)_controls[i]).DropDown += new EventHandler(ComboBox_DropDown);

                }

                _controls[i].TextChanged += new EventHandler(this.Control_TextChanged);
            }
            #endregion

            for (int i = 1; i < 8; i++)
                tableLayoutPanel1.Controls.Add(_controls[i], i, _drawnRuleCount);

            tableLayoutPanel1.ResumeLayout();
        }
        #endregion

        void ComboBox_DropDown(object sender, EventArgs e)
        {
            // The row and column are read back from the control name exactly as in
            // Control_TextChanged.
            string name = ((ComboBox)sender).Name;

            string[] controlLocation = name.Split('&');
            int RuleNumber = int.Parse(controlLocation[1]);
            int column = int.Parse(controlLocation[2]);

            switch (column)
            {
                case 2: // Event
                    string existingEvent = R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[RuleNumber].triggeringEvent.messageEventExpression.sender;

                    ((ComboBox)sender).Items.Add("Click");
                    ((ComboBox)sender).Items.Add("Double Click");

                    break;
                case 4: // Action Source
                    break;
            }
        }

		#region XPath Expression Selection

		/*******************************************************************************************
		 * This event handler opens the dialog box for selecting an XPath expression applicable on
		 * enterprise system.
		 ********************************************************************************************/
		private void button_Click(object sender, EventArgs e)
		{
			// First, check if its already being edited.
			if (_optionsForm != null)
			{
				// A click while a popup is being tracked only drops the reference and returns, so
				// the next click on a button opens a fresh popup.
				_optionsForm = null;
				return;
			}

			// Launch the update window and start watching for its destruction
			_optionsForm = new Options(((Button)sender).Text);
			_optionsForm.Deactivate += new EventHandler(_optionsForm_Deactivate);
			_clickedButton = sender;

			_optionsForm.Text = ((Button)sender).Name;

			// The button's Location is relative to its own parent, and here it is converted
			// through this control's PointToScreen.
			Point screenLocation = this.PointToScreen(((Button)sender).Location);

			// Show it below. If not room to show below, show it above.
			int popupTop = screenLocation.Y - (_optionsForm.Height);

			// For a button at screen Y 300 and a popup 150 pixels high, popupTop is 150 and the
			// popup is placed above the button. At Y 100 it would be -50, so it is placed at 100
			// plus the button height, directly below the button.
			if(popupTop < 0)
				popupTop = screenLocation.Y + ((Button)sender).Height;

			screenLocation.Y = popupTop;

			_popupHelper.ShowPopup(this.ParentForm, _optionsForm, screenLocation);
        }

        /// <summary>
        /// Setting the button text raises Control_TextChanged for column 1 or 4 while _optionsForm
        /// is still set. For column 4 that handler reads _optionsForm.xpathExpression, so the popup
        /// must be closed and cleared only after that assignment.
        /// </summary>
        void _optionsForm_Deactivate(object sender, EventArgs e)
        {
            ((Button)_clickedButton).Text = _optionsForm.xpathExpression;
            _optionsForm.Close();
            _optionsForm = null;
        }

        /// <summary>
        /// Recieves any changes performed through the Options Popup Form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void optionsForm_Closing(Object sender, EventArgs e)
        {
            ((Button)_clickedButton).Text = _optionsForm.xpathExpression;
            
        }//optionsForm_Closing(...)

		#endregion

        /// <summary>
        /// Each cell edit is routed by the column number in the sender's name to the matching
        /// RuleFactory call, and ViewUpdateOccured is then raised. The rule number from the name is
        /// passed on as the rule reference.
        /// </summary>
        private void Control_TextChanged(object sender, EventArgs e)
        {
			_changingText = true;

            string name = ((Control)sender).Name;

            string[] controlLocation = name.Split('&');
            int RuleNumber = int.Parse(controlLocation[1]);
            int column = int.Parse(controlLocation[2]);

            _lastFocusedControl = new Point(RuleNumber, column);

			switch (column)
			{
				case 1: // Event Source
                    R2ML.RuleFactory.Instance.addReactionRuleTriggeringEvent(RuleNumber, ((Control)sender).Text);
					ViewUpdateOccured();
					break;
                // A new Intellisense popup is opened on every keystroke and placed just below the
                // edited cell. The cell text is stored as the event type, and the popup then takes
                // focus so that further key presses arrive through Intellisense_KeyPressed.
                case 2: // Event
                    // The window of the previous keystroke closes before a new one opens.
                    if (_intellisense != null)
                        _intellisense.Close();
                    _intellisense = new Intellisense(RuleNumber, column);
                    _intellisense.List_KeyPressed += new System.Windows.Forms.KeyPressEventHandler(Intellisense_KeyPressed);
                    _intellisense.List_DoubleClicked += new EventHandler(Intellisense_DoubleClick);
                    _intellisense.Show();

                    Point loc = this.PointToScreen(((Control)sender).Location);

                    _intellisense.Left = loc.X;
                    _intellisense.Top = loc.Y + ((Control)sender).Height;

					List<String> event_type = new List<String>();
					event_type.Add(((Control)sender).Text);
					R2ML.RuleFactory.Instance.addReactionRuleTriggeringEvent(RuleNumber, event_type);
					ViewUpdateOccured();

					_intellisense.Focus();
					break;
				case 3: // Precondition
					R2ML.RuleFactory.Instance.addReactionRuleConditions(RuleNumber, ((Control)sender).Text);
					ViewUpdateOccured();
					break;
				// The value stored here is the popup's XPath expression, not the button text, so
				// this case depends on _optionsForm still being set when the button text changes.
				case 4: // Action * Source
                    string xPathExp = _optionsForm.xpathExpression;
                
                   R2ML.RuleFactory.Instance.addReactionRuleProducedAction(
                          RuleNumber, xPathExp);
                    ViewUpdateOccured();

					break;
				case 5: // Action Call
					string textValue = ((Control)sender).Text;
					// Text ending in "()" is stored as a method action with the parentheses
					// removed, so "Click()" becomes method "Click". Any other text, such as
					// "Visible", is stored as a property action.
					if (textValue.EndsWith("()"))
					{
						textValue = textValue.Remove(textValue.Length - 2, 2);
						R2ML.RuleFactory.Instance.addReactionRuleProducedAction(
							RuleNumber, RuleFactory.ActionType.method, textValue);
					}
					else
					{
						R2ML.RuleFactory.Instance.addReactionRuleProducedAction(
							RuleNumber, RuleFactory.ActionType.property, textValue);
					}
					ViewUpdateOccured();
					break;
				case 6: // Action Parameters
					string textVal = ((Control)sender).Text;
					// Arguments are split on commas and trimmed, so `"a", "b"` gives two quoted
					// strings.
					string[] arguementsList = textVal.Split(',');

					List<String> typesList = new List<string>();
					List<String> valuesList = new List<string>();

					// For the input "a" in quotes, then a comma, then " 5", the first item is
					// quoted and is stored as type "String" with value a. The second item is
					// trimmed to "5" and stored with an empty type.
					foreach (string item in arguementsList)
					{
						string itemLocal = item.Trim();
						if (isString(itemLocal))
						{
							itemLocal = itemLocal.Remove(0, 1); // Remove " at the start
							itemLocal = itemLocal.Remove(itemLocal.Length - 1, 1); // Remove " at the end

							typesList.Add("String");
							valuesList.Add(itemLocal);
						}
						else
						{
							typesList.Add("");
							valuesList.Add(itemLocal);
						}
					}

					R2ML.RuleFactory.Instance.addReactionRuleProducedAction(RuleNumber, typesList, valuesList);
					ViewUpdateOccured();
					break;
				case 7: // Post Condition
					R2ML.RuleFactory.Instance.addReactionRulePostCondition(RuleNumber, ((Control)sender).Text);
					ViewUpdateOccured();
					break;
			}
        }

#region Event Auto Completion

		/// <summary>
		/// The item chosen in the popup list becomes the rule's event type, and the popup is closed
		/// afterwards.
		/// </summary>
		void Intellisense_DoubleClick(object sender, EventArgs e)
		{
			List<string> event_type = new List<string>();
			event_type.Add(((ListBox)sender).SelectedItem.ToString());
			R2ML.RuleFactory.Instance.addReactionRuleTriggeringEvent(_intellisense.RuleNumber, event_type);
			_intellisense.Close();
			ViewUpdateOccured();
		}

		void Intellisense_KeyPressed(object sender, KeyPressEventArgs e)
		{
			if (_intellisense.Column == 2)
			{
				List<string> event_type = new List<string>();
				// The typed character is appended to the event type read from list position
				// RuleNumber - 1, and the result is stored again through RuleNumber.
				string itemVal = R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[_intellisense.RuleNumber - 1].triggeringEvent.messageEventExpression.eventType + e.KeyChar.ToString();
				event_type.Add(itemVal);
				R2ML.RuleFactory.Instance.addReactionRuleTriggeringEvent(_intellisense.RuleNumber, event_type);
				ViewUpdateOccured();
			}
		}

		#endregion

		#region IsString-Tester

		/// <summary>
		/// Requires a quote at each end and more than two characters. An empty quoted pair
		/// therefore counts as not a string and is passed on unchanged, quotes included, with an
		/// empty type.
		/// </summary>
		private bool isString(string str)
		{
			if (str.StartsWith("\"") && str.EndsWith("\"") && str.Length > 2)
			{
				return true;
			}
			return false;
		}

		#endregion

        /// <summary>
        /// Recieves add button click to add a RULE
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewRule_Click(object sender, EventArgs e)
        {
            NewRule();
        }

        #endregion

        #endregion

        #region Business Functions

        public string getXML()
		{
			updatingOnUserEdit = true;
			string xml = R2ML.RuleFactory.Instance.SerializeRules();
			updatingOnUserEdit = false;

			return xml;
		}

        /// <summary>
        /// UpdateUI is the entry point to update the UI, when the underlying text/XML in textually edited
        /// </summary>
        /// <param name="text"></param>
		public void updateUI(string text)
		{
			XmlDocument doc = new XmlDocument();
			// A null XmlResolver stops the parser from resolving external resources referenced by
			// the text.
			doc.XmlResolver = null;
            bool earlyExitForError = false;
			try
			{
				doc.LoadXml(text);
			}
			catch (XmlException ex)
			{
                if (ex.Message == "Root element is missing.")
                {
                    earlyExitForError = true;
                    updateError("The Document appears empty to generate a new document [click here]", UpdateErrorType.EmptyDocument);
                }
			}

            if (!earlyExitForError)
            {
                try
                {
                    R2ML.RuleFactory.Instance.LoadRules(text);
                }
                catch (Exception)
                {
                    updateError("The XML is not valid with the XML schema. Please fix before using a design view. [Details]", UpdateErrorType.InvalidR2ML);
                    return;
                }

                // The grid is rebuilt only after LoadRules has succeeded, so a failed load leaves
                // the previous rows in place behind the error message.
                ClearUI();
                UpdateUIControls();
                splitContainer1.Show();
                errorlabel.Hide();
                errorlinkLabel.Hide();

                // Because every cell control is recreated by the redraw, focus is looked up again
                // by name from the last edited row and column.
                RestoreFocus();
            }
        }

		/// <summary>
		/// If the last edited cell no longer exists, for example because its rule was removed from
		/// the XML, the lookup returns null and focus is left where it is.
		/// </summary>
		private void RestoreFocus()
		{
			Control ctrl = getControlByName("txtbx&" + _lastFocusedControl.X.ToString() + "&" + _lastFocusedControl.Y.ToString());

			if (ctrl != null)
			{
				ctrl.Focus();
				// The event and action source cells are buttons: only a text box has a cursor.
				TextBox box = ctrl as TextBox;
				if (box == null)
					return;
				box.DeselectAll();

				// Move the cursor to end of text
				box.SelectionStart = box.Text.Length;
			}
		}

        /// <summary>
        /// The search covers the whole control tree. More than one match throws, and no match
        /// returns null.
        /// </summary>
        private Control getControlByName(string name)
        {
                Control[] results = this.Controls.Find(name, true);
			if (results.Length > 1)
				throw new Exception("Expected one result, but received none or many");

			if (results.Length < 1) return null;
			else return results[0];
        }

        enum UpdateErrorType
        {
            InvalidR2ML,
            EmptyDocument,
            Message
        }

        /// <summary>
        /// The text before '[' becomes the plain label and the text between '[' and the first ']'
        /// becomes the link; anything after ']' is dropped. For example, "Fix it [Details]" gives
        /// the label "Fix it " and the link "Details".
        /// </summary>
        private void updateError(string message, UpdateErrorType type)
        {
            splitContainer1.Hide();
            errorlabel.Show();
            errorlinkLabel.Show();

            this.Controls.Add(errorlabel);
            this.Controls.Add(errorlinkLabel);

            int linkBegin = 0;
            int linkEnd = 0;

            for (int i = 0; i < message.Length; i++)
            {
                if (message[i] == '[')
                {
                    linkBegin = i;
                }
                else if (message[i] == ']')
                {
                    linkEnd = i;
                    break;
                }
            }
            
            // A message without a ']' leaves linkEnd at 0 and is rejected here.
            if (linkEnd < 1)
            {
                throw new Exception("Problem parsing the Link tag.");
            }

            errorlabel.Text = message.Substring(0, linkBegin);
            errorlinkLabel.Text = message.Substring(linkBegin + 1, linkEnd - linkBegin - 1);

            errorlabel.Width = Util.GetPixelLengthFromString(errorlabel.Text, errorlabel.Font);
            errorlinkLabel.Width = Util.GetPixelLengthFromString(errorlinkLabel.Text, errorlinkLabel.Font);

            try
            {
                // The label and link are centred together as a pair: with a width of 564 and a
                // combined width of 300, the label starts at 132 and the link follows right after
                // it.
                errorlabel.Left = (this.Width - errorlabel.Width - errorlinkLabel.Width) / 2;
            }
            catch (Exception)
            {
                errorlabel.Left = 0;
            }
            errorlabel.Top = (this.Height / 2) - (errorlinkLabel.Height / 2);

            errorlinkLabel.Left = errorlabel.Left + errorlabel.Width;
            errorlinkLabel.Top = errorlabel.Top;

            // The link runs only the handler of the error shown now.
            errorlinkLabel.Click -= _errorLinkClick;
            switch (type)
            {
                case UpdateErrorType.EmptyDocument:
                    _errorLinkClick = (linkSender, args)=>{ CreateNewDocument(); };
                    break;
                case UpdateErrorType.InvalidR2ML:
                    _errorLinkClick = (linkSender, args)=>{ errorlabel.Text += "Stack Trace Goes here"; };
                    break;
                case UpdateErrorType.Message:
                    throw new Exception("Method not implemented yet");
                default:
                    throw new Exception("Unexpected Update Error Type");
            }
            errorlinkLabel.Click += _errorLinkClick;
        }

        /// <summary>
        /// Adds a rule with id "rule1" and fills its parts. Nothing is drawn here; the grid changes
        /// only through updateUI.
        /// </summary>
        private void CreateNewDocument()
        {
            FillNewRule(R2ML.RuleFactory.Instance.addReactionRule("rule1") - 1);

            ViewUpdateOccured();
        }

        private void FillNewRule(int index)
        {
            // Every nested part that UpdateUIControls reads is filled in here: an assign action
            // with one context argument, one postcondition argument, and an event expression.
            // Redrawing the new rule therefore does not dereference a null.

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].conditions = "";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].Documentation = new Documentation();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].Documentation.SourceCode = new SourceCode();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].Documentation.SourceCode.MethodInstance = new SourceCode.Method();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].Documentation.SourceCode.MethodInstance.Name = "method1";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].postcondition = new PostCondition();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].postcondition.objectClassificationAtom = new ObjectClassificationAtom();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].postcondition.objectClassificationAtom.arguements = new ObjectVariable[1];
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].postcondition.objectClassificationAtom.arguements[0] = new ObjectVariable();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].postcondition.objectClassificationAtom.arguements[0].name = "";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction = new ProducedAction();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression = new ProducedAction.AssignActionExpression();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.arguements = new TypedLiteral[1];
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.arguements[0] = new TypedLiteral();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.arguements[0].datatypeID = "";
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.arguements[0].lexicalValue = "";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.contextArguement = new ObjectVariable[1];
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.contextArguement[0] = new ObjectVariable();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.contextArguement[0].name = "";
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].producedAction.assignActionExpression.propertyID = "";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent = new TriggeringEvent();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression = new TriggeringEvent.MessageEventExpression();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression.sender = "";

            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression.arguements = new ObjectVariable[1];
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression.arguements[0] = new ObjectVariable();
            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression.arguements[0].name = "";


            R2ML.RuleFactory.Instance.ruleBase.ruleSet.reactionRuleList[index].triggeringEvent.messageEventExpression.eventType = "";
        }

        #endregion

        #region Column Widths script

        /// <summary>
        /// The button toggles the visibility of the condition and postcondition columns according
        /// to _columnshidden.
        /// </summary>
        private void ToggleColumns_Click(object sender, EventArgs e)
        {
            if (_columnshidden == false)
            {
                hideConditionColumns();
            }
            else
            {
                showConditionColumns();
            }
        }


        private void hideConditionColumns()
        {
            // Hiding uses a 1-pixel absolute width for columns 3 and 7 rather than removing them,
            // so the cell controls and their names stay in place.
            ColumnStyle conditionStyle = new ColumnStyle(SizeType.Absolute, 1f);
            ColumnStyle postconditionStyle = new ColumnStyle(SizeType.Absolute, 1f);

            tableLayoutPanel1.SuspendLayout();
            // Replacing ColumnStyles[3] and [7] relies on the eight styles that
            // InitializeComponent adds.
            tableLayoutPanel1.ColumnStyles[3] = conditionStyle;
            tableLayoutPanel1.ColumnStyles[7] = postconditionStyle;
            tableLayoutPanel1.ResumeLayout();
            _columnshidden = true;
        }

        private void showConditionColumns()
        {
            // Showing gives the condition column 16 percent and the postcondition column 17
            // percent of the remaining width; all other column styles are left unchanged.
            ColumnStyle conditionStyle = new ColumnStyle(SizeType.Percent, 16f);
            ColumnStyle postconditionStyle = new ColumnStyle(SizeType.Percent, 17f);

            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel1.ColumnStyles[3] = conditionStyle;
            tableLayoutPanel1.ColumnStyles[7] = postconditionStyle;
            tableLayoutPanel1.ResumeLayout();
            _columnshidden = false;
        }

        #endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

        #region Component Designer generated code

        /// <summary>
        /// The seven header labels placed here are removed and replaced by the eight labels from
        /// ClearUI on the first successful updateUI. The Add Rule, Show Conditions and Load
        /// handlers are connected here as well.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label7 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.button4 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoScroll = true;
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.LightGoldenrodYellow;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Inset;
            this.tableLayoutPanel1.ColumnCount = 8;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.7931F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.7931F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.65517F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.65517F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.65517F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.65517F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 13.7931F));
            this.tableLayoutPanel1.Controls.Add(this.label7, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label4, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.label6, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label8, 6, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(479, 420);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(297, 2);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(37, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "Action";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 2);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Rule Id";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(57, 2);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(41, 26);
            this.label2.TabIndex = 1;
            this.label2.Text = "Event Source";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(235, 2);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(46, 26);
            this.label4.TabIndex = 3;
            this.label4.Text = "Action Property";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(173, 2);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 26);
            this.label3.TabIndex = 2;
            this.label3.Text = "Pre Condition";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(115, 2);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(35, 13);
            this.label6.TabIndex = 5;
            this.label6.Text = "Event";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(359, 2);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(51, 26);
            this.label8.TabIndex = 7;
            this.label8.Text = "Post Condition";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(3, 12);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = "Add Rule";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.NewRule_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.button4);
            this.splitContainer1.Panel2.Controls.Add(this.button1);
            this.splitContainer1.Size = new System.Drawing.Size(564, 420);
            this.splitContainer1.SplitterDistance = 479;
            this.splitContainer1.TabIndex = 4;
            // 
            // button4
            // 
            this.button4.Location = new System.Drawing.Point(2, 173);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(75, 36);
            this.button4.TabIndex = 4;
            this.button4.Text = "Show Conditions";
            this.button4.UseVisualStyleBackColor = true;
            this.button4.Click += new System.EventHandler(this.ToggleColumns_Click);
            // 
            // RuleTableCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "RuleTableCtrl";
            this.Size = new System.Drawing.Size(564, 420);
            this.Load += new System.EventHandler(this.RuleTableCtrl_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

	}
}
