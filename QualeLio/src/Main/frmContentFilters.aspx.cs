/*
 * Lists, reorders, deletes and builds mail content-filter rule groups for the signed-in user's
 * mailbox or, at domain level, the user's domain, through HelperClasses.RemoteWrapper. Changes to
 * the list are saved by passing a whole replacement ContentFilterGroup array to the matching Set
 * call, so array position is rule order. Page_Load fixes the level from the level query value on
 * the first request, keeps it in view state, and runs add, edit, del and deleteall requests from
 * the query string. Adding or editing is a three-step wizard (criteria tree, details, actions)
 * whose VS_ view-state flags carry the chosen criteria across postbacks until the save handler
 * turns them into filters.
 */
namespace QualeLio.Main {
  #region Using directives

  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Data;
  using System.Globalization;
  using System.Text;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;

  using Telerik.WebControls;
  using EvbeDex.Common;
  using EvbeDex.HyperControls;
  using EvbeDex.ZallaLio.Remoting;
  using EvbeDex.Web;
  using EvbeDex.Web.Controls;
  

  #endregion

  /// <summary>
  /// Code-behind for the content filter page. The protected control fields below are bound by
  /// ASP.NET to the markup controls with the same IDs, and ViewState holds the wizard's criterion
  /// flags between requests.
  /// </summary>
  public class frmContentFilters : QualeLio.HelperClasses.CustomPage  {
    #region Private consts

    private const string PAGE_AddRule = "AddRule";
    private const string PAGE_TITLE_Add = "TITLE_Add";
    private const string PAGE_TITLE_Edit = "TITLE_Edit";

    /// <summary>
    /// Resource key for the wildcard checkbox label; SetLinks passes it to PageString.
    /// </summary>
    private const string PAGE_AllowWildcards = "AllowWildcards";

    #endregion


    /// <summary>
    /// Set true by the four-argument AddNode whenever an existing filter pre-checks a node.
    /// LoadTree resets it first and, if it is still false after building, expands the From and
    /// Words categories so an unchecked tree does not open fully collapsed.
    /// </summary>
    public bool ExpandedATree = false;

    #region Form Controls

    /// <summary>
    /// Containers switched by ShowAddForm and HideAddForm: divView and tblView hold the rule list,
    /// while divAdd, tblAdd and cnlAdd hold the wizard.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlGenericControl divView;
    protected EvbeDex.Web.Controls.ButtonBarIcon AddRuleImageButton;
    protected EvbeDex.Web.Controls.ButtonBarEditIcon EditIcon;
    protected EvbeDex.Web.Controls.ButtonBarDeleteIcon DeleteIcon;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divAdd;
    protected EvbeDex.Web.Controls.ButtonBarIcon BackImageButton;
    protected EvbeDex.Web.Controls.ButtonBarIcon NextImageButton;
    protected EvbeDex.Web.Controls.ButtonBarIcon SaveTextImageButton;
    protected System.Web.UI.HtmlControls.HtmlGenericControl cnlAdd;
    protected EvbeDex.Web.Controls.ButtonBarIcon CancelImageButton;
    protected EvbeDex.Web.Controls.ButtonBarIcon btnBack;
    protected System.Web.UI.WebControls.Literal DeleteAllLiteral;
    protected System.Web.UI.HtmlControls.HtmlGenericControl tblView;
    protected EvbeDex.Web.Controls.HyperContextMenu HyperContextMenu1;
    protected System.Web.UI.UpdatePanel UP1;
    /// <summary>
    /// Rule list. Its rows come from the DataTable built in LoadFilters and its columns from
    /// SetLinks; its CheckedRows supply the ids that DeleteIcon_Click removes.
    /// </summary>
    protected EvbeDex.HyperControls.HyperGrid HyperGrid1;
    /// <summary>
    /// Postback target for the arrow images in the NavLinks column, which call __doPostBack with
    /// this control's UniqueID; Page_Load spots that value in __EVENTTARGET and runs
    /// MoveItemInList.
    /// </summary>
    protected System.Web.UI.WebControls.LinkButton MoveItem;
    protected System.Web.UI.HtmlControls.HtmlGenericControl tblAdd;
    /// <summary>
    /// Wizard steps: TablePickFilters holds the criteria tree, TableDetails with TableDetails2 the
    /// per-criterion inputs, and TableAction the actions and summary. The Next and Back handlers
    /// switch which step is visible.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlTable TablePickFilters;
    /// <summary>
    /// Criteria tree. Each checkable child node's Value is the integer of a
    /// ContentFilterFieldType2, which is what FindNodeByValue and ShowHideDetails look up; the
    /// category roots carry no field value.
    /// </summary>
    protected Telerik.WebControls.RadTreeView RadTV;
    protected System.Web.UI.HtmlControls.HtmlTable TableDetails;
    protected System.Web.UI.WebControls.RadioButton GroupTypeAnd;
    protected System.Web.UI.WebControls.RadioButton GroupTypeOr;
    protected System.Web.UI.WebControls.CheckBox AllowWildcards;
    protected System.Web.UI.HtmlControls.HtmlTable TableDetails2;
    /// <summary>
    /// Each criterion has a Detail row and each category a DetailHeader row; ShowHideDetails makes
    /// visible only the rows of checked criteria and the headers of their categories.
    /// </summary>
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailHeaderFrom;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel3;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailFromAddress;
    protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel2;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel8;
    protected System.Web.UI.WebControls.DropDownList ddFromAddress;
    protected System.Web.UI.WebControls.TextBox txtFromAddresses;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailFromDomain;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel19;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel5;
    protected System.Web.UI.WebControls.DropDownList ddFromDomain;
    protected System.Web.UI.WebControls.TextBox txtFromDomains;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailFromTrustedSender;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel62;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailHeaderWords;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel20;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInSubject;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel21;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel6;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInSubject;
    protected System.Web.UI.WebControls.TextBox txtWordsInSubject;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInBody;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel22;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel7;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInBody;
    protected System.Web.UI.WebControls.TextBox txtWordsInBody;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInSubjectOrBody;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel23;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel9;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInSubjectOrBody;
    protected System.Web.UI.WebControls.TextBox txtWordsInSubjectOrBody;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInFrom;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel24;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel10;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInFromAddress;
    protected System.Web.UI.WebControls.TextBox txtWordsInFrom;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInTo;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel4;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel18;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInToAddress;
    protected System.Web.UI.WebControls.TextBox txtWordsInTo;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInHeaders;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel26;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel12;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInHeaders;
    protected System.Web.UI.WebControls.TextBox txtWordsInHeaders;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailWordsInMessage;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel11;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel25;
    protected System.Web.UI.WebControls.DropDownList ddContainsWordsInMessage;
    protected System.Web.UI.WebControls.TextBox txtWordsInMessage;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailHeaderTo;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel28;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailToAddress;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel30;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel14;
    protected System.Web.UI.WebControls.DropDownList ddToAddress;
    protected System.Web.UI.WebControls.TextBox txtToAddress;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailToDomain;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel29;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel15;
    protected System.Web.UI.WebControls.DropDownList ddToDomain;
    protected System.Web.UI.WebControls.TextBox txtToDomain;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailToMe;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel31;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailMyNameInTo;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel32;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailMyNameNotInTo;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel33;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailMyNameInToOrCC;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel34;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailHeaderAtt;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel35;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailAttFilename;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel37;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel16;
    protected System.Web.UI.WebControls.DropDownList ddAttFilename;
    protected System.Web.UI.WebControls.TextBox txtAttFilename;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailAttExtension;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel38;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel17;
    protected System.Web.UI.WebControls.DropDownList ddAttExtension;
    protected System.Web.UI.WebControls.TextBox txtAttExtension;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailAttSize;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel39;
    protected System.Web.UI.WebControls.TextBox txtAttSize;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel13;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailAttHas;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel36;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailHeaderOther;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel40;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailMessageSizeOver;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel45;
    protected System.Web.UI.WebControls.TextBox txtMessageSizeOver;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel58;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailMessageSizeUnder;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel59;
    protected System.Web.UI.WebControls.TextBox txtMessageSizeUnder;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel60;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailDateRange;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel46;
    protected Telerik.WebControls.RadDatePicker calDateRangeStart;
    protected Telerik.WebControls.RadDatePicker calDateRangeStop;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailSendingServerIP;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel47;
    protected System.Web.UI.WebControls.TextBox txtSendingServerIP;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel49;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailSpamWeight;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel48;
    /// <summary>
    /// Spam weight choice. SetLinks fills it with the values low, medium and high; the selected
    /// value is what a SpamWeight filter stores and what LoadFields selects again.
    /// </summary>
    protected System.Web.UI.WebControls.DropDownList lstSpamWeight;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailPriorityHigh;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel41;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailPriorityNormal;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel42;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailPriorityLow;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel43;
    protected System.Web.UI.HtmlControls.HtmlTableRow DetailAutomatedMessage;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel44;
    protected System.Web.UI.HtmlControls.HtmlTable TableAction;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel1;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel51;
    protected System.Web.UI.WebControls.TextBox txtRuleName;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel52;
    protected System.Web.UI.WebControls.Label RuleFriendlyText;
    protected EvbeDex.Web.Controls.GlobalizedLabel Globalizedlabel53;
    protected System.Web.UI.WebControls.CheckBox chkActionDelete;
    protected System.Web.UI.HtmlControls.HtmlTableRow trBounce;
    protected System.Web.UI.WebControls.CheckBox chkActionBounce;
    protected System.Web.UI.HtmlControls.HtmlTableRow MoveRow1;
    protected System.Web.UI.WebControls.CheckBox chkActionMove;
    /// <summary>
    /// User-level folder picker: item text is the translated folder name and item value the folder
    /// Name, which is what the MoveToFolder action stores.
    /// </summary>
    protected System.Web.UI.WebControls.DropDownList FolderList;
    protected System.Web.UI.HtmlControls.HtmlTableRow trMoveToFolder1;
    protected System.Web.UI.WebControls.CheckBox chkMoveToFolder;
    /// <summary>
    /// Domain-level folder target entered as text. LoadTree lists mailbox folders only at user
    /// level, so domain rules use this box and its row instead of FolderList.
    /// </summary>
    protected System.Web.UI.WebControls.TextBox txtMoveToFolder;
    protected System.Web.UI.WebControls.CheckBox chkActionPrefixSubject;
    protected System.Web.UI.WebControls.TextBox txtSubjectPrefix;
    protected System.Web.UI.WebControls.CheckBox chkActionEmbedHeader;
    protected System.Web.UI.WebControls.TextBox txtActionHeader;
    protected System.Web.UI.WebControls.CheckBox chkActionCopy;
    protected System.Web.UI.WebControls.TextBox txtActionCopyAddress;
    /// <summary>
    /// A CheckBox whose Checked state selects the forward action, with txtActionForwardAddress
    /// holding the target; SetLinks gives it the RerouteMessage label.
    /// </summary>
    protected System.Web.UI.WebControls.CheckBox txtActionForward;
    protected System.Web.UI.WebControls.TextBox txtActionForwardAddress;
    #endregion

