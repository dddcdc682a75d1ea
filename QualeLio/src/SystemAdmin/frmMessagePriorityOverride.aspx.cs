/*
 * Lets the user add a sender priority override, or change the priority and description of an
 * existing one. The "edit" query value picks the mode: absent means add, present means edit. In
 * edit mode the current override is fetched once and cached for the request. On first load the
 * priority list is filled and the form is set up for the mode. On save the input is checked, the
 * override is added or updated, and the browser returns to the priority page.
 */
namespace QualeLio.SystemAdmin
{
    #region Namespaces.

    using System;
    using EvbeDex.Common;
    using EvbeDex.Web;
    using EvbeDex.Web.Controls;
    using EvbeDex.ZallaLio.Remoting;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;

    #endregion

    public partial class frmMessagePriorityOverride : QualeLio.HelperClasses.CustomPage
    {
        #region Private Members

        /// <summary>
        /// Cached mode: -1 means not yet worked out, 0 means add and 1 means edit. Both mode
        /// properties fill it from EditAddress on first use, so it stays fixed for the rest of the
        /// request.
        /// </summary>
        private int mode = -1;

        /// <summary>
        /// Gets a value indicating whether we are in "add" mode
        /// </summary>
        private bool IsAddMode
        {
            get
            {
                // Only null selects add mode, so an "edit" parameter that is present but empty
                // still gives edit mode.
                if (mode == -1)
                    mode = (EditAddress == null ? 0 : 1);

                return (mode == 0);
            }
        }
                
        /// <summary>
        /// Gets a value indicating whether we are in "edit" mode
        /// </summary>
        private bool IsEditMode
        {
            get
            {
                if (mode == -1)
                    mode = (EditAddress == null ? 0 : 1);

                return (mode == 1);
            }
        }

        private string _editAddress = null;
        /// <summary>
        /// Gets the address of the priority override currently being edited, if applicable.
        /// </summary>
        private string EditAddress
        {
            get
            {
                // When the parameter is missing, the field stays null and the query string is read
                // again on each call, with the same result.
                if (_editAddress == null)
                    _editAddress = Request.QueryString["edit"];

                return _editAddress;
            }
        }

        private PriorityOverride _editPriorityOverride = null;
        /// <summary>
        /// Gets the priority override object corresponding to the EditAddress
        /// </summary>
        private PriorityOverride EditPriorityOverride
        {
            get
            {
                // Fetched once per request as long as the call returns non-null; SetFields and
                // SavePriorityOverride both read it.
                if (_editPriorityOverride == null)
                    _editPriorityOverride = HelperClasses.RemoteWrapper.GetPriorityOverride(Global.CurrentUser, EditAddress);

                return _editPriorityOverride;
            }
        }

        #endregion

        #region Events

        protected override void OnInit(EventArgs e)
        {
            btnSave.Click += new EventHandler(btnSave_Click);

            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

        #endregion

        #region Event Handlers

        protected void Page_Load(object sender, System.EventArgs e)
        {            
            Title = GlobalString("@SenderPriorityOverrides");

            // Filling the form only on first load lets postbacks keep the user's selection and
            // text through view state instead of resetting them.
            if (!IsPostBack)
                SetFields();            
        }
                
        private void SetFields()
        {
            // Values run from 10 down to 1, and only 10, 5 and 1 get translated labels. Both save
            // paths turn the selected value back into a number with int.Parse.
            lstPriority.Items.Add(new ListItem(GlobalString("@10Priority"), "10"));
            lstPriority.Items.Add(new ListItem("9", "9"));
            lstPriority.Items.Add(new ListItem("8", "8"));
            lstPriority.Items.Add(new ListItem("7", "7"));
            lstPriority.Items.Add(new ListItem("6", "6"));
            lstPriority.Items.Add(new ListItem(GlobalString("@5Priority"), "5"));
            lstPriority.Items.Add(new ListItem("4", "4"));
            lstPriority.Items.Add(new ListItem("3", "3"));
            lstPriority.Items.Add(new ListItem("2", "2"));
            lstPriority.Items.Add(new ListItem(GlobalString("@1Priority"), "1"));

            if(IsEditMode)
            {
                // The stored priority is selected by its string form, so it must be one of the ten
                // values just added.
                lstPriority.SelectedValue = EditPriorityOverride.priority.ToString();

                lblAddress.Text = EditPriorityOverride.address;
                txtDescription.Text = EditPriorityOverride.description;

                trAddressInput.Visible = false;
            }
            else
            {
                lstPriority.SelectedValue = "5";

                trAddressLabel.Visible = false;
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // A failed check leaves the page showing the field error and skips both the save and
            // the redirect.
            if (!ValidateInput())
                return;

            if (IsAddMode)
                AddPriorityOverride();
            else
                SavePriorityOverride();

            Response.Redirect("frmMessagePriority.aspx?tab=2");
        }

        #endregion

        #region Private Methods

        private bool ValidateInput()
        {
            // Only add mode checks the address, because in edit mode the address input row is
            // hidden.
            if(IsAddMode && !Parser.VerifyEmail(txtAddress.Text.Trim()))
            {
                SetFieldValidationFailure(GlobalString("@EmailAddress"), ValidationFailureType.FieldInvalid);
                return false;
            }

            return true;
        }

        private void AddPriorityOverride()
        {
            PriorityOverride priOver = new PriorityOverride();
            priOver.address = txtAddress.Text;
            priOver.priority = int.Parse(lstPriority.SelectedValue);
            priOver.description = txtDescription.Text;
            HelperClasses.RemoteWrapper.AddPriorityOverride(Global.CurrentUser, priOver);
        }

        private void SavePriorityOverride()
        {
            PriorityOverride priOver = new PriorityOverride();
            // The address comes from the stored override, not from the hidden input, so the update
            // targets the same entry that was loaded.
            priOver.address = EditPriorityOverride.address;
            priOver.priority = int.Parse(lstPriority.SelectedValue);
            priOver.description = txtDescription.Text;
            HelperClasses.RemoteWrapper.UpdatePriorityOverride(Global.CurrentUser, priOver);
        }

        #endregion
    }
}
