/*
 * Drives the spam-filter settings page at either domain level or user level, chosen by the "level"
 * query string and kept in ViewState. On the first request Page_Load fills the action lists, reads
 * the stored settings through LoadOptions and picks static or override mode. On every request
 * LoadWeightList rebuilds the weight rows from a ViewState table that merges global, domain and
 * list weights and then takes in posted text-box values. The change handlers only toggle
 * visibility and seed prefix text, and SaveImageButton_Click writes actions, thresholds, weights
 * and trusted senders back through RemoteWrapper.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Specialized;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using EvbeDex.Web;
using EvbeDex.Web.Controls;
using EvbeDex.ZallaLio.Remoting;
using QualeLio.HelperClasses;

#endregion

namespace QualeLio.Main
{
  public partial class frmSpamOptions : CustomPage
  {
    /// <summary>
    /// Wires every control and page event here, so the handlers are in place before the Load,
    /// change and click events fire. ASP.NET raises Load before postback change and click events,
    /// so Page_Load and LoadWeightList always run before SaveImageButton_Click and the radio or
    /// dropdown handlers on the same request.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
      this.SaveImageButton.Click += new EventHandler(this.SaveImageButton_Click);
      this.Load += new EventHandler(this.Page_Load);
      this.btnBack.Click += new EventHandler(this.btnBack_Click);
      this.OverrideOffRadio.CheckedChanged += new EventHandler(this.OverrideOffRadio_CheckedChanged);
      this.OverrideOnRadio.CheckedChanged += new EventHandler(this.OverrideOnRadio_CheckedChanged);
      this.DropDownListLow.SelectedIndexChanged += new EventHandler(this.DropDownListLow_SelectedIndexChanged);
      this.DropdownlistMedium.SelectedIndexChanged += new EventHandler(this.DropdownlistMedium_SelectedIndexChanged);
      this.DropdownlistHigh.SelectedIndexChanged += new EventHandler(this.DropdownlistHigh_SelectedIndexChanged);
      this.UserActionHigh.SelectedIndexChanged += new EventHandler(this.UserActionHigh_SelectedIndexChanged);
      this.UserActionMed.SelectedIndexChanged += new EventHandler(this.UserActionMed_SelectedIndexChanged);
      this.UserActionLow.SelectedIndexChanged += new EventHandler(this.UserActionLow_SelectedIndexChanged);
      base.OnInit(e);
    }

    /// <summary>
    /// Returns to the domain list page under the application root; the button is made visible only
    /// while impersonating (see Page_Load).
    /// </summary>
    protected void btnBack_Click(object sender, EventArgs e)
    {
      Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
    }

    /// <summary>
    /// Reads a ViewState entry as a bool, giving false when the key is absent. A stored value that
    /// is not a bool also yields false, because the failed cast is caught and ignored.
    /// </summary>
    public bool GetVSBool(string var)
    {
      bool ret = false;
      try
      {
        object o = ViewState[var];
        if (o != null)
          ret = ((bool)o);
      }
      catch {}
      return ret;
    }

    /// <summary>
    /// True when the page edits domain settings and false when it edits the signed-in user's own
    /// settings. It is set once from the query string on the first request and then carried in
    /// ViewState across postbacks.
    /// </summary>
    public bool VS_DomainLevel
    {
      get { return GetVSBool("VS_DomainLevel"); }
      set { ViewState["VS_DomainLevel"] = value; }
    }

    /// <summary>
    /// Working table of check weights that survives postbacks in ViewState. Keys are either the
    /// fixed constants below or list names, matched without regard to case. Values are boxed ints.
    /// The table is created empty on first access, and LoadWeightList reads that emptiness as a
    /// sign that nothing has been built yet.
    /// </summary>
    public Hashtable VS_Weights
    {
      get
      {
        object o = ViewState["VS_CurrentWeights"];
        if (o == null)
        {
          o = CollectionsUtil.CreateCaseInsensitiveHashtable();
          ViewState["VS_CurrentWeights"] = o;
        }
        return ((Hashtable)o);
      }
    }

    /// <summary>
    /// Fixed keys in VS_Weights for the built-in checks. Each one also names its editable field as
    /// "itemweight_" + key, which LoadWeightList reads back from the posted form. List entries get
    /// session-generated keys of the same 32-hex-digit shape from GetGuidForListName.
    /// </summary>
    private const string SpamAssassinGuid = "ba9883267d0bcdfaa087f008a020398a";
    private const string BayesianGuid = "7f7911be7c7b4d5eb6ff3fcd72f138d2";
    private const string ReverseDNSGuid = "d4e28c6ac6e44bdd9b95362f7a206eaf";
    private const string SpfPassGuid = "c4e4a121036b41a7ad425799f164d160";
    private const string SpfFailGuid = "f3384d5719684536aaedf637874111fb";
    private const string SpfSoftFailGuid = "bb7677c4c25e4c9595bcdd628b88eb78";
    private const string SpfNeutralGuid = "38a71d6d44444cd88c98784292cc45a6";
    private const string SpfNoneGuid = "83a71d6d44444cd88c78984292cc45a6";
    private const string SpfPermErrorGuid = "b55467d8c8834101959b57fe122f944e";
    private const string DkPassGuid = "064dd095da824cc5b261d8efa4863c70";
    private const string DkFailGuid = "77158ed89869483dae0ffd068f1e84e4";
    private const string DkNoneGuid = "84ee830402324386a91eab76b04db640";

    /// <summary>
    /// Merges the weights for every enabled check into VS_Weights, folds in any posted text-box
    /// values, and appends one table row per weight. Existing entries are never overwritten by
    /// stored settings, so a value edited on an earlier postback survives. Entries for checks that
    /// are now disabled are removed. Because Page_Load calls this on every request, the dynamic
    /// rows are recreated each time and the table holds the latest posted values by the time the
    /// save handler reads it.
    /// </summary>
    private void LoadWeightList()
    {
      DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
      SpamSettingsData gs = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

      SpamIp4rLookupData[] ip4r = RemoteWrapper.GetSpamIp4rList(Global.CurrentUser);
      SpamSettingsData globals = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

      // The domain's stored per-list weights are used further down to replace a list's default
      // weight when the domain override is active.
      SpamCheckData[] tmpWeights = ds.spamChecks;

      Hashtable weights = VS_Weights;

      // Captured before any merging: an empty table means the weights have never been built for
      // this page, so there are no posted text boxes to read yet.
      bool newLoad = (weights.Count == 0);

      // Update enabled states for custom providers
      if (globals.spamCheckDecludeEnabled)
      {
        this.tblDecludeHeader.Visible = true;
        // The label's format string takes the low, medium and high recommended weights as
        // arguments {0}, {1} and {2} in that order.
        this.DecludeLabel.Text = string.Format(PageString("DecludeLabel"), globals.spamCheckDecludeRecommendedWeight_Low, globals.spamCheckDecludeRecommendedWeight_Medium, globals.spamCheckDecludeRecommendedWeight_High);
      }
      else
      {
        this.tblDecludeHeader.Visible = false;
      }
      // Seeding rule shared by the fixed checks: a missing entry takes the domain's weight when
      // the domain override is active and the global weight otherwise. For example, with the
      // override active and a domain Bayesian weight of 15, the entry becomes 15 whatever the
      // global value is.
      if (gs.spamCheckBayesianFilteringEnabled)
      {
        object ovr = weights[BayesianGuid];
        if (ovr == null)
        {
          if (ds.spamCheckOverrideActive)
          {
            weights[BayesianGuid] = ds.spamCheckBayesianFilteringWeight;
          }
          else
          {
            weights[BayesianGuid] = gs.spamCheckBayesianFilteringWeight;
          }
        }
      }
      else
      {
        // A check turned off globally loses its entry, so it gets no row and is not saved.
        weights.Remove(BayesianGuid);
      }

      // SpamAssassin only shows its header with the recommended weights. Its entry is seeded with
      // 0 whichever settings are active.
      if (gs.spamCheckSpamAssassinEnabled)
      {
        this.tblSAHeader.Visible = true;
        this.SALabel.Text = string.Format(PageString("SALabel"), globals.spamCheckSpamAssassinRecommendedWeight_Low, globals.spamCheckSpamAssassinRecommendedWeight_Medium, globals.spamCheckSpamAssassinRecommendedWeight_High);
        object ovr = weights[SpamAssassinGuid];
        if (ovr == null)
        {
          if (ds.spamCheckOverrideActive)
          {
            weights[SpamAssassinGuid] = 0;
          }
          else
          {
            weights[SpamAssassinGuid] = 0;
          }
        }
      }
      else
      {
        this.tblSAHeader.Visible = false;
        weights.Remove(SpamAssassinGuid);
      }

      // SpfSettings
      if (gs.spfSettings.enabled)
      {
        // Each of the six SPF outcomes has its own key and is seeded separately from the domain or
        // global spfSettings, following the same override rule as above.
        object ovr;
        ovr = weights[SpfPassGuid];
        if (ovr == null)
        {
          weights[SpfPassGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtPass : gs.spfSettings.wtPass);
        }
        ovr = weights[SpfFailGuid];
        if (ovr == null)
        {
          weights[SpfFailGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtFail : gs.spfSettings.wtFail);
        }
        ovr = weights[SpfSoftFailGuid];
        if (ovr == null)
        {
          weights[SpfSoftFailGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtSoftFail : gs.spfSettings.wtSoftFail);
        }
        ovr = weights[SpfNeutralGuid];
        if (ovr == null)
        {
          weights[SpfNeutralGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtNeutral : gs.spfSettings.wtNeutral);
        }
        ovr = weights[SpfPermErrorGuid];
        if (ovr == null)
        {
          weights[SpfPermErrorGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtPermError : gs.spfSettings.wtPermError);
        }
        ovr = weights[SpfNoneGuid];
        if (ovr == null)
        {
          weights[SpfNoneGuid] = (ds.spamCheckOverrideActive ? ds.spfSettings.wtNone : gs.spfSettings.wtNone);
        }
      }
      else
      {
        // When SPF is turned off globally, all six SPF entries go together.
        weights.Remove(SpfPassGuid);
        weights.Remove(SpfFailGuid);
        weights.Remove(SpfSoftFailGuid);
        weights.Remove(SpfNeutralGuid);
        weights.Remove(SpfPermErrorGuid);
        weights.Remove(SpfNoneGuid);
      }
      // DKSettings
      if (gs.dkSettings.enabled)
      {
        // The three DK outcomes follow the same pattern as SPF, using dkSettings.
        object ovr;
        ovr = weights[DkPassGuid];
        if (ovr == null)
        {
          weights[DkPassGuid] = (ds.spamCheckOverrideActive ? ds.dkSettings.wtPass : gs.dkSettings.wtPass);
        }
        ovr = weights[DkFailGuid];
        if (ovr == null)
        {
          weights[DkFailGuid] = (ds.spamCheckOverrideActive ? ds.dkSettings.wtFail : gs.dkSettings.wtFail);
        }
        ovr = weights[DkNoneGuid];
        if (ovr == null)
        {
          weights[DkNoneGuid] = (ds.spamCheckOverrideActive ? ds.dkSettings.wtNone : gs.dkSettings.wtNone);
        }
      }
      else
      {
        weights.Remove(DkPassGuid);
        weights.Remove(DkFailGuid);
        weights.Remove(DkNoneGuid);
      }

      // Reverse DNS uses the domain's spamCheckReverseDNSWeight or the global
      // spamCheckReverseDnsWeight, depending on whether the override is active.
      if (gs.spamCheckReverseDnsEnabled)
      {
        object ovr = weights[ReverseDNSGuid];
        if (ovr == null)
        {
          if (ds.spamCheckOverrideActive)
          {
            weights[ReverseDNSGuid] = ds.spamCheckReverseDNSWeight;
          }
          else
          {
            weights[ReverseDNSGuid] = gs.spamCheckReverseDnsWeight;
          }
        }
      }
      else
      {
        weights.Remove(ReverseDNSGuid);
      }

      object val;
      // Lists are keyed by their name, not by a constant. An enabled list with no entry yet starts
      // from the list's own weight.
      foreach (SpamIp4rLookupData ip4rRec in ip4r)
      {
        if (ip4rRec.enabled)
        {
          val = weights[ip4rRec.name];
          if (val == null)
          {
            weights[ip4rRec.name] = ip4rRec.weight;
            // With the override active, the domain's stored weight for the same list name
            // (compared case-insensitively) replaces that default. If several stored entries
            // match, the last one wins.
            if (ds.spamCheckOverrideActive)
            {
              foreach (SpamCheckData tmpWeight in tmpWeights)
              {
                if (tmpWeight.Name.ToLowerInvariant() == ip4rRec.name.ToLowerInvariant())
                  weights[ip4rRec.name] = tmpWeight.Weight;
              }
            }
          }
        }
        else
        {
          // A disabled list loses its entry, even if the domain stored a weight for it.
          weights.Remove(ip4rRec.name);
        }
      }

      // Build sorted list
      ArrayList sorted = new ArrayList(weights.Keys);
      // Sorted keys set the order of the list rows and give the loop below a stable set of names
      // to map back from field names.
      sorted.Sort();

      // On a postback the posted raw inputs (not server controls) carry the edited weights. They
      // are copied into the table before the rows are rebuilt, so each row shows what the user
      // typed.
      if (!newLoad)
      {
        // If it's not a new load, update with the form values
        foreach (string k in this.Request.Form.Keys)
        {
          int parsedWeight;
          // Only "itemweight_" fields whose value parses as an int are applied; other form keys
          // pass the test but match none of the branches. For example, a blank or non-numeric
          // field such as "abc" is skipped, and the table keeps its earlier value for that key.
          if (k != null && (!k.StartsWith("itemweight_") || System.Int32.TryParse(this.Request.Form[k], out parsedWeight)))
          {
            // A field for a fixed check maps straight back to its constant key by stripping the
            // "itemweight_" prefix.
            if (k == "itemweight_" + BayesianGuid)
            {
              weights[BayesianGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + ReverseDNSGuid)
            {
              weights[ReverseDNSGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfPassGuid)
            {
              weights[SpfPassGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfFailGuid)
            {
              weights[SpfFailGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfSoftFailGuid)
            {
              weights[SpfSoftFailGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfNeutralGuid)
            {
              weights[SpfNeutralGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfPermErrorGuid)
            {
              weights[SpfPermErrorGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + SpfNoneGuid)
            {
              weights[SpfNoneGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + DkPassGuid)
            {
              weights[DkPassGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + DkFailGuid)
            {
              weights[DkFailGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            else if (k == "itemweight_" + DkNoneGuid)
            {
              weights[DkNoneGuid] = System.Int32.Parse(this.Request.Form[k]);
            }
            // List rows are named with the list's session key, so the key is matched against every
            // sorted name. For example, if list "zen" has session key K and the form posts
            // "itemweight_K" = "7", weights["zen"] becomes 7. Note that GetGuidForListName also
            // records a session key for each fixed-constant name it is asked about.
            if (k.StartsWith("itemweight_"))
            {
              string GuidName = k.Substring("itemweight_".Length);

              foreach (string listName in sorted)
              {
                if (this.GetGuidForListName(listName).ToLowerInvariant() == GuidName.ToLowerInvariant())
                {
                  weights[listName] = System.Int32.Parse(this.Request.Form[k]);
                }
              }
            }
          }
        }
      }

      // Rows are built only when at least one check is enabled; otherwise the whole weights table
      // is hidden.
      if (weights.Count > 0)
      {
        // Override mode gives editable text boxes holding the table's values. The fixed checks
        // come first in a set order. Then every remaining key, in sorted order, becomes a list row
        // named through SpamListFormat. SpamAssassin is excluded from both, so it gets no row, but
        // its entry stays in the table and is saved.
        if (this.OverrideOnRadio.Checked)
        {
          // Custom providers
          if (weights[BayesianGuid] != null)
            BuildTextRow(GlobalString("@BayesianFiltering"), weights[BayesianGuid].ToString(), BayesianGuid);

          object val2;

          val2 = weights[ReverseDNSGuid];
          if (val2 != null)
            BuildTextRow(GlobalString("@ReverseDNS"), val2.ToString(), ReverseDNSGuid);
          // spfSettings
          val2 = weights[SpfPassGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfPass"), val2.ToString(), SpfPassGuid);
          val2 = weights[SpfFailGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfFail"), val2.ToString(), SpfFailGuid);
          val2 = weights[SpfSoftFailGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfSoftFail"), val2.ToString(), SpfSoftFailGuid);
          val2 = weights[SpfNeutralGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfNeutral"), val2.ToString(), SpfNeutralGuid);
          val2 = weights[SpfPermErrorGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfPermError"), val2.ToString(), SpfPermErrorGuid);
          val2 = weights[SpfNoneGuid];
          if (val2 != null)
            BuildTextRow(PageString("SpfNone"), val2.ToString(), SpfNoneGuid);
          // DKSettings
          val2 = weights[DkPassGuid];
          if (val2 != null)
            BuildTextRow(PageString("DkPass"), val2.ToString(), DkPassGuid);
          val2 = weights[DkFailGuid];
          if (val2 != null)
            BuildTextRow(PageString("DkFail"), val2.ToString(), DkFailGuid);
          val2 = weights[DkNoneGuid];
          if (val2 != null)
            BuildTextRow(PageString("DkNone"), val2.ToString(), DkNoneGuid);

          // IP4R lists
          foreach (string name in sorted)
          {
            // custom items
            if (name != SpamAssassinGuid
             && name != BayesianGuid
             && name != ReverseDNSGuid
             && name != SpfPassGuid
             && name != SpfFailGuid
             && name != SpfSoftFailGuid
             && name != SpfNeutralGuid
             && name != SpfPermErrorGuid
             && name != SpfNoneGuid
             && name != DkPassGuid
             && name != DkFailGuid
             && name != DkNoneGuid)

              BuildTextRow(string.Format(PageString("SpamListFormat"), name), weights[name].ToString(), this.GetGuidForListName(name));
          }
        }
        else
        {
          // Custom providers
          if (weights[BayesianGuid] != null)
            BuildLabelRow(GlobalString("@BayesianFiltering"), gs.spamCheckBayesianFilteringWeight.ToString(), BayesianGuid);

          // Static mode shows read-only labels. The fixed checks always display the global weight
          // rather than the table value, while list rows display the table value, which came from
          // the list default or the domain's stored weight.
          object val2;

          val2 = weights[ReverseDNSGuid];
          if (val2 != null)
            BuildLabelRow(GlobalString("@ReverseDNS"), gs.spamCheckReverseDnsWeight.ToString(), ReverseDNSGuid);
          // spfSettings
          val2 = weights[SpfPassGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfPass"), gs.spfSettings.wtPass.ToString(), SpfPassGuid);
          val2 = weights[SpfFailGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfFail"), gs.spfSettings.wtFail.ToString(), SpfFailGuid);
          val2 = weights[SpfSoftFailGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfSoftFail"), gs.spfSettings.wtSoftFail.ToString(), SpfSoftFailGuid);
          val2 = weights[SpfNeutralGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfNeutral"), gs.spfSettings.wtNeutral.ToString(), SpfNeutralGuid);
          val2 = weights[SpfPermErrorGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfPermError"), gs.spfSettings.wtPermError.ToString(), SpfPermErrorGuid);
          val2 = weights[SpfNoneGuid];
          if (val2 != null)
            BuildLabelRow(PageString("SpfNone"), gs.spfSettings.wtNone.ToString(), SpfNoneGuid);
          // DKSettings
          val2 = weights[DkPassGuid];
          if (val2 != null)
            BuildLabelRow(PageString("DkPass"), gs.dkSettings.wtPass.ToString(), DkPassGuid);
          val2 = weights[DkFailGuid];
          if (val2 != null)
            BuildLabelRow(PageString("DkFail"), gs.dkSettings.wtFail.ToString(), DkFailGuid);
          val2 = weights[DkNoneGuid];
          if (val2 != null)
            BuildLabelRow(PageString("DkNone"), gs.dkSettings.wtNone.ToString(), DkNoneGuid);

          // IP4R lists
          foreach (string name in sorted)
          {
            // custom items
            if (name != SpamAssassinGuid
             && name != BayesianGuid
             && name != ReverseDNSGuid
             && name != SpfPassGuid
             && name != SpfFailGuid
             && name != SpfSoftFailGuid
             && name != SpfNeutralGuid
             && name != SpfPermErrorGuid
             && name != SpfNoneGuid
             && name != DkPassGuid
             && name != DkFailGuid
             && name != DkNoneGuid)

              BuildLabelRow(string.Format(PageString("SpamListFormat"), name), weights[name].ToString(), this.GetGuidForListName(name));
          }
        }
        // Ends the weights table with a spacer row spanning both columns.
        BuildRowBreak();
      }
      else
      {
        // With no rows, hiding the table avoids showing an empty header.
        this.tblSpamWeights.Visible = false;
      }
    }

    /// <summary>
    /// Appends a label-and-input row to tblSpamWeights. The input is written as raw HTML instead of
    /// a server control, so its value comes back only through Request.Form, which LoadWeightList
    /// reads.
    /// </summary>
    private void BuildTextRow(string labelVal, string textVal, string textId)
    {
      HtmlTableCell onum = new HtmlTableCell();
      onum.Attributes["class"] = "SettingsLabelInd";
      Label label = new Label();
      label.Text = labelVal;
      onum.Controls.Add(label);

      HtmlTableCell onum2= new HtmlTableCell();
      onum2.Attributes["class"] = "SettingsSetting";
      // The field name must stay "itemweight_" + textId, because LoadWeightList identifies posted
      // weights by that prefix and strips it to recover the key.
      onum2.InnerHtml = "<input name=\"itemweight_" + textId + "\" id=\"itemweight_" + textId + "\" type=\"text\" value=\"" + textVal + "\" />";

      HtmlTableRow row = new HtmlTableRow();
      row.Cells.Add(onum);
      row.Cells.Add(onum2);
      tblSpamWeights.Rows.Add(row);
    }

    /// <summary>
    /// Appends a read-only row: the check name and its weight, both as plain labels, so nothing is
    /// posted back for it.
    /// </summary>
    private void BuildLabelRow(string labelVal, string textVal, string textId)
    {
      HtmlTableCell onum = new HtmlTableCell();
      onum.Attributes["class"] = "SettingsLabelInd";
    
      Label label = new Label();
      label.Text = labelVal;
      
      Label textVal2 = new Label();
      textVal2.Text = textVal;

      onum.Controls.Add(label);
      
      HtmlTableCell onum2 = new HtmlTableCell();
      onum2.Attributes["class"] = "SettingsSetting";

      onum2.Controls.Add(textVal2);

      HtmlTableRow row = new HtmlTableRow();
      row.Cells.Add(onum);
      row.Cells.Add(onum2);
      tblSpamWeights.Rows.Add(row);
    }

    /// <summary>
    /// Adds a single full-width cell holding a line break, used as the closing spacer of the
    /// weights table.
    /// </summary>
    private void BuildRowBreak()
    {
      HtmlTableCell theLastCell = new HtmlTableCell();
      theLastCell.Attributes["colspan"] = "2";
      theLastCell.InnerHtml = "<br />";
      HtmlTableRow theLastRow = new HtmlTableRow();
      theLastRow.Cells.Add(theLastCell);
      tblSpamWeights.Rows.Add(theLastRow);
    }

    /// <summary>
    /// Fills an action list with the four actions. It clears first so repeated calls do not
    /// duplicate items. The item values must match the action type names, because SetOverrideMode
    /// selects by type.ToString() and the save handler passes SelectedValue to
    /// ContentFilterAction2.
    /// </summary>
    private void AddItems(DropDownList list)
    {
      list.Items.Clear();
      list.Items.Add(new ListItem(PageString("ActionNone"), "None"));
      list.Items.Add(new ListItem(PageString("ActionDelete"), "Delete"));
      list.Items.Add(new ListItem(PageString("ActionMoveToFolder"), "MoveToFolder"));
      list.Items.Add(new ListItem(PageString("ActionPrefixSubject"), "PrefixSubject"));
    }

    /// <summary>
    /// Handles setup and access checks, then always rebuilds the weight rows. One-time work (tabs,
    /// level, action lists, stored options) happens only on the first request. After that,
    /// ViewState and the controls' own state carry it.
    /// </summary>
    private void Page_Load(object sender, EventArgs e)
    {
      if (!this.IsPostBack)
      {
        RadHelper.Setup(this.TabStrip, this.MP1, this);
        // Domain level only when the query string has level=domain, in any case. Any other value
        // or no value means user level.
        this.VS_DomainLevel = (Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain");
      }

      this.OverrideOffRadio.Text = PageString("OverrideOff");
      if (this.VS_DomainLevel)
      {
        DomainSettingsData domSettings = UserCache.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
        // At domain level the domain's showSpamMenu flag gates the page. When it is off, the user
        // is sent to the logout page.
        if (!domSettings.showSpamMenu)
        {
          // Staying requires both domain-admin rights and an active impersonation. For example, a
          // domain admin who is not impersonating is still redirected.
          if (!Global.CurrentUser.securityFlags.IsDomainAdmin || !Global.IsImpersonating)
          {
            Response.Redirect("../Logout.aspx");
            return;
          }
        }
        this.OverrideOnRadio.Text = PageString("OverrideOnDomain");
      }
      else
      {
        this.OverrideOnRadio.Text = PageString("OverrideOnUser");
      }
      // While impersonating, the title carries the current domain and the back button to the
      // domain list is shown.
      if (Global.IsImpersonating)
      {
        this.Title = GlobalString("@SpamFiltering") + " [" + Global.CurrentUser.domain + "]";
        this.btnBack.Visible = true;
      }
      else
      {
        this.Title = GlobalString("@SpamFiltering");
      }

      // Action lists must be filled before LoadOptions, because SetOverrideMode selects items in
      // them by value.
      if (!this.IsPostBack)
      {
        this.AddItems(this.DropDownListLow);
        this.AddItems(this.DropdownlistMedium);
        this.AddItems(this.DropdownlistHigh);
        this.AddItems(this.UserActionLow);
        this.AddItems(this.UserActionMed);
        this.AddItems(this.UserActionHigh);

        this.LoadOptions();
        this.LoadLists();
      }

      // Runs on postbacks too, because the weight rows are added dynamically and must be recreated
      // on every request, and because posted weights are folded into VS_Weights here before any
      // click handler reads them.
      this.LoadWeightList();
    }

    /// <summary>
    /// Returns a stable key for a list name, stored in a case-insensitive table in Session. The
    /// first request for a name creates a new key, and later requests in the same session return
    /// the same one. This lets a list row's field name survive postbacks and be mapped back to the
    /// list.
    /// </summary>
    private string GetGuidForListName(string listname)
    {
      object o = this.Session["listnameguids"];
      if (o == null)
      {
        o = CollectionsUtil.CreateCaseInsensitiveHashtable();
        this.Session["listnameguids"] = o;
      }
      Hashtable table = (Hashtable)o;
      o = table[listname];
      // A stored empty string counts as missing and is replaced with a new key.
      if (o == null || o.ToString().Length == 0)
      {
        // The "N" format gives 32 hex digits with no hyphens, the same shape as the fixed
        // constants.
        o = System.Guid.NewGuid().ToString("N");
        table[listname] = o;
      }
      return o.ToString();
    }

    /// <summary>
    /// Reverse lookup over the same session table: a linear scan comparing keys case-insensitively.
    /// It returns the first list name whose key matches, or null when none does. The table is
    /// created if it is absent.
    /// </summary>
    private string GetListNameForGuid(string guid)
    {
      object o = this.Session["listnameguids"];
      if (o == null)
      {
        o = CollectionsUtil.CreateCaseInsensitiveHashtable();
        this.Session["listnameguids"] = o;
      }
      Hashtable table = (Hashtable)o;
      foreach (DictionaryEntry entry in table)
      {
        if (entry.Value.ToString().ToLowerInvariant() == guid.ToLowerInvariant())
          return entry.Key.ToString();
      }
      return null;
    }

    /// <summary>
    /// Reads the stored settings for the chosen level, sets the override radios and the
    /// trusted-senders box, then switches the page into static or override mode to match the
    /// radios.
    /// </summary>
    public void LoadOptions()
    {
      if (this.VS_DomainLevel)
      {
        DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
        SpamSettingsData gs = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);
        // When the global settings forbid domain override, the override radio is shown but
        // disabled, and the save button is not made visible here.
        if (!gs.spamCheckAllowDomainOverride)
        {
          this.OverrideOffRadio.Visible = true;
          this.OverrideOnRadio.Visible = true;
          this.OverrideOnRadio.Enabled = false;
        }
        else
        {
          this.OverrideOffRadio.Visible = true;
          this.OverrideOnRadio.Visible = true;
          this.SaveImageButton.Visible = true;
        }
        // Override shows as on only when the domain has it active and the global settings still
        // allow it. Otherwise static mode is selected.
        if (settings.spamCheckOverrideActive && gs.spamCheckAllowDomainOverride)
        {
          this.OverrideOffRadio.Checked = false;
          this.OverrideOnRadio.Checked = true;
        }
        else
        {
          this.OverrideOnRadio.Checked = false;
          this.OverrideOffRadio.Checked = true;
        }

        // Addresses and domains are merged into one sorted list, one trimmed entry per line. This
        // is the format the save handler splits apart again.
        StringBuilder senders = new System.Text.StringBuilder();
        ArrayList tempSenders = new System.Collections.ArrayList(settings.whitelistAddresses.Length + settings.whitelistDomains.Length);
        tempSenders.AddRange(settings.whitelistAddresses);
        tempSenders.AddRange(settings.whitelistDomains);
        tempSenders.Sort();
        foreach (string sss in tempSenders)
        {
          // Blank or whitespace-only entries are dropped, so no empty lines appear in the box.
          if (sss.Trim().Length > 0)
          {
            if (senders.Length > 0)
              senders.Append("\r\n");
            senders.Append(sss.Trim());
          }
        }
        txtTrustedSenders.Text = senders.ToString();
      }
      else
      {
        // At user level the radios and save button are always available, and the user's own
        // override flag decides which radio is checked.
        UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

        this.OverrideOffRadio.Visible = true;
        this.OverrideOnRadio.Visible = true;
        this.SaveImageButton.Visible = true;
        if (settings.spamCheckOverrideActive)
        {
          this.OverrideOffRadio.Checked = false;
          this.OverrideOnRadio.Checked = true;
        }
        else
        {
          this.OverrideOnRadio.Checked = false;
          this.OverrideOffRadio.Checked = true;
        }

        StringBuilder senders = new System.Text.StringBuilder();
        ArrayList tempSenders = new System.Collections.ArrayList(settings.whitelistAddresses.Length + settings.whitelistDomains.Length);
        tempSenders.AddRange(settings.whitelistAddresses);
        tempSenders.AddRange(settings.whitelistDomains);
        tempSenders.Sort();
        foreach (string sss in tempSenders)
        {
          if (sss.Trim().Length > 0)
          {
            if (senders.Length > 0)
              senders.Append("\r\n");
            senders.Append(sss.Trim());
          }
        }
        txtTrustedSenders.Text = senders.ToString();
      }

      // Mode follows the radio state just set: static when override is off, editable otherwise.
      if (this.OverrideOffRadio.Checked)
      {
        this.SetStaticMode();
      }
      else
      {
        this.SetOverrideMode();
      }
    }

    /// <summary>
    /// Shows the inherited actions as read-only text and hides the editable user controls,
    /// including the prefix rows. The text comes from the global settings, and at user level it is
    /// replaced by the domain's actions when the domain override is active and allowed.
    /// </summary>
    private void SetStaticMode()
    {
      this.OverrideDomainArea.Visible = VS_DomainLevel;
      this.OverrideUserArea.Visible = !VS_DomainLevel;

      this.lblUserActionLow.Visible = true;
      this.lblUserActionMed.Visible = true;
      this.lblUserActionHigh.Visible = true;

      this.UserActionHigh.Visible = false;
      this.UserActionMed.Visible = false;
      this.UserActionLow.Visible = false;

      this.UserTextLow.Visible = false;
      this.UserTextMed.Visible = false;
      this.UserTextHigh.Visible = false;
      this.UserTextLowRow.Visible = false;
      this.UserTextMedRow.Visible = false;
      this.UserTextHighRow.Visible = false;

      // In static mode the inherited global settings are the source of the labels.
      SpamSettingsData gs = RemoteWrapper.GetGlobalSpamSettings(Global.CurrentUser);

      // For a non-prefix action the resource key is "Action" plus the type name. For example, type
      // Delete reads "ActionDelete", the same key AddItems uses. A subject prefix uses a separate
      // format that includes its argument.
      if (gs.spamLevelLowAction.type.ToString().ToLowerInvariant() == "prefixsubject")
        this.lblUserActionLow.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), gs.spamLevelLowAction.argument);
      else
        this.lblUserActionLow.Text = string.Format(PageString("Action" + gs.spamLevelLowAction.type.ToString()), gs.spamLevelLowAction.argument);

      if (gs.spamLevelMedAction.type.ToString().ToLowerInvariant() == "prefixsubject")
        this.lblUserActionMed.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), gs.spamLevelMedAction.argument);
      else
        this.lblUserActionMed.Text = string.Format(PageString("Action" + gs.spamLevelMedAction.type.ToString()), gs.spamLevelMedAction.argument);

      if (gs.spamLevelHighAction.type.ToString().ToLowerInvariant() == "prefixsubject")
        this.lblUserActionHigh.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), gs.spamLevelHighAction.argument);
      else
        this.lblUserActionHigh.Text = string.Format(PageString("Action" + gs.spamLevelHighAction.type.ToString()), gs.spamLevelHighAction.argument);

      // At domain level the thresholds, actions and prefix texts also switch from inputs to labels
      // showing the global values.
      if (this.VS_DomainLevel)
      {
        this.lblWeightLow.Visible = true;
        this.lblWeightMedium.Visible = true;
        this.lblWeightHigh.Visible = true;

        this.WeightLow.Visible = false;
        this.WeightMedium.Visible = false;
        this.WeightHigh.Visible = false;

        this.lblDropDownLow.Visible = true;
        this.lblDropDownMedium.Visible = true;
        this.lblDropDownHigh.Visible = true;

        this.DropDownListLow.Visible = false;
        this.DropdownlistMedium.Visible = false;
        this.DropdownlistHigh.Visible = false;
        
        this.lblTextLow.Visible = true;
        this.lblTextMed.Visible = true;
        this.lblTextHigh.Visible = true;

        this.TextBoxLow.Visible = false;
        this.TextBoxMed.Visible = false;
        this.TextBoxHigh.Visible = false;

        this.lblWeightLow.Text = gs.spamLevelLowWeight.ToString();
        this.lblWeightMedium.Text = gs.spamLevelMedWeight.ToString();
        this.lblWeightHigh.Text = gs.spamLevelHighWeight.ToString();

        this.lblDropDownLow.Text = gs.spamLevelLowAction.type.ToString();
        this.lblTextLow.Text = gs.spamLevelLowAction.argument;

        this.lblDropDownMedium.Text = gs.spamLevelMedAction.type.ToString();
        this.lblTextMed.Text = gs.spamLevelMedAction.argument;

        this.lblDropDownHigh.Text = gs.spamLevelHighAction.type.ToString();
        this.lblTextHigh.Text = gs.spamLevelHighAction.argument;

        // A prefix row is shown only for a level whose global action is a subject prefix.
        this.SubjectTextLowRow.Visible = (gs.spamLevelLowAction.type.ToString().ToLowerInvariant() == "prefixsubject");
        this.SubjectTextMediumRow.Visible = (gs.spamLevelMedAction.type.ToString().ToLowerInvariant() == "prefixsubject");
        this.SubjectTextHighRow.Visible = (gs.spamLevelHighAction.type.ToString().ToLowerInvariant() == "prefixsubject");
      }
      else
      {
        // A user inherits the domain's actions only when the domain override is active and global
        // settings allow it. Otherwise the global labels set above stay.
        DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
        if (ds.spamCheckOverrideActive && gs.spamCheckAllowDomainOverride)
        {
          if (ds.spamLevelLowAction.type.ToString().ToLowerInvariant() == "prefixsubject")
            this.lblUserActionLow.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), ds.spamLevelLowAction.argument);
          else
            this.lblUserActionLow.Text = string.Format(PageString("Action" + ds.spamLevelLowAction.type.ToString()), ds.spamLevelLowAction.argument);

          if (ds.spamLevelMedAction.type.ToString().ToLowerInvariant() == "prefixsubject")
            this.lblUserActionMed.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), ds.spamLevelMedAction.argument);
          else
            this.lblUserActionMed.Text = string.Format(PageString("Action" + ds.spamLevelMedAction.type.ToString()), ds.spamLevelMedAction.argument);

          if (ds.spamLevelHighAction.type.ToString().ToLowerInvariant() == "prefixsubject")
            this.lblUserActionHigh.Text = string.Format(PageString("ActionPrefixSubjectFormatted"), ds.spamLevelHighAction.argument);
          else
            this.lblUserActionHigh.Text = string.Format(PageString("Action" + ds.spamLevelHighAction.type.ToString()), ds.spamLevelHighAction.argument);
        }
      }
    }


    /// <summary>
    /// Switches to editable controls. On the first request the stored values for the level are
    /// loaded. On a postback (reached only through OverrideOnRadio_CheckedChanged, since
    /// LoadOptions runs only on the first request) the controls are repopulated and, at domain
    /// level, swapped from labels to inputs.
    /// </summary>
    private void SetOverrideMode()
    {
      this.OverrideDomainArea.Visible = VS_DomainLevel;
      this.OverrideUserArea.Visible = !VS_DomainLevel;

      this.lblUserActionLow.Visible = false;
      this.lblUserActionMed.Visible = false;
      this.lblUserActionHigh.Visible = false;

      this.UserActionHigh.Visible = true;
      this.UserActionMed.Visible = true;
      this.UserActionLow.Visible = true;

      this.UserTextLow.Visible = true;
      this.UserTextMed.Visible = true;
      this.UserTextHigh.Visible = true;
      this.UserTextLowRow.Visible = false;
      this.UserTextMedRow.Visible = false;
      this.UserTextHighRow.Visible = false;

      this.lblTextLow.Visible = false;
      this.lblTextMed.Visible = false;
      this.lblTextHigh.Visible = false;

      this.TextBoxLow.Visible = true;
      this.TextBoxMed.Visible = true;
      this.TextBoxHigh.Visible = true;

      // First-request branch: only values and prefix-row visibility are set here. Which
      // domain-level inputs or labels are visible is left as it already is.
      if (!this.IsPostBack)
      {
        if (this.VS_DomainLevel)
        {
          DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

          WeightLow.Text = ds.spamLevelLowWeight.ToString();
          WeightMedium.Text = ds.spamLevelMedWeight.ToString();
          WeightHigh.Text = ds.spamLevelHighWeight.ToString();

          // Selecting by value relies on the stored action type's name matching one of the values
          // added by AddItems.
          DropDownListLow.SelectedValue = ds.spamLevelLowAction.type.ToString();
          TextBoxLow.Text = ds.spamLevelLowAction.argument;
          
          DropdownlistMedium.SelectedValue = ds.spamLevelMedAction.type.ToString();
          TextBoxMed.Text = ds.spamLevelMedAction.argument;
          
          DropdownlistHigh.SelectedValue = ds.spamLevelHighAction.type.ToString();
          TextBoxHigh.Text = ds.spamLevelHighAction.argument;

          this.SubjectTextLowRow.Visible = (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.SubjectTextMediumRow.Visible = (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.SubjectTextHighRow.Visible = (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
        }
        else
        {
          // A user's override edits only the three actions and their prefix texts. Thresholds and
          // weights stay domain-level.
          UserMailSettingsData us = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

          UserActionLow.SelectedValue = us.spamLevelLowAction.type.ToString();
          UserActionMed.SelectedValue = us.spamLevelMedAction.type.ToString();
          UserActionHigh.SelectedValue = us.spamLevelHighAction.type.ToString();

          UserTextLow.Text = us.spamLevelLowAction.argument;
          UserTextMed.Text = us.spamLevelMedAction.argument;
          UserTextHigh.Text = us.spamLevelHighAction.argument;

          this.UserTextLowRow.Visible = (UserActionLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.UserTextMedRow.Visible = (UserActionMed.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.UserTextHighRow.Visible = (UserActionHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
        }
      }
      else
      {
        // Turning override on by postback reloads the domain's stored thresholds, actions and
        // prefix texts, and replaces the read-only labels with inputs.
        if (this.VS_DomainLevel)
        {
          this.lblWeightLow.Visible = false;
          this.lblWeightMedium.Visible = false;
          this.lblWeightHigh.Visible = false;

          this.WeightLow.Visible = true;
          this.WeightMedium.Visible = true;
          this.WeightHigh.Visible = true;

          this.lblDropDownLow.Visible = false;
          this.lblDropDownMedium.Visible = false;
          this.lblDropDownHigh.Visible = false;

          this.DropDownListLow.Visible = true;
          this.DropdownlistMedium.Visible = true;
          this.DropdownlistHigh.Visible = true;

          this.lblTextLow.Visible = false;
          this.lblTextMed.Visible = false;
          this.lblTextHigh.Visible = false;

          this.TextBoxLow.Visible = true;
          this.TextBoxMed.Visible = true;
          this.TextBoxHigh.Visible = true;

          DomainSettingsData ds = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);
          WeightLow.Text = ds.spamLevelLowWeight.ToString();
          WeightMedium.Text = ds.spamLevelMedWeight.ToString();
          WeightHigh.Text = ds.spamLevelHighWeight.ToString();

          DropDownListLow.SelectedValue = ds.spamLevelLowAction.type.ToString();
          TextBoxLow.Text = ds.spamLevelLowAction.argument;

          DropdownlistMedium.SelectedValue = ds.spamLevelMedAction.type.ToString();
          TextBoxMed.Text = ds.spamLevelMedAction.argument;

          DropdownlistHigh.SelectedValue = ds.spamLevelHighAction.type.ToString();
          TextBoxHigh.Text = ds.spamLevelHighAction.argument;

          this.SubjectTextLowRow.Visible = (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.SubjectTextMediumRow.Visible = (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.SubjectTextHighRow.Visible = (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
        }
        else
        {
          // For a user, only the prefix texts are reloaded. The dropdowns keep their posted
          // selections, which decide which prefix rows show.
          UserMailSettingsData us = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

          UserTextLow.Text = us.spamLevelLowAction.argument;
          UserTextMed.Text = us.spamLevelMedAction.argument;
          UserTextHigh.Text = us.spamLevelHighAction.argument;

          this.UserTextLowRow.Visible = (UserActionLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.UserTextMedRow.Visible = (UserActionMed.SelectedValue.ToLowerInvariant() == "prefixsubject");
          this.UserTextHighRow.Visible = (UserActionHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
        }
      }
    }

    public void LoadLists()
    {
    }

    /// <summary>
    /// Shows the low-level subject-prefix row only when the prefix action is picked. A blank prefix
    /// box is seeded with a default, whatever action was picked.
    /// </summary>
    private void DropDownListLow_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.SubjectTextLowRow.Visible = (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.TextBoxLow.Text == "")
      {
        this.TextBoxLow.Text = "SPAM-LOW: ";
      }
    }

    /// <summary>
    /// Same as the low level, for the medium level with its own default prefix.
    /// </summary>
    private void DropdownlistMedium_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.SubjectTextMediumRow.Visible = (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.TextBoxMed.Text == "")
      {
        this.TextBoxMed.Text = "SPAM-MED: ";
      }
    }

    /// <summary>
    /// Same as the low level, for the high level with its own default prefix.
    /// </summary>
    private void DropdownlistHigh_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      this.SubjectTextHighRow.Visible = (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.TextBoxHigh.Text == "")
      {
        this.TextBoxHigh.Text = "SPAM-HIGH: ";
      }
    }

    private void Reset()
    {
      this.LoadLists();
      this.LoadWeightList();
    }

    #region Event Handlers


    /// <summary>
    /// Runs after Page_Load on the postback where the radio changed, switching the visible controls
    /// to read-only static mode.
    /// </summary>
    private void OverrideOffRadio_CheckedChanged(object sender, EventArgs e)
    {
      this.SetStaticMode();
    }

    /// <summary>
    /// Runs after Page_Load on the postback where the radio changed, switching to editable override
    /// mode.
    /// </summary>
    private void OverrideOnRadio_CheckedChanged(object sender, EventArgs e)
    {
      this.SetOverrideMode();
    }

    /// <summary>
    /// Saves the chosen level's settings. Any exception along the way, such as a non-numeric
    /// threshold or a failed remote call, ends in the generic failure message instead of a partial
    /// success message. VS_Weights has already been updated from the posted fields by
    /// LoadWeightList earlier in the same request.
    /// </summary>
    private void SaveImageButton_Click(object sender, EventArgs e)
    {
      try
      {
        if (this.VS_DomainLevel)
        {
          // A subject-prefix action with an empty prefix at any level stops the save before
          // anything is fetched or written.
          if (DropDownListLow.SelectedValue.ToLowerInvariant() == "prefixsubject" && TextBoxLow.Text.Length < 1
            || DropdownlistMedium.SelectedValue.ToLowerInvariant() == "prefixsubject" && TextBoxMed.Text.Length  < 1
            || DropdownlistHigh.SelectedValue.ToLowerInvariant() == "prefixsubject" && TextBoxHigh.Text.Length < 1)
          {
            ResultFailure = PageString("NoPrefixText");
            return;
          }
          DomainSettingsData settings = RemoteWrapper.GetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain);

          // The stored settings are fetched fresh and changed in place, so fields this page does
          // not touch keep their stored values.
          settings.spamCheckOverrideActive = OverrideOnRadio.Checked;

          if (OverrideOnRadio.Checked)
          {
            // Weights are cleared first, so a check missing from VS_Weights (because it is
            // disabled globally) is saved as 0 or left out, not with an old value.
            settings.spamChecks = new SpamCheckData[] { };
            settings.spamCheckBayesianFilteringWeight = 0;
            settings.spamCheckReverseDNSWeight = 0;

            // With override on, SPF and DK are marked enabled at domain level, while their weights
            // come from whatever entries the table holds.
            settings.spfSettings.enabled = true;
            settings.dkSettings.enabled = true;

            ArrayList tmpSettings = new ArrayList();
            Hashtable weights = this.VS_Weights;

            // Each fixed key updates its own settings field. Every other key becomes a named entry
            // in spamChecks.
            foreach (string name in weights.Keys)
            {
              if (name == BayesianGuid)
              {
                settings.spamCheckBayesianFilteringWeight = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == ReverseDNSGuid)
              {
                settings.spamCheckReverseDNSWeight = System.Int32.Parse(weights[name].ToString());
              }
              // spfSettings
              else if (name == SpfPassGuid)
              {
                settings.spfSettings.wtPass = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpfFailGuid)
              {
                settings.spfSettings.wtFail = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpfSoftFailGuid)
              {
                settings.spfSettings.wtSoftFail = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpfNeutralGuid)
              {
                settings.spfSettings.wtNeutral = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpfNoneGuid)
              {
                settings.spfSettings.wtNone = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpfPermErrorGuid)
              {
                settings.spfSettings.wtPermError = System.Int32.Parse(weights[name].ToString());
              }
              // DKSettings
              else if (name == DkPassGuid)
              {
                settings.dkSettings.wtPass = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == DkFailGuid)
              {
                settings.dkSettings.wtFail = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == DkNoneGuid)
              {
                settings.dkSettings.wtNone = System.Int32.Parse(weights[name].ToString());
              }
              else if (name == SpamAssassinGuid)
              {
                // The SpamAssassin entry is stored under the name "SpamAssassin" rather than under
                // its key.
                SpamCheckData scd = new SpamCheckData("SpamAssassin", System.Int32.Parse(weights[name].ToString()));
                tmpSettings.Add(scd);
              }
              else
              {
                // Any other key is a list name and is stored under that name. LoadWeightList later
                // matches it back against the list by name.
                SpamCheckData tmpSpam = new SpamCheckData(name, System.Int32.Parse(weights[name].ToString()));
                tmpSettings.Add(tmpSpam);
              }
            }
            settings.spamChecks = (SpamCheckData[])tmpSettings.ToArray(typeof(SpamCheckData));

            // The move-to-folder action always gets "Junk E-Mail" as its argument, ignoring the
            // text box. Every other action gets the text box content, which may be empty for None
            // or Delete.
            if (DropDownListLow.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelLowAction = new ContentFilterAction2(DropDownListLow.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelLowAction = new ContentFilterAction2(DropDownListLow.SelectedValue, TextBoxLow.Text);

            if (DropdownlistMedium.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelMedAction = new ContentFilterAction2(DropdownlistMedium.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelMedAction = new ContentFilterAction2(DropdownlistMedium.SelectedValue, TextBoxMed.Text);

            if (DropdownlistHigh.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelHighAction = new ContentFilterAction2(DropdownlistHigh.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelHighAction = new ContentFilterAction2(DropdownlistHigh.SelectedValue, TextBoxHigh.Text);

            // The thresholds must parse as ints. A blank or non-numeric box throws, and the save
            // falls to the failure message before anything is written.
            settings.spamLevelLowWeight = Int32.Parse(this.WeightLow.Text);
            settings.spamLevelMedWeight = Int32.Parse(this.WeightMedium.Text);
            settings.spamLevelHighWeight = Int32.Parse(this.WeightHigh.Text);
          }
          else
          {
            // With override off, the domain's own values are reset: weights to 0, SPF and DK
            // disabled, actions to None.
            settings.spamChecks = new SpamCheckData[] { }; 
            settings.spamCheckBayesianFilteringWeight = 0;
            settings.spfSettings.wtFail = 
            settings.spfSettings.wtNeutral =
            settings.spfSettings.wtNone =
            settings.spfSettings.wtNoRecord =
            settings.spfSettings.wtPass =
            settings.spfSettings.wtPermError =
            settings.spfSettings.wtSoftFail =
            settings.spfSettings.wtTempError = 0;
            settings.spfSettings.enabled = false;
            settings.dkSettings.enabled = false;
            settings.dkSettings.wtPass =
            settings.dkSettings.wtFail =
            settings.dkSettings.wtNone = 0;
            settings.spamCheckReverseDNSWeight = 0;
            settings.spamLevelLowAction = new ContentFilterAction2("None", "");
            settings.spamLevelMedAction = new ContentFilterAction2("None", "");
            settings.spamLevelHighAction = new ContentFilterAction2("None", "");
            // The low, medium and high thresholds are reset to 10, 20 and 30.
            settings.spamLevelLowWeight = 10;
            settings.spamLevelMedWeight = 20;
            settings.spamLevelHighWeight = 30;
          }

          ArrayList tempAddress = new System.Collections.ArrayList();
          ArrayList tempDomains  = new System.Collections.ArrayList();

          foreach (string line in this.txtTrustedSenders.Text.Split(new char[] { '\n', ',', ';' }))
          {
            string sss = line.Trim();
            if (sss.Length > 0)
            {
              // An entry containing "@" anywhere is treated as an address; everything else is
              // treated as a domain.
              if (sss.IndexOf("@") != -1)
              {
                tempAddress.Add(sss);
              }
              else
              {
                tempDomains.Add(sss);
              }
            }
          }

          settings.whitelistAddresses = (string[])tempAddress.ToArray(typeof(string));
          settings.whitelistDomains = (string[])tempDomains.ToArray(typeof(string));
          System.Array.Sort<string>(settings.whitelistAddresses);
          System.Array.Sort<string>(settings.whitelistDomains);

          // The whole domain record is written back in one call, and the success message is set
          // only after that call returns.
          RemoteWrapper.SetDomainSettings(Global.CurrentUser, Global.CurrentUser.domain, settings);
          ResultSuccess = GlobalString("@SettingsSaved");
        }
        else
        {
          // Same empty-prefix check as at domain level, applied to the user's controls.
          if (UserActionLow.SelectedValue.ToLowerInvariant() == "prefixsubject" && UserTextLow.Text.Length < 1
            || UserActionMed.SelectedValue.ToLowerInvariant() == "prefixsubject" && UserTextMed.Text.Length  < 1
            || UserActionHigh.SelectedValue.ToLowerInvariant() == "prefixsubject" && UserTextHigh.Text.Length < 1)
          {
            ResultFailure = PageString("NoPrefixText");
            return;
          }
          UserMailSettingsData settings = RemoteWrapper.GetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress);

          // The user's own flag is set directly. Unlike the domain path, no global allowance is
          // checked here.
          settings.spamCheckOverrideActive = OverrideOnRadio.Checked;
          if (OverrideOnRadio.Checked)
          {
            if (UserActionLow.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelLowAction = new ContentFilterAction2(UserActionLow.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelLowAction = new ContentFilterAction2(UserActionLow.SelectedValue, UserTextLow.Text);

            if (UserActionMed.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelMedAction = new ContentFilterAction2(UserActionMed.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelMedAction = new ContentFilterAction2(UserActionMed.SelectedValue, UserTextMed.Text);

            if (UserActionHigh.SelectedValue.ToLowerInvariant() == "movetofolder")
              settings.spamLevelHighAction = new ContentFilterAction2(UserActionHigh.SelectedValue, "Junk E-Mail");
            else
              settings.spamLevelHighAction = new ContentFilterAction2(UserActionHigh.SelectedValue, UserTextHigh.Text);
          }
          else
          {
            // With override off, the user's actions are reset to None with empty arguments.
            settings.spamLevelLowAction = new ContentFilterAction2("None", "");
            settings.spamLevelMedAction = new ContentFilterAction2("None", "");
            settings.spamLevelHighAction = new ContentFilterAction2("None", "");
          }
        
          ArrayList tempAddress = new System.Collections.ArrayList();
          ArrayList tempDomains  = new System.Collections.ArrayList();

          // Parsed the same way as the domain path: split on line break, comma or semicolon;
          // entries containing "@" are addresses and the rest are domains; each list is sorted.
          foreach (string line in this.txtTrustedSenders.Text.Split(new char[] { '\n', ',', ';' }))
          {
            string sss = line.Trim();
            if (sss.Length > 0)
            {
              if (sss.IndexOf("@") != -1)
              {
                tempAddress.Add(sss);
              }
              else
              {
                tempDomains.Add(sss);
              }
            }
          }

          settings.whitelistAddresses = (string[])tempAddress.ToArray(typeof(string));
          settings.whitelistDomains = (string[])tempDomains.ToArray(typeof(string));
          System.Array.Sort<string>(settings.whitelistAddresses);
          System.Array.Sort<string>(settings.whitelistDomains);
          
          // Writes the user's record back for their own address, and only then reports success.
          RemoteWrapper.SetUsersMailSettings(Global.CurrentUser, Global.CurrentUser.EmailAddress, settings);
          ResultSuccess = GlobalString("@SettingsSaved");
        }
      }
      catch
      {
        // Reached for any exception in the save path, including a bad int parse or a remote
        // failure.
        ResultFailure = GlobalString("@FailedToSaveSettings");
      }
    }

    /// <summary>
    /// User-level counterpart of the domain dropdown handlers: shows the low prefix row only for
    /// the prefix action and seeds an empty prefix box with a default.
    /// </summary>
    private void UserActionLow_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.UserTextLowRow.Visible = (UserActionLow.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.UserTextLow.Text == "")
      {
        this.UserTextLow.Text = "SPAM-LOW: ";
      }
    }

    /// <summary>
    /// Same as UserActionLow_SelectedIndexChanged, for the medium level with its own default
    /// prefix.
    /// </summary>
    private void UserActionMed_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.UserTextMedRow.Visible = (UserActionMed.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.UserTextMed.Text == "")
      {
        this.UserTextMed.Text = "SPAM-MED: ";
      }
    }

    /// <summary>
    /// Same as UserActionLow_SelectedIndexChanged, for the high level with its own default prefix.
    /// </summary>
    private void UserActionHigh_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.UserTextHighRow.Visible = (UserActionHigh.SelectedValue.ToLowerInvariant() == "prefixsubject");
      if (this.UserTextHigh.Text == "")
      {
        this.UserTextHigh.Text = "SPAM-HIGH: ";
      }
    }

    #endregion
  }
}