    /// <summary>
    /// Event handlers are attached before base.OnInit runs. Page_Load is private and runs through
    /// the Load subscription added here. Both date pickers are then passed to RadHelperMail.Setup.
    /// </summary>
    protected override void OnInit(EventArgs e) {
      this.BackImageButton.Click += new System.EventHandler(this.BackImageButton_Click);
      this.NextImageButton.Click += new System.EventHandler(this.NextImageButton_Click);
      this.MoveItem.Click += new System.EventHandler(this.MoveItem_Click);
      this.SaveTextImageButton.Click += new System.EventHandler(this.SaveTextImageButton_Click);
      this.Load += new System.EventHandler(this.Page_Load);
      this.btnBack.Click += new EventHandler(btnBack_Click);
      base.OnInit(e);
      QualeLio.HelperClasses.RadHelperMail.Setup(calDateRangeStart, this);
      QualeLio.HelperClasses.RadHelperMail.Setup(calDateRangeStop, this);
    }
    /// <summary>
    /// Reads a bool from view state, returning false when the key is absent or the stored object is
    /// not a bool, because the failed cast is swallowed. Example: a key never set returns false, so
    /// every VS_ flag starts false on a fresh page.
    /// </summary>
    public bool GetVSBool(string var)
    {
      bool ret = false;
      try
      {
        object o = ViewState[var];
        if (o != null)
        {
          ret = (bool) o;
        }
      }
      catch
      { }
      return ret;
    }
    /// <summary>
    /// Each VS_ property stores one criterion flag in view state under its own name, so the wizard
    /// remembers which criteria were chosen across the Next, Back and Save postbacks.
    /// ShowHideDetails and LoadFields set these flags; LoadCheckState, SetRuleFriendlyText and the
    /// save handler read them.
    /// </summary>
    public bool VS_FromAddress
    {
      get { return GetVSBool("VS_FromAddress"); }
      set { ViewState["VS_FromAddress"] = value; }
    }
    public bool VS_FromDomain
    {
      get { return GetVSBool("VS_FromDomain"); }
      set { ViewState["VS_FromDomain"] = value; }
    }
    public bool VS_FromTrustedSender
    {
      get { return GetVSBool("VS_FromTrustedSender"); }
      set { ViewState["VS_FromTrustedSender"] = value; }
    }
    public bool VS_WordsInSubject
    {
      get { return GetVSBool("VS_WordsInSubject"); }
      set { ViewState["VS_WordsInSubject"] = value; }
    }
    public bool VS_WordsInBody
    {
      get { return GetVSBool("VS_WordsInBody"); }
      set { ViewState["VS_WordsInBody"] = value; }
    }
    public bool VS_WordsInSubjectOrBody
    {
      get { return GetVSBool("VS_WordsInSubjectOrBody"); }
      set { ViewState["VS_WordsInSubjectOrBody"] = value; }
    }
    public bool VS_WordsInFrom
    {
      get { return GetVSBool("VS_WordsInFrom"); }
      set { ViewState["VS_WordsInFrom"] = value; }
    }
    public bool VS_WordsInTo
    {
      get { return GetVSBool("VS_WordsInTo"); }
      set { ViewState["VS_WordsInTo"] = value; }
    }
    public bool VS_WordsInHeaders
    {
      get { return GetVSBool("VS_WordsInHeaders"); }
      set { ViewState["VS_WordsInHeaders"] = value; }
    }
    public bool VS_WordsInMessage
    {
      get { return GetVSBool("VS_WordsInMessage"); }
      set { ViewState["VS_WordsInMessage"] = value; }
    }
    public bool VS_ToAddress
    {
      get { return GetVSBool("VS_ToAddress"); }
      set { ViewState["VS_ToAddress"] = value; }
    }
    public bool VS_ToDomain
    {
      get { return GetVSBool("VS_ToDomain"); }
      set { ViewState["VS_ToDomain"] = value; }
    }
    public bool VS_ToMe
    {
      get { return GetVSBool("VS_ToMe"); }
      set { ViewState["VS_ToMe"] = value; }
    }
    public bool VS_MyNameInTo
    {
      get { return GetVSBool("VS_MyNameInTo"); }
      set { ViewState["VS_MyNameInTo"] = value; }
    }
    public bool VS_MyNameNotInTo
    {
      get { return GetVSBool("VS_MyNameNotInTo"); }
      set { ViewState["VS_MyNameNotInTo"] = value; }
    }
    public bool VS_MyNameInToOrCC
    {
      get { return GetVSBool("VS_MyNameInToOrCC"); }
      set { ViewState["VS_MyNameInToOrCC"] = value; }
    }
    public bool VS_AttHas
    {
      get { return GetVSBool("VS_AttHas"); }
      set { ViewState["VS_AttHas"] = value; }
    }
    public bool VS_AttFilename
    {
      get { return GetVSBool("VS_AttFilename"); }
      set { ViewState["VS_AttFilename"] = value; }
    }
    public bool VS_AttExtension
    {
      get { return GetVSBool("VS_AttExtension"); }
      set { ViewState["VS_AttExtension"] = value; }
    }
    public bool VS_AttSize
    {
      get { return GetVSBool("VS_AttSize"); }
      set { ViewState["VS_AttSize"] = value; }
    }
    public bool VS_PriorityHigh
    {
      get { return GetVSBool("VS_PriorityHigh"); }
      set { ViewState["VS_PriorityHigh"] = value; }
    }
    public bool VS_PriorityNormal
    {
      get { return GetVSBool("VS_PriorityNormal"); }
      set { ViewState["VS_PriorityNormal"] = value; }
    }
    public bool VS_PriorityLow
    {
      get { return GetVSBool("VS_PriorityLow"); }
      set { ViewState["VS_PriorityLow"] = value; }
    }
    public bool VS_AutomatedMessage
    {
      get { return GetVSBool("VS_AutomatedMessage"); }
      set { ViewState["VS_AutomatedMessage"] = value; }
    }
    public bool VS_MessageSizeOver
    {
      get { return GetVSBool("VS_MessageSizeOver"); }
      set { ViewState["VS_MessageSizeOver"] = value; }
    }
    public bool VS_MessageSizeUnder
    {
      get { return GetVSBool("VS_MessageSizeUnder"); }
      set { ViewState["VS_MessageSizeUnder"] = value; }
    }
    public bool VS_DateRange
    {
      get { return GetVSBool("VS_DateRange"); }
      set { ViewState["VS_DateRange"] = value; }
    }
    public bool VS_SendingServerIP
    {
      get { return GetVSBool("VS_SendingServerIP"); }
      set { ViewState["VS_SendingServerIP"] = value; }
    }
    public bool VS_SpamWeight
    {
      get { return GetVSBool("VS_SpamWeight"); }
      set { ViewState["VS_SpamWeight"] = value; }
    }
    /// <summary>
    /// True when the page works on the domain's rules instead of the user's. Page_Load sets it only
    /// on the first request, from level=domain in the query string; later postbacks keep it from
    /// view state, and each load or save branches on it.
    /// </summary>
    public bool VS_DomainLevel
    {
      get { return GetVSBool("VS_DomainLevel"); }
      set { ViewState["VS_DomainLevel"] = value; }
    }
    /// <summary>
    /// Handles the up/down arrow postbacks. The event argument has the form level,direction,id, for
    /// example True,moveup,5. The first IndexOf gives isDomain = True and the next split gives move
    /// = moveup. The rest, starting at offset 4+6+2 = 12, gives tmpID = 5. The level is taken from
    /// the posted argument rather than from VS_DomainLevel.
    /// </summary>
    private void MoveItemInList() {
      string arg = Request.Form["__EVENTARGUMENT"];
      string isDomain = arg.Substring(0, arg.IndexOf(","));
      string move = arg.Substring(isDomain.Length + 1, arg.Length - (isDomain.Length + 1));
      move = move.Substring(0, move.IndexOf(","));
      string tmpID = arg.Substring(move.Length + isDomain.Length + 2, arg.Length - (move.Length + isDomain.Length + 2));
      // Errors raised inside this block are swallowed, leaving the stored order and the grid as
      // they were.
      try {
        ContentFilterGroup[] filters = null;
        if (isDomain.ToUpper() == "TRUE") {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
        } else {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }
        ContentFilterGroup g = null;
        ArrayList newFilters = new ArrayList(filters.Length);
        int movePos = 0;
        int pivot = 0;
        // Each case rebuilds the list without the moved group and then reinserts it. Ids are
        // compared as strings with the posted id.
        switch (move) {
          case "movetop":
            foreach (ContentFilterGroup g2 in filters) {
              if (g2.id.ToString() != tmpID) {
                newFilters.Add(g2);
              } else {
                g = g2;
              }
            }
            newFilters.Insert(0, g);
            break;
          case "movebottom":
            foreach (ContentFilterGroup g2 in filters) {
              if (g2.id.ToString() != tmpID) {
                newFilters.Add(g2);
              } else {
                g = g2;
              }
            }
            newFilters.Add(g);
            break;
          // pivot tracks the moved group's original index, so movePos is the slot above it.
          // Example: moving C in [A,B,C] leaves [A,B], and inserting at 1 gives [A,C,B]. Moving A
          // gives -1, which is clamped to 0, so the order is unchanged.
          case "moveup":
            pivot = 0;
            foreach (ContentFilterGroup g2 in filters) {
              if (g2.id.ToString() != tmpID) {
                newFilters.Add(g2);
              } else {
                g = g2;
                movePos = pivot - 1;
              }
              pivot++;
            }
            if (movePos < 0) movePos = 0;
            newFilters.Insert(movePos, g);
            break;
          // movePos is one past the original index. Example: moving A in [A,B,C] leaves [B,C], and
          // inserting at 1 gives [B,A,C]. Moving C gives movePos 3, which is not below the count
          // 2, so C is appended and the order is unchanged.
          case "movedown":
            pivot = 0;
            foreach (ContentFilterGroup g2 in filters) {
              if (g2.id.ToString() != tmpID) {
                newFilters.Add(g2);
              } else {
                g = g2;
                movePos = pivot + 1;
              }
              pivot++;
            }
            if (movePos >= newFilters.Count) {
              newFilters.Add(g);
            } else {
              newFilters.Insert(movePos, g);
            }
            break;
        }

        // The reordered array replaces the stored list. Columns and rows are then rebuilt here,
        // because on a postback Page_Load skips its own SetLinks and LoadFilters calls.
        if (isDomain.ToUpper() == "TRUE") {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        } else {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        }

        SetLinks();
        LoadFilters();
      } catch {
      }
    }
    /// <summary>
    /// Runs on every request. The title, the back button, date defaults, the context menu and the
    /// move postback are handled each time; first-request work follows in the IsPostBack blocks.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e) {
      this.Title = this.GlobalString("@ContentFiltering");
      // While impersonating, the title shows the domain, and the back link to the domain list
      // appears when the add value is missing or equals false.
      if (Global.IsImpersonating) {
        this.Title = this.GlobalString("@ContentFiltering") + " [" + Global.CurrentUser.domain + "]";
        if (Request.QueryString["add"] == null || Request.QueryString["add"] == "false") {
          btnBack.Visible = true;
        }
      }
      // Defaults are applied only to empty pickers, so a date posted back by the user is kept. The
      // stop date defaults to one hour after the user's local time. On an edit, LoadFields runs
      // later and overwrites these defaults.
      if (!calDateRangeStart.SelectedDate.HasValue)
      {
        calDateRangeStart.SelectedDate = HelperClasses.UserInformation.GetUsersLocalTime();
      }
      if (!calDateRangeStop.SelectedDate.HasValue)
      {
        calDateRangeStop.SelectedDate = HelperClasses.UserInformation.GetUsersLocalTime().AddHours(1);
      }

      HyperContextMenu1.CreateMenu(this.HyperGrid1, null, new object[] {this.EditIcon, this.DeleteIcon});

      // The arrow images post back with MoveItem as the event target, so the move is performed
      // here, before the first-request block, rather than in MoveItem_Click.
      if (this.Request.Form["__EVENTTARGET"] == this.MoveItem.UniqueID) {
        MoveItemInList();
      }
      RadHelper.Setup(RadTV, this);
      #region Setup Page
      if (!this.IsPostBack) {
        // deleteall wipes the whole list only when the tok query value equals what GetDeleteToken
        // returns for this page. It runs before VS_DomainLevel is assigned just below, which is
        // why DeleteAll also checks the level query value itself.
        if (Request.QueryString["deleteall"] != null && Request.QueryString["tok"] == GetDeleteToken("frmContentFilters")) {
          DeleteAll();
        }
        VS_DomainLevel = Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain";
      }
      #endregion
      #region Setup Content

      // First-request content. SetLinks defines the grid columns before LoadFilters binds the
      // rows. HideAddForm shows the list, and AddIfRequested or EditIfRequested then switch to the
      // wizard when the query asks for it.
      if (!this.IsPostBack) {
        SetLinks();
        LoadFilters();
        HideAddForm();
        AddIfRequested();
        EditIfRequested();
        DeleteIfRequested();
      }

      #endregion
    }

    protected void btnBack_Click(object sender, EventArgs e)
    {
      // Returns to the domain list under the application's virtual path; this button is made
      // visible only while impersonating.
      Response.Redirect(WebPath.VirtualAppPath + "SystemAdmin/frmDomains.aspx");
    }

    #region My Methods

    /// <summary>
    /// Builds the grid rows from the stored groups at the current level. Every column is an untyped
    /// string column. The grid keeps the array's order, which is the order the move arrows change.
    /// </summary>
    public void LoadFilters() {
      ContentFilterGroup[] groups = null;
      if (VS_DomainLevel) {
        groups = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
      } else {
        groups = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
      }

      DataTable tbl = new DataTable();
      tbl.Columns.Add("id");
      tbl.Columns.Add("Rule");
      tbl.Columns.Add("Action");
      tbl.Columns.Add("EditURL");
      tbl.Columns.Add("NavLinks");

      foreach (ContentFilterGroup group in groups) {
        string q = "";
        if (VS_DomainLevel) {
          q = "level=domain&";
        }
        DataRow r = tbl.NewRow();
        r["id"] = group.id.ToString();
        r["Rule"] = group.title;
        // A group with exactly one action shows that action's resource text, looked up as act plus
        // the enum name, for example actDelete. Zero actions and several actions both show
        // MultipleActions.
        if (group.actions.Length == 1) {
          r["Action"] = PageString("act" + group.actions[0].type.ToString());
        } else {
          r["Action"] = PageString("MultipleActions");
        }
        r["EditURL"] = "frmContentFilters.aspx?" + q + "edit=" + group.id.ToString();
        // The arrow links post True or False as the first part of the argument, which
        // MoveItemInList compares upper-cased with TRUE. In the format string, {0} is the group
        // id, {1} and {2} are the localized up and down tooltips, and {3} is the skin path for the
        // images.
        string isDomain = ((VS_DomainLevel ? bool.TrueString : bool.FalseString));
        r["NavLinks"] = string.Format("<img alt='{1}' onclick=\"__doPostBack('" + this.MoveItem.UniqueID + "','" + isDomain + ",moveup,{0}')\" src='{3}Images/Misc/Up.gif' align=absmiddle border=0> <img alt='{2}' onclick=\"__doPostBack('" + this.MoveItem.UniqueID + "','" + isDomain + ",movedown,{0}')\" src='{3}Images/Misc/Down.gif' align=absmiddle border=0> ", group.id.ToString(), this.PageString("up"), this.PageString("down"),this.SkinPath);
        tbl.Rows.Add(r);
      }

      this.HyperGrid1.DataSource = tbl;
      this.HyperGrid1.DataBind();
    }
    /// <summary>
    /// Sets up page text, grid columns and level-dependent links. It runs on the first request and
    /// again after each change on a postback, so it clears the grid columns before adding them.
    /// Dropdown items are added only on the first request, and view state keeps them afterwards.
    /// </summary>
    public void SetLinks() {
      // The bounce action row is hidden when the global mail settings disable content-filter
      // bounces.
      if (HelperClasses.RemoteWrapper.GetGlobalMailSettings(Global.CurrentUser).cfBounceRestrictionLevel == ContentFilterBounceRestrictionLevel.Disabled) {
        trBounce.Visible = false;
      }
      string levelStr = string.Empty;
      // The level value is escaped before it is placed into the delete-all and edit URLs, so it is
      // carried through as a single query value.
      if (Request.QueryString["level"] != null) {
        levelStr = "&level=" + Uri.EscapeDataString(Request.QueryString["level"]);
      }
      // Emits the DeleteAllConfirm script. After the browser confirmation, it navigates to
      // deleteall=true with the current delete token, which Page_Load checks before calling
      // DeleteAll.
      this.DeleteAllLiteral.Text = "<script language=\"javascript\">function DeleteAllConfirm(){if (confirm('" + this.PageString("DeleteWarning") + "')) { location.href = 'frmContentFilters.aspx?deleteall=true&tok=" + GetDeleteToken("frmContentFilters") + levelStr + "'; }}</script>";
      AllowWildcards.Text = PageString(PAGE_AllowWildcards);
      ShowGridFooter = true;
      HyperGrid1.Columns.Clear();
      // The URL column fills {0} with the row id to open the edit wizard, and the same column
      // handles double clicks. The checkbox column keyed on id feeds HyperGrid1.CheckedRows.
      HGUrlColumn hgc = new HGUrlColumn("id", WebPath.VirtualAppPath + "Main/frmContentFilters.aspx?edit={0}" + levelStr);
      HyperGrid1.Columns.Add(hgc);
      HyperGrid1.DoubleClickUrlColumn = hgc;
      HyperGrid1.Columns.Add(new HGCheckBoxColumn("id"));
      HyperGrid1.Columns.Add(new HGDataColumn("NavLinks", this.GlobalString("@Move")));
      HyperGrid1.Columns.Add(new HGDataColumn("Rule", this.GlobalString("@RuleName")));
      HyperGrid1.Columns.Add(new HGDataColumn("Action", this.GlobalString("@Action")));

      this.GroupTypeAnd.Text = this.PageString("FilterTypeAnd");
      this.GroupTypeOr.Text = this.PageString("FilterTypeOr");

      chkActionDelete.Text = this.PageString("DeleteMessage");
      chkActionBounce.Text = this.PageString("BounceMessage");
      chkActionMove.Text = this.PageString("MoveToFolder");
      chkActionPrefixSubject.Text = this.PageString("PrefixSubject");
      chkActionEmbedHeader.Text = this.GlobalString("@AddHeader");
      chkMoveToFolder.Text = this.PageString("MoveToFolder");
      txtActionForward.Text = PageString("RerouteMessage");
      chkActionCopy.Text = PageString("CopyMessage");

      // Domain rules add level=domain to the add and cancel links and use the typed folder row;
      // user rules use the folder dropdown row instead.
      if (VS_DomainLevel) {
        this.AddRuleImageButton.NavigateURL = "frmContentFilters.aspx?level=domain&add=true";
        CancelImageButton.NavigateURL = "frmContentFilters.aspx?level=domain";
        MoveRow1.Visible = false;
        trMoveToFolder1.Visible = true;
      } else {
        this.AddRuleImageButton.NavigateURL = "frmContentFilters.aspx?add=true";
        CancelImageButton.NavigateURL = "frmContentFilters.aspx";
        MoveRow1.Visible = true;
        trMoveToFolder1.Visible = false;
      }      

      if (!IsPostBack) {
        lstSpamWeight.Items.Add(new ListItem(PageString("spamlow"), "low"));
        lstSpamWeight.Items.Add(new ListItem(PageString("spammedium"), "medium"));
        lstSpamWeight.Items.Add(new ListItem(GlobalString("@High"), "high"));

        CriteriaDropdown_Setup(ddFromAddress, "Matches");
        CriteriaDropdown_Setup(ddFromDomain, "Matches");
        CriteriaDropdown_Setup(ddContainsWordsInBody, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInFromAddress, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInHeaders, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInMessage, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInSubject, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInSubjectOrBody, "Contains");
        CriteriaDropdown_Setup(ddContainsWordsInToAddress, "Contains");
        CriteriaDropdown_Setup(ddToAddress, "Matches");
        CriteriaDropdown_Setup(ddToDomain, "Matches");
        CriteriaDropdown_Setup(ddAttFilename, "Matches");
        CriteriaDropdown_Setup(ddAttExtension, "Matches");
      }
    }

    /// <summary>
    /// Fills a yes/no criterion dropdown: index 0 gets the Yes text and index 1 the No text for the
    /// given key, so Matches gives YesMatches and NoMatches. The save handler sets ApplyLogicalNot
    /// when index 1 is chosen. Items are cleared first so that repeated setup does not duplicate
    /// them.
    /// </summary>
    private void CriteriaDropdown_Setup(DropDownList ddl, string pageString)
    {
      ddl.Items.Clear();
      ddl.Items.Add(new ListItem(PageString("Yes" + pageString), "0"));
      ddl.Items.Add(new ListItem(PageString("No" + pageString), "1"));
    }
    /// <summary>
    /// Inverse of the save mapping: a filter with ApplyLogicalNot selects index 1 (No); any other
    /// filter selects index 0 (Yes).
    /// </summary>
    private void CriteriaDropdown_SetValue(DropDownList ddl, ContentFilter2 filter)
    {
      if (filter.ApplyLogicalNot)
      {
        ddl.SelectedIndex = 1;
      }
      else {
        ddl.SelectedIndex = 0;
      }
    }

    /// <summary>
    /// With no parent, adds a non-checkable category root with the folder image directly to the
    /// tree. Otherwise, adds a checkable child under the parent. Nodes from this overload get no
    /// Value.
    /// </summary>
    public RadTreeNode AddNode(RadTreeNode parentNode, string text) {
      RadTreeNode node = new RadTreeNode();
      node.Text = text;
      if (parentNode != null) {
        node.Checkable = true;
        parentNode.Nodes.Add(node);
      } else {
        node.Checkable = false;
        node.ImageUrl = "folders.gif";
        RadTV.Nodes.Add(node);
      }
      return node;
    }

    /// <summary>
    /// Works like the two-argument overload, but also stores the field type's integer in Value. For
    /// a child, it checks the node when the group already has a filter on that field, expanding its
    /// category and setting ExpandedATree. Example: a group with a WordsInBody filter gives a
    /// checked Body text node under an expanded Words category.
    /// </summary>
    public RadTreeNode AddNode(RadTreeNode parentNode, string text, ContentFilterFieldType2 filterType, ContentFilterGroup group) {
      RadTreeNode node = new RadTreeNode();
      node.Text = text;
      node.Value = ((int) filterType).ToString();
      if (parentNode != null) {
        node.Checkable = true;
        for (int i = 0; i < group.filters.Length; i++) {
          if (group.filters[i].field == filterType) {
            node.Checked = true;
            parentNode.Expanded = true;
            ExpandedATree = true;
            break;
          }
        }
        parentNode.Nodes.Add(node);
      } else {
        node.Checkable = false;
        node.ImageUrl = "folders.gif";
        RadTV.Nodes.Add(node);
      }
      return node;
    }


    /// <summary>
    /// Builds the five criteria categories with their field nodes, pre-checked from the group. It
    /// adds nodes without clearing, so callers build the tree once per request; LoadCheckState
    /// rebuilds only when the tree is empty. n and n2 keep the first two roots for the default
    /// expansion.
    /// </summary>
    public void LoadTree(ContentFilterGroup group) {
      ExpandedATree = false;
      RadTV.Visible = true;
      RadTV.CheckBoxes = true;
      RadTreeNode n, n2;
      RadTreeNode rt = AddNode(null, GlobalString("@FromAddress"));
      n = rt;
      AddNode(rt, PageString("FromSpecificAddresses"), ContentFilterFieldType2.FromAddress, group);
      AddNode(rt, PageString("FromSpecificDomains"), ContentFilterFieldType2.FromDomain, group);
      AddNode(rt, PageString("FromTrustedSender"), ContentFilterFieldType2.FromTrustedSender, group);

      rt = AddNode(null, PageString("ContainsWordsOrPhrases"));
      n2 = rt;
      AddNode(rt, GlobalString("@Subject"), ContentFilterFieldType2.WordsInSubject, group);
      AddNode(rt, PageString("BodyText"), ContentFilterFieldType2.WordsInBody, group);
      AddNode(rt, PageString("SubjectOrBodyText"), ContentFilterFieldType2.WordsInSubjectOrBody, group);
      AddNode(rt, GlobalString("@FromAddress"), ContentFilterFieldType2.WordsInFrom, group);
      AddNode(rt, GlobalString("@ToAddress"), ContentFilterFieldType2.WordsInTo, group);
      AddNode(rt, PageString("EmailHeaders"), ContentFilterFieldType2.WordsInHeaders, group);
      AddNode(rt, PageString("AnywhereInMessage"), ContentFilterFieldType2.WordsInMessage, group);

      rt = AddNode(null, GlobalString("@ToAddress"));
      AddNode(rt, PageString("ToSpecificAddresses"), ContentFilterFieldType2.ToAddress, group);
      AddNode(rt, PageString("ToSpecificDomains"), ContentFilterFieldType2.ToDomain, group);
      AddNode(rt, PageString("OnlyToMe"), ContentFilterFieldType2.ToMe, group);
      AddNode(rt, PageString("MyAddressInToField"), ContentFilterFieldType2.MyNameInTo, group);
      AddNode(rt, PageString("MyAddressNotInToField"), ContentFilterFieldType2.MyNameNotInTo, group);
      AddNode(rt, PageString("MyAddressInToOrCCField"), ContentFilterFieldType2.MyNameInToOrCC, group);

      rt = AddNode(null, GlobalString("@Attachments"));
      AddNode(rt, PageString("HasAnyAttachment"), ContentFilterFieldType2.AttHas, group);
      AddNode(rt, PageString("SpecificFilenames"), ContentFilterFieldType2.AttFilename, group);
      AddNode(rt, PageString("SpecificExtensions"), ContentFilterFieldType2.AttExtension, group);
      AddNode(rt, PageString("OverSpecificSize"), ContentFilterFieldType2.AttSize, group);

      rt = AddNode(null, PageString("Other"));
      AddNode(rt, PageString("MessageOverSize"), ContentFilterFieldType2.MessageSizeOver, group);
      AddNode(rt, PageString("MessageUnderSize"), ContentFilterFieldType2.MessageSizeUnder, group);
      AddNode(rt, PageString("ReceivedInDateRange"), ContentFilterFieldType2.DateRange, group);
      AddNode(rt, PageString("SentThroughSpecificServer"), ContentFilterFieldType2.SendingServerIP, group);
      AddNode(rt, PageString("SpamWeight"), ContentFilterFieldType2.SpamWeight, group);

      AddNode(rt, PageString("HighPriority"), ContentFilterFieldType2.PriorityHigh, group);
      AddNode(rt, PageString("NormalPriority"), ContentFilterFieldType2.PriorityNormal, group);
      AddNode(rt, PageString("LowPriority"), ContentFilterFieldType2.PriorityLow, group);
      AddNode(rt, PageString("AutomatedMessage"), ContentFilterFieldType2.AutomatedMessage, group);

      if (!ExpandedATree) {
        n.Expanded = true;
        n2.Expanded = true;
      }
      // Only user-level rules list mailbox folders. The list is cleared first so that loading
      // twice does not repeat entries.
      if(!VS_DomainLevel)
      {
          EvbeDex.ZallaLio.Remoting.Folder[] folders = HelperClasses.RemoteWrapper.ListFolders(Global.CurrentUser, Global.CurrentUser.EmailAddress);
          FolderList.Items.Clear();
          foreach(Folder fold in folders)
          {
              FolderList.Items.Add(new ListItem(fold.TranslatedName, fold.Name));
          }
      }
    }
    
    /// <summary>
    /// Turns stored search arguments back into text-box lines: each is trimmed, empty ones are
    /// dropped and the rest are joined with CRLF. Example: {" a ", "", "b"} gives a, CRLF, b.
    /// StripValues reverses this on save.
    /// </summary>
    public string CombineStringArray(string[] vals) {
      StringBuilder str = new StringBuilder();
      foreach (string s in vals) {
        string trimmedString = s.Trim();
        if (trimmedString.Length > 0) {
          if (str.Length > 0) {
            str.Append("\r\n");
          }
          str.Append(trimmedString);
        }
      }
      return str.ToString();
    }

    /// <summary>
    /// Copies a stored group into the wizard: criterion flags, detail inputs, yes/no dropdowns,
    /// action checkboxes and match type. Flags are reset to false first, then each filter in the
    /// group turns its field's flag on, so that LoadCheckState and the save handler see the group's
    /// criteria.
    /// </summary>
    public void LoadFields(ContentFilterGroup group) {
      int intVal = 0;
      VS_FromAddress = false;
      VS_FromDomain = false;
      VS_WordsInSubject = false;
      VS_WordsInBody = false;
      VS_WordsInSubjectOrBody = false;
      VS_WordsInFrom = false;
      VS_WordsInTo = false;
      VS_WordsInHeaders = false;
      VS_WordsInMessage = false;
      VS_ToAddress = false;
      VS_ToDomain = false;
      VS_ToMe = false;
      VS_MyNameInTo = false;
      VS_MyNameNotInTo = false;
      VS_MyNameInToOrCC = false;
      VS_AttHas = false;
      VS_AttFilename = false;
      VS_AttExtension = false;
      VS_AttSize = false;
      VS_PriorityHigh = false;
      VS_PriorityNormal = false;
      VS_PriorityLow = false;
      VS_AutomatedMessage = false;
      VS_MessageSizeOver = false;
      VS_MessageSizeUnder = false;
      VS_DateRange = false;
      VS_SendingServerIP = false;
      VS_SpamWeight = false;

      AllowWildcards.Checked = false;
      // The single wildcard checkbox is ticked when any filter has wildcard set, matching the save
      // handler, which writes one wildcard value to all filters.
      foreach (ContentFilter2 filter in group.filters) {
        if (filter.wildcard) AllowWildcards.Checked = true;
        switch (filter.field) {
          case ContentFilterFieldType2.FromAddress:
            txtFromAddresses.Text = CombineStringArray(filter.searchArguments);
            VS_FromAddress = true;
            CriteriaDropdown_SetValue(ddFromAddress, filter);
            break;
          case ContentFilterFieldType2.FromDomain:
            txtFromDomains.Text = CombineStringArray(filter.searchArguments);
            VS_FromDomain = true;
            CriteriaDropdown_SetValue(ddFromDomain, filter);
            break;
          case ContentFilterFieldType2.FromTrustedSender:
            VS_FromTrustedSender = true;
            break;
          case ContentFilterFieldType2.WordsInSubject:
            txtWordsInSubject.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInSubject = true;
            CriteriaDropdown_SetValue(ddContainsWordsInSubject, filter);
            break;
          case ContentFilterFieldType2.WordsInBody:
            txtWordsInBody.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInBody = true;
            CriteriaDropdown_SetValue(ddContainsWordsInBody, filter);
            break;
          case ContentFilterFieldType2.WordsInSubjectOrBody:
            txtWordsInSubjectOrBody.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInSubjectOrBody = true;
            CriteriaDropdown_SetValue(ddContainsWordsInSubjectOrBody, filter);
            break;
          case ContentFilterFieldType2.WordsInFrom:
            txtWordsInFrom.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInFrom = true;
            CriteriaDropdown_SetValue(ddContainsWordsInFromAddress, filter);
            break;
          case ContentFilterFieldType2.WordsInTo:
            txtWordsInTo.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInTo = true;
            CriteriaDropdown_SetValue(ddContainsWordsInToAddress, filter);
            break;
          case ContentFilterFieldType2.WordsInHeaders:
            txtWordsInHeaders.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInHeaders = true;
            CriteriaDropdown_SetValue(ddContainsWordsInHeaders, filter);
            break;
          case ContentFilterFieldType2.WordsInMessage:
            txtWordsInMessage.Text = CombineStringArray(filter.searchArguments);
            VS_WordsInMessage = true;
            CriteriaDropdown_SetValue(ddContainsWordsInMessage, filter);
            break;
          case ContentFilterFieldType2.ToAddress:
            txtToAddress.Text = CombineStringArray(filter.searchArguments);
            VS_ToAddress = true;
            CriteriaDropdown_SetValue(ddToAddress, filter);
            break;
          case ContentFilterFieldType2.ToDomain:
            txtToDomain.Text = CombineStringArray(filter.searchArguments);
            VS_ToDomain = true;
            CriteriaDropdown_SetValue(ddToDomain, filter);
            break;
          case ContentFilterFieldType2.ToMe:
            VS_ToMe = true;
            break;
          case ContentFilterFieldType2.MyNameInTo:
            VS_MyNameInTo = true;
            break;
          case ContentFilterFieldType2.MyNameNotInTo:
            VS_MyNameNotInTo = true;
            break;
          case ContentFilterFieldType2.MyNameInToOrCC:
            VS_MyNameInToOrCC = true;
            break;
          case ContentFilterFieldType2.AttHas:
            VS_AttHas = true;
            break;
          case ContentFilterFieldType2.AttFilename:
            txtAttFilename.Text = CombineStringArray(filter.searchArguments);
            VS_AttFilename = true;
            CriteriaDropdown_SetValue(ddAttFilename, filter);
            break;
          case ContentFilterFieldType2.AttExtension:
            txtAttExtension.Text = CombineStringArray(filter.searchArguments);
            VS_AttExtension = true;
            CriteriaDropdown_SetValue(ddAttExtension, filter);
            break;
          // Sizes are stored in bytes and shown in kilobytes using integer division: 2048000 gives
          // 2000. When there is not exactly one argument, or the argument is not a number, the
          // value is 0 and the text box is left as it was; the flag is still set.
          case ContentFilterFieldType2.AttSize:
            int attSize = 0;
            try {
              if (filter.searchArguments.Length == 1) {
                attSize = Convert.ToInt32(filter.searchArguments[0]) / 1024;
              }
            } catch {
              attSize = 0;
            }
            if (attSize > 0) {
              txtAttSize.Text = attSize.ToString();
            }
            VS_AttSize = true;
            break;
          case ContentFilterFieldType2.PriorityHigh:
            VS_PriorityHigh = true;
            break;
          case ContentFilterFieldType2.PriorityNormal:
            VS_PriorityNormal = true;
            break;
          case ContentFilterFieldType2.PriorityLow:
            VS_PriorityLow = true;
            break;
          case ContentFilterFieldType2.AutomatedMessage:
            VS_AutomatedMessage = true;
            break;
          case ContentFilterFieldType2.MessageSizeOver:
            try {
              if (filter.searchArguments.Length == 1) {
                intVal = Convert.ToInt32(filter.searchArguments[0]) / 1024;
              }
            } catch {
              intVal = 0;
            }
            if (intVal > 0) {
              txtMessageSizeOver.Text = intVal.ToString();
            }
            VS_MessageSizeOver = true;
            break;
          // The under-size value is shown as stored, without division, matching the save handler,
          // which stores the typed number unchanged.
          case ContentFilterFieldType2.MessageSizeUnder:
            try {
              if (filter.searchArguments.Length == 1) {
                intVal = Convert.ToInt32(filter.searchArguments[0]);
              }
            } catch {
              intVal = 0;
            }
            if (intVal > 0) {
              txtMessageSizeUnder.Text = intVal.ToString();
            }
            VS_MessageSizeUnder = true;
            break;
          // Both dates are parsed with the invariant culture, the same culture the save handler
          // uses when it writes them in the d format.
          case ContentFilterFieldType2.DateRange:
            calDateRangeStart.SelectedDate = DateTime.Parse(filter.searchArguments[0],
                                                            CultureInfo.InvariantCulture);
            calDateRangeStop.SelectedDate = DateTime.Parse(filter.searchArguments[1],
                                                           CultureInfo.InvariantCulture);
            VS_DateRange = true;
            break;
          case ContentFilterFieldType2.SendingServerIP:
            txtSendingServerIP.Text = CombineStringArray(filter.searchArguments);
            VS_SendingServerIP = true;
            break;
          // If setting SelectedValue throws, the catch leaves the flag false, so the spam weight
          // criterion is not re-checked in the tree.
          case ContentFilterFieldType2.SpamWeight:
            try {
              lstSpamWeight.SelectedValue = CombineStringArray(filter.searchArguments);
              VS_SpamWeight = true;
            } catch {
            }
            break;
        }
      }
      // The listed action checkboxes are cleared before the group's actions tick them again.
      chkActionDelete.Checked = false;
      chkActionBounce.Checked = false;
      chkActionMove.Checked = false;
      chkActionPrefixSubject.Checked = false;
      chkActionEmbedHeader.Checked = false;
      txtActionForward.Checked = false;
      foreach (ContentFilterAction2 action in group.actions) {
        switch (action.type) {
          case ContentFilterActionType.AddHeader:
            chkActionEmbedHeader.Checked = true;
            txtActionHeader.Text = action.argument;
            break;
          case ContentFilterActionType.Bounce:
            chkActionBounce.Checked = true;
            break;
          case ContentFilterActionType.Delete:
            chkActionDelete.Checked = true;
            break;
          case ContentFilterActionType.Forward:
            txtActionForward.Checked = true;
            txtActionForwardAddress.Text = action.argument;
            break;
          // Domain rules show the folder as typed text. User rules select it in the folder
          // dropdown; if the stored name is not among the listed folders, the failed selection
          // adds the name as its own item, so the saved target is kept.
          case ContentFilterActionType.MoveToFolder:
            if (VS_DomainLevel) {
                chkMoveToFolder.Checked = true;
                txtMoveToFolder.Text = action.argument;  
            }
            else
            {
                chkActionMove.Checked = true;
                try
                {
                    FolderList.SelectedValue = action.argument;
                }
                catch
                {
                    FolderList.Items.Add(new ListItem(action.argument, action.argument));
                    FolderList.SelectedValue = action.argument;
                }
            }
            break;
          case ContentFilterActionType.PrefixSubject:
            chkActionPrefixSubject.Checked = true;
            txtSubjectPrefix.Text = action.argument;
            break;
          case ContentFilterActionType.CopyToAddress:
            chkActionCopy.Checked = true;
            txtActionCopyAddress.Text = action.argument;
            break;
        }
      }
      txtRuleName.Text = group.title;
      switch (group.matchType) {
        case ContentFilterGroupMatchType.And:
          GroupTypeAnd.Checked = true;
          break;
        case ContentFilterGroupMatchType.Or:
          GroupTypeOr.Checked = true;
          break;
      }
    }
    /// <summary>
    /// Looks up the node whose Value is the field's integer, checks it and expands its category.
    /// The tree must already be built, which LoadCheckState ensures before calling this.
    /// </summary>
    public void SetTreeChecked(ContentFilterFieldType2 field) {
      RadTreeNode node = RadTV.FindNodeByValue(((int) field).ToString());
      node.Checked = true;
      if (node.Parent != null) {
        node.Parent.Expanded = true;
      }
    }
    /// <summary>
    /// Reports whether the node for the field is checked, found by Value in the same way as in
    /// SetTreeChecked.
    /// </summary>
    public bool IsTreeChecked(ContentFilterFieldType2 field) {
      RadTreeNode node = RadTV.FindNodeByValue(((int) field).ToString());
      return node.Checked;
    }

    /// <summary>
    /// Re-applies the view-state flags to the tree, for the edit wizard and when Back returns to
    /// the criteria step. If there are no nodes, it first builds an unchecked tree. It only checks
    /// nodes and never unchecks them.
    /// </summary>
    public void LoadCheckState() {
      if (RadTV.Nodes.Count == 0) {
        LoadTree(new ContentFilterGroup(0, "", ContentFilterGroupMatchType.And));
      }
      if (VS_FromAddress) { SetTreeChecked(ContentFilterFieldType2.FromAddress); }
      if (VS_FromDomain) { SetTreeChecked(ContentFilterFieldType2.FromDomain); }
      if (VS_FromTrustedSender) { SetTreeChecked(ContentFilterFieldType2.FromTrustedSender); }
      if (VS_WordsInSubject) { SetTreeChecked(ContentFilterFieldType2.WordsInSubject); }
      if (VS_WordsInBody) { SetTreeChecked(ContentFilterFieldType2.WordsInBody); }
      if (VS_WordsInSubjectOrBody) { SetTreeChecked(ContentFilterFieldType2.WordsInSubjectOrBody); }
      if (VS_WordsInFrom) { SetTreeChecked(ContentFilterFieldType2.WordsInFrom); }
      if (VS_WordsInTo) { SetTreeChecked(ContentFilterFieldType2.WordsInTo); }
      if (VS_WordsInHeaders) { SetTreeChecked(ContentFilterFieldType2.WordsInHeaders); }
      if (VS_WordsInMessage) { SetTreeChecked(ContentFilterFieldType2.WordsInMessage); }
      if (VS_ToAddress) { SetTreeChecked(ContentFilterFieldType2.ToAddress); }
      if (VS_ToDomain) { SetTreeChecked(ContentFilterFieldType2.ToDomain); }
      if (VS_ToMe) { SetTreeChecked(ContentFilterFieldType2.ToMe); }
      if (VS_MyNameInTo) { SetTreeChecked(ContentFilterFieldType2.MyNameInTo); }
      if (VS_MyNameNotInTo) { SetTreeChecked(ContentFilterFieldType2.MyNameNotInTo); }
      if (VS_MyNameInToOrCC) { SetTreeChecked(ContentFilterFieldType2.MyNameInToOrCC); }
      if (VS_AttHas) { SetTreeChecked(ContentFilterFieldType2.AttHas); }
      if (VS_AttFilename) { SetTreeChecked(ContentFilterFieldType2.AttFilename); }
      if (VS_AttExtension) { SetTreeChecked(ContentFilterFieldType2.AttExtension); }
      if (VS_AttSize) { SetTreeChecked(ContentFilterFieldType2.AttSize); }
      if (VS_PriorityHigh) { SetTreeChecked(ContentFilterFieldType2.PriorityHigh); }
      if (VS_PriorityNormal) { SetTreeChecked(ContentFilterFieldType2.PriorityNormal); }
      if (VS_PriorityLow) { SetTreeChecked(ContentFilterFieldType2.PriorityLow); }
      if (VS_AutomatedMessage) { SetTreeChecked(ContentFilterFieldType2.AutomatedMessage); }
      if (VS_MessageSizeOver) { SetTreeChecked(ContentFilterFieldType2.MessageSizeOver); }
      if (VS_MessageSizeUnder) { SetTreeChecked(ContentFilterFieldType2.MessageSizeUnder); }
      if (VS_DateRange) { SetTreeChecked(ContentFilterFieldType2.DateRange); }
      if (VS_SendingServerIP) { SetTreeChecked(ContentFilterFieldType2.SendingServerIP); }
      if (VS_SpamWeight) { SetTreeChecked(ContentFilterFieldType2.SpamWeight); }
    }
    /// <summary>
    /// Used by Next on the criteria step. Returns true as soon as any of the 29 criterion nodes is
    /// found checked.
    /// </summary>
    private bool IsANodeChecked() {
      if (IsTreeChecked(ContentFilterFieldType2.FromAddress)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.FromDomain)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.FromTrustedSender)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInSubject)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInBody)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInSubjectOrBody)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInFrom)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInTo)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInHeaders)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.WordsInMessage)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.ToAddress)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.ToDomain)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.ToMe)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.MyNameInTo)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.MyNameNotInTo)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.MyNameInToOrCC)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.AttHas)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.AttFilename)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.AttExtension)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.AttSize)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.PriorityHigh)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.PriorityNormal)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.PriorityLow)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.AutomatedMessage)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.MessageSizeOver)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.MessageSizeUnder)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.DateRange)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.SendingServerIP)) return true;
      if (IsTreeChecked(ContentFilterFieldType2.SpamWeight)) return true;
      return false;
    }


    /// <summary>
    /// Starts the wizard for a new rule when add has any non-empty value. The tree is built from an
    /// empty group with id 0 and And matching, and the criteria step is shown with Save and Back
    /// hidden.
    /// </summary>
    public void AddIfRequested() {
      string tmp = Request.QueryString["add"];
      if (tmp == null || tmp == "") return;

      LoadTree(new ContentFilterGroup(0, "", ContentFilterGroupMatchType.And));
      ShowAddForm();
      TablePickFilters.Visible = true;
      TableAction.Visible = false;
      SaveTextImageButton.Visible = false;
      BackImageButton.Visible = false;
    }
    /// <summary>
    /// Opens the wizard for the group whose id, compared as a string, equals the edit value; if no
    /// id matches, the list view stays. LoadTree pre-checks the nodes and LoadFields fills the
    /// flags and inputs. LoadCheckState then re-checks from the flags and finds the tree already
    /// built.
    /// </summary>
    public void EditIfRequested() {
      string tmp = Request.QueryString["edit"];
      if (tmp == null || tmp == "") return;

      ContentFilterGroup[] groups = null;
      if (VS_DomainLevel) {
        groups = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
      } else {
        groups = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
      }
      ContentFilterGroup group = null;
      foreach (ContentFilterGroup tmpGroup in groups) {
        if (tmpGroup.id.ToString() == tmp) {
          group = tmpGroup;
        }
      }
      if (group == null) return;
      LoadTree(group);
      LoadFields(group);
      LoadCheckState();

      switch (group.matchType) {
        case ContentFilterGroupMatchType.And:
          GroupTypeAnd.Checked = true;
          break;
        case ContentFilterGroupMatchType.Or:
          GroupTypeOr.Checked = true;
          break;
      }

      ShowAddForm();
      TablePickFilters.Visible = true;
      TableAction.Visible = false;
      SaveTextImageButton.Visible = false;
      BackImageButton.Visible = false;
    }
    /// <summary>
    /// Query-string form of the reorder, using the same insert rules as MoveItemInList. The id is
    /// taken from the first non-empty value among movetop, moveup, movedown and movebottom, and the
    /// level from VS_DomainLevel. Errors are swallowed.
    /// </summary>
    public void MoveIfRequested() {
      string moveTop = Request.QueryString["movetop"];
      string moveUp = Request.QueryString["moveup"];
      string moveDown = Request.QueryString["movedown"];
      string moveBottom = Request.QueryString["movebottom"];
      string tmpID = "";
      if (moveTop != null && moveTop != "") {
        tmpID = moveTop;
      } else if (moveUp != null && moveUp != "") {
        tmpID = moveUp;
      } else if (moveDown != null && moveDown != "") {
        tmpID = moveDown;
      } else if (moveBottom != null && moveBottom != "") {
        tmpID = moveBottom;
      } else {
        return;
      }
      try {
        ContentFilterGroup[] filters = null;
        if (VS_DomainLevel) {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
        } else {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }
        ContentFilterGroup g = null;
        ArrayList newFilters = new ArrayList(filters.Length);
        int movePos = 0;
        int pivot = 0;
        if (moveTop != null && moveTop != "") {
          foreach (ContentFilterGroup g2 in filters) {
            if (g2.id.ToString() != tmpID) {
              newFilters.Add(g2);
            } else {
              g = g2;
            }
          }
          newFilters.Insert(0, g);
        }
        if (moveBottom != null && moveBottom != "") {
          foreach (ContentFilterGroup g2 in filters) {
            if (g2.id.ToString() != tmpID) {
              newFilters.Add(g2);
            } else {
              g = g2;
            }
          }
          newFilters.Add(g);
        }
        if (moveUp != null && moveUp != "") {
          pivot = 0;
          foreach (ContentFilterGroup g2 in filters) {
            if (g2.id.ToString() != tmpID) {
              newFilters.Add(g2);
            } else {
              g = g2;
              movePos = pivot - 1;
            }
            pivot++;
          }
          if (movePos < 0) movePos = 0;
          newFilters.Insert(movePos, g);
        }
        if (moveDown != null && moveDown != "") {
          pivot = 0;
          foreach (ContentFilterGroup g2 in filters) {
            if (g2.id.ToString() != tmpID) {
              newFilters.Add(g2);
            } else {
              g = g2;
              movePos = pivot + 1;
            }
            pivot++;
          }
          if (movePos >= newFilters.Count) {
            newFilters.Add(g);
          } else {
            newFilters.Insert(movePos, g);
          }
        }

        if (VS_DomainLevel) {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        } else {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        }
      } catch {
      }
    }
    /// <summary>
    /// Removes the group whose id string equals del, but only when tok equals the page's delete
    /// token; the remaining groups keep their order. Errors are swallowed.
    /// </summary>
    public void DeleteIfRequested() {
      string tmp = Request.QueryString["del"];
      if (tmp == null || tmp == "" || Request.QueryString["tok"] != GetDeleteToken("frmContentFilters")) return;
      try {
        ContentFilterGroup[] filters = null;
        if (VS_DomainLevel) {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
        } else {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }

        ArrayList newFilters = new ArrayList(filters.Length);
        foreach (ContentFilterGroup g in filters) {
          if (g.id.ToString() != tmp) {
            newFilters.Add(g);
          }
        }

        if (VS_DomainLevel) {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        } else {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        }
      } catch {
      }
    }
    /// <summary>
    /// Joins the non-empty trimmed lines of a text box as underlined items separated by the
    /// localized or text. Example: the lines a, blank and b give underlined a, then or, then
    /// underlined b.
    /// </summary>
    private string MultiLineToFriendlyString(TextBox txt) {
      string text = txt.Text;
      StringBuilder retVal = new StringBuilder();
      string[] strArr = text.Split(new char[] {'\n'});
      foreach (string str in strArr) {
        string tmp = str.Trim();
        if (tmp.Length > 0) {
          if (retVal.Length > 0) {
            retVal.Append(this.PageString("or"));
          }
          retVal.AppendFormat("<u>{0}</u>", tmp);
        }
      }
      return retVal.ToString();
    }
    /// <summary>
    /// Builds a criterion's comma-separated summary: every line, blank or not, is wrapped in an
    /// underline element followed by a comma and a space, and the trailing space and comma are then
    /// trimmed off. Lines are not trimmed, so a carriage return before each newline stays inside
    /// its element.
    /// </summary>
    private string MultiLineToCSV(TextBox txt) {
      string text = txt.Text;
      StringBuilder retVal = new StringBuilder();
      string[] strArr = text.Split(new char[] {'\n'});
      foreach (string str in strArr) {
        retVal.AppendFormat("<u>{0}</u>, ", str);
      }
      return retVal.ToString().Trim().TrimEnd(',');
    }
    /// <summary>
    /// Wraps one summary line in a list item; the overloads below first fill the line's
    /// placeholders with string.Format.
    /// </summary>
    private string GetAppendedRule(string pageString) {
      return "<li>" + pageString + "</li>";
    }
    private string GetAppendedRule(string pageString, object stringFormatObj) {
      return "<li>" + string.Format(pageString, stringFormatObj) + "</li>";
    }
    private string GetAppendedRule(string pageString, object stringFormatObj1, object stringFormatObj2)
    {
      return "<li>" + string.Format(pageString, stringFormatObj1, stringFormatObj2) + "</li>";
    }
    /// <summary>
    /// Builds the bulleted summary shown on the actions step from the current flags and inputs,
    /// with one item per chosen criterion. The order is fixed and differs from the tree's order.
    /// NextImageButton_Click calls this when moving to that step.
    /// </summary>
    private void SetRuleFriendlyText() {
      StringBuilder formattedText = new StringBuilder();
      formattedText.AppendLine("<ul class=\"SettingsBulletedList\">");
      if (VS_FromAddress) {
        formattedText.AppendLine(GetAppendedRule(PageString("FromSpecificAddresses") + ": {0}", MultiLineToCSV(txtFromAddresses)));
      }
      if (VS_FromDomain) {
        formattedText.Append(GetAppendedRule(PageString("FromSpecificDomains") + ": {0}", MultiLineToCSV(txtFromDomains)));
      }
      if (VS_FromTrustedSender) {
        formattedText.AppendFormat(GetAppendedRule(PageString("FromTrustedSender")));
      }
      if (VS_WordsInSubject) {
        formattedText.Append(GetAppendedRule(GlobalString("@Subject") + ": {0}", MultiLineToCSV(txtWordsInSubject)));
      }
      if (VS_WordsInBody) {
        formattedText.Append(GetAppendedRule(PageString("BodyText") + ": {0}", MultiLineToCSV(txtWordsInBody)));
      }
      if (VS_WordsInSubjectOrBody) {
        formattedText.Append(GetAppendedRule(PageString("SubjectOrBodyText") + ": {0}", MultiLineToCSV(txtWordsInSubjectOrBody)));
      }
      if (VS_WordsInFrom) {
        formattedText.Append(GetAppendedRule(GlobalString("@FromAddress") + ": {0}", MultiLineToCSV(txtWordsInFrom)));
      }
      if (VS_WordsInTo) {
        formattedText.Append(GetAppendedRule(GlobalString("@ToAddress") + ": {0}", MultiLineToCSV(txtWordsInTo)));
      }
      if (VS_WordsInHeaders) {
        formattedText.Append(GetAppendedRule(PageString("EmailHeaders") + ": {0}", MultiLineToCSV(txtWordsInHeaders)));
      }
      if (VS_WordsInMessage) {
        formattedText.Append(GetAppendedRule(PageString("AnywhereInMessage") + ": {0}", MultiLineToCSV(txtWordsInMessage)));
      }
      if (VS_ToAddress) {
        formattedText.Append(GetAppendedRule(PageString("ToSpecificAddresses") + ": {0}", MultiLineToCSV(txtToAddress)));
      }
      if (VS_ToDomain) {
        formattedText.Append(GetAppendedRule(PageString("ToSpecificDomains") + ": {0}", MultiLineToCSV(txtToDomain)));
      }
      if (VS_ToMe) {
        formattedText.AppendFormat(GetAppendedRule(PageString("OnlyToMe")));
      }
      if (VS_MyNameInTo) {
        formattedText.AppendFormat(GetAppendedRule(PageString("MyAddressInToField")));
      }
      if (VS_MyNameNotInTo) {
        formattedText.AppendFormat(GetAppendedRule(PageString("MyAddressNotInToField")));
      }
      if (VS_MyNameInToOrCC) {
        formattedText.AppendFormat(GetAppendedRule(PageString("MyAddressInToOrCCField")));
      }
      if (VS_AttHas) {
        formattedText.AppendFormat(GetAppendedRule(PageString("HasAnyAttachment")));
      }
      if (VS_AttFilename) {
        formattedText.Append(GetAppendedRule(PageString("SpecificFilenames") + ": {0}", MultiLineToCSV(txtAttFilename)));
      }
      if (VS_AttExtension) {
        formattedText.Append(GetAppendedRule(PageString("SpecificExtensions") + ": {0}", MultiLineToCSV(txtAttExtension)));
      }
      // Size lines show the numbers as typed in the boxes, because they pass through
      // MultiLineToCSV without any kilobyte conversion.
      if (VS_AttSize) {
        formattedText.Append(GetAppendedRule(PageString("OverSpecificSize") + ": {0}", MultiLineToCSV(txtAttSize)));
      }
      if (VS_MessageSizeOver) {
        formattedText.Append(GetAppendedRule(PageString("MessageOverSize") + ": {0}", MultiLineToCSV(txtMessageSizeOver)));
      }
      if (VS_MessageSizeUnder) {
        formattedText.Append(GetAppendedRule(PageString("MessageUnderSize") + ": {0}", MultiLineToCSV(txtMessageSizeUnder)));
      }
      if (VS_DateRange) {
        formattedText.AppendFormat(GetAppendedRule(PageString("ReceivedInDateRange") + ": {0}", calDateRangeStart.SelectedDate.Value.ToShortDateString(), calDateRangeStop.SelectedDate.Value.ToShortDateString()));
      }
      if (VS_SendingServerIP) {
        formattedText.Append(GetAppendedRule(PageString("SentThroughSpecificServer") + ": {0}", MultiLineToCSV(txtSendingServerIP)));
      }
      if (VS_SpamWeight) {
        formattedText.AppendFormat(GetAppendedRule(PageString("SpamWeight") + ": {0}", lstSpamWeight.SelectedItem.Text));
      }
      if (VS_PriorityHigh) {
        formattedText.AppendFormat(GetAppendedRule(PageString("HighPriority")));
      }
      if (VS_PriorityNormal) {
        formattedText.AppendFormat(GetAppendedRule(PageString("NormalPriority")));
      }
      if (VS_PriorityLow) {
        formattedText.AppendFormat(GetAppendedRule(PageString("LowPriority")));
      }
      if (VS_AutomatedMessage) {
        formattedText.AppendFormat(GetAppendedRule(PageString("AutomatedMessage")));
      }
      formattedText.AppendLine("</ul>");
      RuleFriendlyText.Text = formattedText.ToString();
    }

    /// <summary>
    /// Derives the criterion flags from the tree. It hides every detail row and category header and
    /// clears every flag; then, for each checked node with a numeric Value, it sets that field's
    /// flag and shows its row and header. Example: checking Body text and Only to me shows those
    /// two rows plus the Words and To headers.
    /// </summary>
    private void ShowHideDetails() {
      ArrayList rtnc = RadTV.CheckedNodes;
      DetailFromAddress.Visible = false;
      DetailFromDomain.Visible = false;
      DetailFromTrustedSender.Visible = false;
      DetailWordsInSubject.Visible = false;
      DetailWordsInBody.Visible = false;
      DetailWordsInSubjectOrBody.Visible = false;
      DetailWordsInFrom.Visible = false;
      DetailWordsInTo.Visible = false;
      DetailWordsInHeaders.Visible = false;
      DetailWordsInMessage.Visible = false;
      DetailToAddress.Visible = false;
      DetailToDomain.Visible = false;
      DetailToMe.Visible = false;
      DetailMyNameInTo.Visible = false;
      DetailMyNameNotInTo.Visible = false;
      DetailMyNameInToOrCC.Visible = false;
      DetailAttHas.Visible = false;
      DetailAttFilename.Visible = false;
      DetailAttExtension.Visible = false;
      DetailAttSize.Visible = false;
      DetailPriorityHigh.Visible = false;
      DetailPriorityNormal.Visible = false;
      DetailPriorityLow.Visible = false;
      DetailAutomatedMessage.Visible = false;
      DetailMessageSizeOver.Visible = false;
      DetailMessageSizeUnder.Visible = false;
      DetailDateRange.Visible = false;
      DetailSendingServerIP.Visible = false;
      DetailSpamWeight.Visible = false;

      DetailHeaderAtt.Visible = false;
      DetailHeaderFrom.Visible = false;
      DetailHeaderOther.Visible = false;
      DetailHeaderTo.Visible = false;
      DetailHeaderWords.Visible = false;

      VS_FromAddress = false;
      VS_FromDomain = false;
      VS_FromTrustedSender = false;
      VS_WordsInSubject = false;
      VS_WordsInBody = false;
      VS_WordsInSubjectOrBody = false;
      VS_WordsInFrom = false;
      VS_WordsInTo = false;
      VS_WordsInHeaders = false;
      VS_WordsInMessage = false;
      VS_ToAddress = false;
      VS_ToDomain = false;
      VS_ToMe = false;
      VS_MyNameInTo = false;
      VS_MyNameNotInTo = false;
      VS_MyNameInToOrCC = false;
      VS_AttHas = false;
      VS_AttFilename = false;
      VS_AttExtension = false;
      VS_AttSize = false;
      VS_PriorityHigh = false;
      VS_PriorityNormal = false;
      VS_PriorityLow = false;
      VS_AutomatedMessage = false;
      VS_MessageSizeOver = false;
      VS_MessageSizeUnder = false;
      VS_DateRange = false;
      VS_SendingServerIP = false;
      VS_SpamWeight = false;

      foreach (RadTreeNode node in rtnc) {
        string val = node.Value;
        if (val.Length > 0) {
          try {
            // A Value that is not a number makes int.Parse throw, and the empty catch skips that
            // node; nodes with an empty Value never reach this point.
            switch ((ContentFilterFieldType2) int.Parse(node.Value)) {
              case ContentFilterFieldType2.FromAddress:
                VS_FromAddress = true;
                DetailFromAddress.Visible = true;
                DetailHeaderFrom.Visible = true;
                break;
              case ContentFilterFieldType2.FromDomain:
                VS_FromDomain = true;
                DetailFromDomain.Visible = true;
                DetailHeaderFrom.Visible = true;
                break;
              case ContentFilterFieldType2.FromTrustedSender:
                VS_FromTrustedSender = true;
                DetailFromTrustedSender.Visible = true;
                DetailHeaderFrom.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInSubject:
                VS_WordsInSubject = true;
                DetailWordsInSubject.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInBody:
                VS_WordsInBody = true;
                DetailWordsInBody.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInSubjectOrBody:
                VS_WordsInSubjectOrBody = true;
                DetailWordsInSubjectOrBody.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInFrom:
                VS_WordsInFrom = true;
                DetailWordsInFrom.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInTo:
                VS_WordsInTo = true;
                DetailWordsInTo.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInHeaders:
                VS_WordsInHeaders = true;
                DetailWordsInHeaders.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.WordsInMessage:
                VS_WordsInMessage = true;
                DetailWordsInMessage.Visible = true;
                DetailHeaderWords.Visible = true;
                break;
              case ContentFilterFieldType2.ToAddress:
                VS_ToAddress = true;
                DetailToAddress.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.ToDomain:
                VS_ToDomain = true;
                DetailToDomain.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.ToMe:
                VS_ToMe = true;
                DetailToMe.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.MyNameInTo:
                VS_MyNameInTo = true;
                DetailMyNameInTo.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.MyNameNotInTo:
                VS_MyNameNotInTo = true;
                DetailMyNameNotInTo.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.MyNameInToOrCC:
                VS_MyNameInToOrCC = true;
                DetailMyNameInToOrCC.Visible = true;
                DetailHeaderTo.Visible = true;
                break;
              case ContentFilterFieldType2.AttHas:
                VS_AttHas = true;
                DetailAttHas.Visible = true;
                DetailHeaderAtt.Visible = true;
                break;
              case ContentFilterFieldType2.AttFilename:
                VS_AttFilename = true;
                DetailAttFilename.Visible = true;
                DetailHeaderAtt.Visible = true;
                break;
              case ContentFilterFieldType2.AttExtension:
                VS_AttExtension = true;
                DetailAttExtension.Visible = true;
                DetailHeaderAtt.Visible = true;
                break;
              case ContentFilterFieldType2.AttSize:
                VS_AttSize = true;
                DetailAttSize.Visible = true;
                DetailHeaderAtt.Visible = true;
                break;
              case ContentFilterFieldType2.PriorityHigh:
                VS_PriorityHigh = true;
                DetailPriorityHigh.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.PriorityNormal:
                VS_PriorityNormal = true;
                DetailPriorityNormal.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.PriorityLow:
                VS_PriorityLow = true;
                DetailPriorityLow.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.AutomatedMessage:
                VS_AutomatedMessage = true;
                DetailAutomatedMessage.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.MessageSizeOver:
                VS_MessageSizeOver = true;
                DetailMessageSizeOver.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.MessageSizeUnder:
                VS_MessageSizeUnder = true;
                DetailMessageSizeUnder.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.DateRange:
                VS_DateRange = true;
                DetailDateRange.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.SendingServerIP:
                VS_SendingServerIP = true;
                DetailSendingServerIP.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
              case ContentFilterFieldType2.SpamWeight:
                VS_SpamWeight = true;
                DetailSpamWeight.Visible = true;
                DetailHeaderOther.Visible = true;
                break;
            }
          } catch {
          }
        }
      }
    }
    /// <summary>
    /// Splits a multi-line box into values for saving: the text is split on newline, each line is
    /// trimmed (which also removes a trailing carriage return) and empty lines are dropped.
    /// Example: a, a blank line and space-b give [a, b]; an empty box gives an empty array.
    /// </summary>
    private string[] StripValues(TextBox field) {
      string[] vals = field.Text.Trim().Split(new char[] {'\n'});
      ArrayList al = new ArrayList(vals.Length);
      foreach (string val in vals) {
        string trimmedVal = val.Trim();
        if (trimmedVal.Length > 0) {
          al.Add(trimmedVal);
        }
      }
      return (string[]) al.ToArray(typeof(string));
    }
    /// <summary>
    /// Saves the wizard as a group. It checks the forward target, loads the current list, and finds
    /// or creates the group. It then rebuilds the group's filters from the VS_ flags and its
    /// actions from the checkboxes, writes the whole list back and redirects to the list view. An
    /// exception raised before the Set call leaves the stored list unchanged and shows an error
    /// text.
    /// </summary>
    private void SaveTextImageButton_Click(object sender, System.EventArgs e) {
      long num = 0;
      try { //Everything in a try/catch
        //Check to ensure the domain is forwarded to a valid address
        if (txtActionForward.Checked) {
          // The forward address is trimmed, lower-cased and passed through Parser.StripDomain,
          // then compared with each trimmed, lower-cased blacklist entry; a match aborts the save
          // with ForwardNotAllowedException.
          string[] denyForwards = HelperClasses.RemoteWrapper.GetForwardBlackList(Global.CurrentUser);
          string forwardAddr = Parser.StripDomain(txtActionForwardAddress.Text.Trim().ToLowerInvariant());

          foreach (string s in denyForwards) {
            if (s.Trim().ToLowerInvariant() == forwardAddr) {
              throw new ForwardNotAllowedException();
            }
          }
        }

        ArrayList nodes = RadTV.CheckedNodes;

        #region Get Filter Objects
        ContentFilterGroup[] filters = null;
        if (VS_DomainLevel) {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain);
        } else {
          filters = HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress);
        }
        ContentFilterGroup group = null;
        // newFilters starts as the full current list. On an edit, the matched group is the same
        // object held in newFilters, so changing it below updates that entry in place and keeps
        // its position. Its actions and filters are emptied here and rebuilt below.
        ArrayList newFilters = new ArrayList(filters.Length + 1);
        foreach (ContentFilterGroup tmpGroup in filters) {
          newFilters.Add(tmpGroup);
        }
        //If it's an edit, get the existing filter
        string tmp = Request.QueryString["edit"];
        if (tmp != null && tmp != "") {
          foreach (ContentFilterGroup tmpGroup in filters) {
            if (tmpGroup.id.ToString() == tmp) {
              group = tmpGroup;
              group.actions = new ContentFilterAction2[0];
              group.filters = new ContentFilter2[0];
            }
          }
        }

        // The match type comes from the And radio button; in every other case it is Or.
        ContentFilterGroupMatchType matchType = (GroupTypeAnd.Checked ? ContentFilterGroupMatchType.And : ContentFilterGroupMatchType.Or);
        if (group == null) {
          //If it's an add, get a new ID
          int id = 0;
          bool found = false;
          while (!found) {
            id++;
            found = true;
            foreach (ContentFilterGroup tmpGroup in filters) {
              if (tmpGroup.id == id) {
                found = false;
                break;
              }
            }
          }

          group = new ContentFilterGroup(id, txtRuleName.Text, matchType);
          newFilters.Add(group);
        } else {
          group.title = txtRuleName.Text;
          group.matchType = matchType;
        }
        #endregion

        #region Create Filters
        // One filter is created per set flag, in a fixed order. Field and filter type are passed
        // as enum names, and every filter uses the Contains type name. Yes/no criteria set
        // ApplyLogicalNot when their dropdown shows index 1.
        ArrayList arr = new ArrayList();

        if (VS_FromAddress) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtFromAddresses), ContentFilterFieldType2.FromAddress.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddFromAddress.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_FromDomain) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtFromDomains), ContentFilterFieldType2.FromDomain.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddFromDomain.SelectedIndex == 1;
          arr.Add(cf);
        }
        // The trusted-sender criterion stores no typed values, only the word domain or user for
        // the rule's level.
        if (VS_FromTrustedSender) {
          string str;

          if (VS_DomainLevel)
          { str = "domain"; }
          else
          { str = "user"; }

          
          ContentFilter2 cf = new ContentFilter2(new string[] { str }, ContentFilterFieldType2.FromTrustedSender.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_WordsInSubject) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInSubject), ContentFilterFieldType2.WordsInSubject.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInSubject.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInBody) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInBody), ContentFilterFieldType2.WordsInBody.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInBody.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInSubjectOrBody) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInSubjectOrBody), ContentFilterFieldType2.WordsInSubjectOrBody.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInSubjectOrBody.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInFrom) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInFrom), ContentFilterFieldType2.WordsInFrom.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInFromAddress.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInTo) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInTo), ContentFilterFieldType2.WordsInTo.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInToAddress.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInHeaders) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInHeaders), ContentFilterFieldType2.WordsInHeaders.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInHeaders.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_WordsInMessage) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtWordsInMessage), ContentFilterFieldType2.WordsInMessage.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddContainsWordsInMessage.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_ToAddress) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtToAddress), ContentFilterFieldType2.ToAddress.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddToAddress.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_ToDomain) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtToDomain), ContentFilterFieldType2.ToDomain.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddToDomain.SelectedIndex == 1;
          arr.Add(cf);
        }
        // Criteria that take no input, such as ToMe, attachment presence or the priority checks,
        // are saved with an empty argument array.
        if (VS_ToMe) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.ToMe.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_MyNameInTo) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.MyNameInTo.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_MyNameNotInTo) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.MyNameNotInTo.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_MyNameInToOrCC) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.MyNameInToOrCC.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_AttHas) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.AttHas.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_AttFilename) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtAttFilename), ContentFilterFieldType2.AttFilename.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddAttFilename.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_AttExtension) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtAttExtension), ContentFilterFieldType2.AttExtension.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddAttExtension.SelectedIndex == 1;
          arr.Add(cf);
        }
        // Kilobytes from the box are stored as bytes: 100 becomes 102400, and a negative result is
        // stored as Int32.MaxValue. Empty or non-numeric text makes Convert.ToInt32 throw, which
        // ends the save with the generic error.
        if (VS_AttSize) {
          num = (Convert.ToInt32(txtAttSize.Text) * 1024);
          if (num > Int32.MaxValue || num < 0) {
            num = Int32.MaxValue;
          }
          ContentFilter2 cf = new ContentFilter2(new string[] {num.ToString()}, ContentFilterFieldType2.AttSize.ToString(), ContentFilterType2.Contains.ToString());
          cf.ApplyLogicalNot = ddAttFilename.SelectedIndex == 1;
          arr.Add(cf);
        }
        if (VS_PriorityHigh) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.PriorityHigh.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_PriorityNormal) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.PriorityNormal.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_PriorityLow) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.PriorityLow.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_AutomatedMessage) {
          ContentFilter2 cf = new ContentFilter2(new string[0], ContentFilterFieldType2.AutomatedMessage.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_MessageSizeOver) {
          num = (Convert.ToInt32(txtMessageSizeOver.Text) * 1024);
          if (num > Int32.MaxValue || num < 0) {
            num = Int32.MaxValue;
          }
          ContentFilter2 cf = new ContentFilter2(new string[] {num.ToString()}, ContentFilterFieldType2.MessageSizeOver.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        // The under-size number is stored as typed, without the kilobyte conversion; a negative
        // value is stored as 0.
        if (VS_MessageSizeUnder) {
          num = Convert.ToInt32(txtMessageSizeUnder.Text);
          if (num > Int32.MaxValue || num < 0) {
            num = 0;
          }
          ContentFilter2 cf = new ContentFilter2(new string[] {num.ToString()}, ContentFilterFieldType2.MessageSizeUnder.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        // Both dates are written in the invariant d format (month/day/year), which LoadFields
        // parses back with the invariant culture.
        if (VS_DateRange) {
          ContentFilter2 cf = new ContentFilter2(new string[] {
                                                              calDateRangeStart.SelectedDate.Value.ToString("d",
                                                                                                           System.
                                                                                                             Globalization.
                                                                                                             CultureInfo.
                                                                                                             InvariantCulture)
            , calDateRangeStop.SelectedDate.Value.ToString("d", System.Globalization.CultureInfo.InvariantCulture)},
                                               ContentFilterFieldType2.DateRange.ToString(),
                                               ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_SendingServerIP) {
          ContentFilter2 cf = new ContentFilter2(StripValues(txtSendingServerIP), ContentFilterFieldType2.SendingServerIP.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        if (VS_SpamWeight) {
          ContentFilter2 cf = new ContentFilter2(new string[] { lstSpamWeight.SelectedValue }, ContentFilterFieldType2.SpamWeight.ToString(), ContentFilterType2.Contains.ToString());
          arr.Add(cf);
        }
        group.filters = (ContentFilter2[]) arr.ToArray(typeof(ContentFilter2));
        // The single wildcard checkbox applies to every filter in the group.
        foreach (ContentFilter2 filter in group.filters) {
          filter.wildcard = AllowWildcards.Checked;
        }
        #endregion

        #region Create Actions
        // Actions are added in a fixed order from their checkboxes. The domain-level folder action
        // needs non-empty text, and the dropdown folder action is used only for user-level rules.
        ArrayList actions = new ArrayList();
        if (chkActionDelete.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.Delete.ToString(), ""));
        }
        if (chkActionBounce.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.Bounce.ToString(), ""));
        }
        if (chkMoveToFolder.Checked && txtMoveToFolder.Text.Trim().Length > 0)
        {
            actions.Add(new ContentFilterAction2(ContentFilterActionType.MoveToFolder.ToString(), txtMoveToFolder.Text.Trim()));
        }
        if (chkActionMove.Checked && !VS_DomainLevel) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.MoveToFolder.ToString(), FolderList.SelectedValue));
        }
        if (chkActionPrefixSubject.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.PrefixSubject.ToString(), txtSubjectPrefix.Text));
        }
        if (chkActionEmbedHeader.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.AddHeader.ToString(), txtActionHeader.Text));
        }
        if (txtActionForward.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.Forward.ToString(), txtActionForwardAddress.Text));
        }
        if (chkActionCopy.Checked) {
          actions.Add(new ContentFilterAction2(ContentFilterActionType.CopyToAddress.ToString(), txtActionCopyAddress.Text));
        }
        group.actions = (ContentFilterAction2[]) actions.ToArray(typeof(ContentFilterAction2));
        #endregion

        #region Save
        // The whole list, including the new or changed group, replaces the stored one; the
        // redirect then shows the list view at the same level.
        if (VS_DomainLevel) {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        } else {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, (ContentFilterGroup[]) newFilters.ToArray(typeof(ContentFilterGroup)));
        }
        Response.Redirect("frmContentFilters.aspx" + (VS_DomainLevel ? "?level=domain" : ""));
        #endregion
      }
      catch (ForwardNotAllowedException fEx)
      {
        // A blocked forward address gets its own message, followed by each entry in the
        // exception's failedAddresses on a new line.
        HelperClasses.Utility.LogError(fEx, "Error saving content filter");
        ResultFailure = PageString("ErrorForwardNotAllowed");
        foreach (string s in fEx.failedAddresses)
        {
          ResultFailure += "<br>" + s;
        }
      }
      catch (Exception ex)
      {
        // Any other failure, including an unparsable size, is logged and reported with the generic
        // save error.
        HelperClasses.Utility.LogError(ex, "Error saving content filter");
        ResultFailure = PageString("ErrorSaving");
      }
    }

    /// <summary>
    /// Clears every rule at the level by writing an empty array. Page_Load calls this before
    /// assigning VS_DomainLevel, so the level query value is checked here as well. Failures are
    /// logged and shown as ErrorDeleting.
    /// </summary>
    private void DeleteAll() {
      try {
        if(VS_DomainLevel || (Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain"))
        {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, new ContentFilterGroup[]{});
        }
        else
        {
          HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, new ContentFilterGroup[]{});
        }
        LoadFilters();
      }
      catch (Exception ex) {
        HelperClasses.Utility.LogError(ex, "Error deleting content filters");
        ResultFailure = PageString("ErrorDeleting");
      }
    }

    /// <summary>
    /// Steps the wizard back one table: from actions to details, or from details to criteria.
    /// Returning to criteria re-applies the flags to the tree through LoadCheckState.
    /// </summary>
    private void BackImageButton_Click(object sender, System.EventArgs e) {
      if (TableAction.Visible) {
        TableDetails.Visible = true;
        TableDetails2.Visible = true;
        TablePickFilters.Visible = false;
        TableAction.Visible = false;
        SaveTextImageButton.Visible = false;
        NextImageButton.Visible = true;
        BackImageButton.Visible = true;
      } else if (TableDetails.Visible) {
        TableDetails.Visible = false;
        TableDetails2.Visible = false;
        TablePickFilters.Visible = true;
        TableAction.Visible = false;
        SaveTextImageButton.Visible = false;
        NextImageButton.Visible = true;
        BackImageButton.Visible = false;
        LoadCheckState();
      }
    }

    /// <summary>
    /// Steps the wizard forward. Leaving the criteria step requires at least one checked node;
    /// ShowHideDetails then sets the flags and shows the matching detail rows. Leaving the details
    /// step shows the actions table and Save, and builds the rule summary.
    /// </summary>
    private void NextImageButton_Click(object sender, System.EventArgs e) {
      if (TablePickFilters.Visible) {
        if (!IsANodeChecked()) {
          ResultFailure = PageString("ERRORNoFilterSelected");
          return;
        }

        ResultFailure = "";
        TableDetails.Visible = true;
        TableDetails2.Visible = true;
        TablePickFilters.Visible = false;
        TableAction.Visible = false;
        SaveTextImageButton.Visible = false;
        NextImageButton.Visible = true;
        BackImageButton.Visible = true;
        ShowHideDetails();
      } else if (TableDetails.Visible) {
        TableDetails.Visible = false;
        TableDetails2.Visible = false;
        TablePickFilters.Visible = false;
        TableAction.Visible = true;
        SaveTextImageButton.Visible = true;
        NextImageButton.Visible = false;
        BackImageButton.Visible = true;
        SetRuleFriendlyText();
      }
    }
    /// <summary>
    /// Swaps the list view containers for the wizard containers; HideAddForm does the reverse.
    /// </summary>
    private void ShowAddForm() {
      divView.Visible = false;
      tblView.Visible = false;
      divAdd.Visible = true;
      tblAdd.Visible = true;
      cnlAdd.Visible = true;
    }
    private void HideAddForm() {
      divView.Visible = true;
      tblView.Visible = true;
      divAdd.Visible = false;
      tblAdd.Visible = false;
      cnlAdd.Visible = false;
    }


    /// <summary>
    /// Rebuilds the grid columns and then the rows, in the same order as the first-request setup.
    /// </summary>
    protected void HyperGrid1_RegenerateGrid(object sender, EventArgs args)
    {
      SetLinks();
      LoadFilters();
    }

    protected void EditIcon_Click(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Deletes the rules whose ids are checked in the grid. The loop walks a copy, so tmpList can
    /// be changed during it; each checked key is parsed as an int and compared with the group id.
    /// With nothing checked, the list is written back unchanged. The grid is rebuilt afterwards.
    /// </summary>
    protected void DeleteIcon_Click(object sender, EventArgs e)
    {
      List<ContentFilterGroup> tmpList = new List<ContentFilterGroup>();
      bool isdomain = false;
      if (VS_DomainLevel || (Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain")) {
        isdomain = true;
      }

      if (isdomain)
      {
        tmpList = new List<ContentFilterGroup>(HelperClasses.RemoteWrapper.GetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain));
      }
      else
      {
        tmpList = new List<ContentFilterGroup>(HelperClasses.RemoteWrapper.GetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress));
      }
      List<ContentFilterGroup> withoutRemoved = new List<ContentFilterGroup>(tmpList.ToArray());

      foreach (ContentFilterGroup filter in withoutRemoved)
      {
        bool found = false;
        foreach (string key in HyperGrid1.CheckedRows)
        {
          if (filter.id == int.Parse(key))
          {
            found = true;
          }
        }
        if (found)
        {
          tmpList.Remove(filter);
        }
      }

      if (VS_DomainLevel || (Request.QueryString["level"] != null && Request.QueryString["level"].ToLowerInvariant() == "domain"))
      {
        HelperClasses.RemoteWrapper.SetContentFilterGroups_Domain(Global.CurrentUser, Global.CurrentUser.domain, tmpList.ToArray());
      }
      else
      {
        HelperClasses.RemoteWrapper.SetContentFilterGroups_User(Global.CurrentUser, Global.CurrentUser.EmailAddress, tmpList.ToArray());
      }

      SetLinks();
      LoadFilters();
    }

    /// <summary>
    /// The move itself is done in Page_Load, which calls MoveItemInList when __EVENTTARGET names
    /// MoveItem; this handler adds nothing to that.
    /// </summary>
    protected void MoveItem_Click(object sender, EventArgs e)
    {
    }

    #endregion
  }
}
