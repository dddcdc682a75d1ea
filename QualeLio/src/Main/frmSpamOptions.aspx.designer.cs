#region Using directives

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.WebControls;
using EvbeDex.Web.Controls;

#endregion

namespace QualeLio.Main
{
  public partial class frmSpamOptions
  {
    protected RadMultiPage MP1;
    protected PageView OptionsTab;
    protected UpdatePanel UPMPH;
    protected RadioButton OverrideOffRadio;
    protected RadioButton OverrideOnRadio;
    protected PageView SetupTab;
    protected UpdatePanel UPSetupTab;
    protected HtmlGenericControl OverrideUserArea;
    protected GlobalizedLabel Globalizedlabel12;
    protected GlobalizedLabel Globalizedlabel15;
    protected DropDownList UserActionLow;
    protected Label lblUserActionLow;
    protected HtmlTableRow UserTextLowRow;
    protected GlobalizedLabel Globalizedlabel26;
    protected TextBox UserTextLow;
    protected GlobalizedLabel Globalizedlabel13;
    protected GlobalizedLabel Globalizedlabel16;
    protected DropDownList UserActionMed;
    protected Label lblUserActionMed;
    protected HtmlTableRow UserTextMedRow;
    protected GlobalizedLabel Globalizedlabel25;
    protected TextBox UserTextMed;
    protected GlobalizedLabel Globalizedlabel14;
    protected GlobalizedLabel Globalizedlabel17;
    protected DropDownList UserActionHigh;
    protected Label lblUserActionHigh;
    protected HtmlTableRow UserTextHighRow;
    protected GlobalizedLabel Globalizedlabel24;
    protected TextBox UserTextHigh;
    protected HtmlGenericControl OverrideDomainArea;
    protected HtmlTable tblDecludeHeader;
    protected GlobalizedLabel Globalizedlabel40;
    protected Label DecludeLabel;
    protected HtmlTable tblSAHeader;
    protected GlobalizedLabel Globalizedlabel30;
    protected Label SALabel;
    protected HtmlTable tblSpamWeights;
    protected GlobalizedLabel Globalizedlabel5;
    protected GlobalizedLabel Globalizedlabel2;
    protected GlobalizedLabel Globalizedlabel27;
    protected TextBox WeightLow;
    protected Label lblWeightLow;
    protected GlobalizedLabel Globalizedlabel18;
    protected DropDownList DropDownListLow;
    protected Label lblDropDownLow;
    protected HtmlTableRow SubjectTextLowRow;
    protected GlobalizedLabel Globalizedlabel23;
    protected TextBox TextBoxLow;
    protected Label lblTextLow;
    protected GlobalizedLabel Globalizedlabel3;
    protected GlobalizedLabel Globalizedlabel28;
    protected TextBox WeightMedium;
    protected Label lblWeightMedium;
    protected GlobalizedLabel Globalizedlabel19;
    protected DropDownList DropdownlistMedium;
    protected Label lblDropDownMedium;
    protected HtmlTableRow SubjectTextMediumRow;
    protected GlobalizedLabel Globalizedlabel22;
    protected TextBox TextBoxMed;
    protected Label lblTextMed;
    protected GlobalizedLabel Globalizedlabel4;
    protected GlobalizedLabel Globalizedlabel29;
    protected TextBox WeightHigh;
    protected Label lblWeightHigh;
    protected GlobalizedLabel Globalizedlabel20;
    protected DropDownList DropdownlistHigh;
    protected Label lblDropDownHigh;
    protected HtmlTableRow SubjectTextHighRow;
    protected GlobalizedLabel Globalizedlabel21;
    protected TextBox TextBoxHigh;
    protected Label lblTextHigh;
    protected PageView TrustedTab;
    protected UpdatePanel UP1;
    protected HtmlGenericControl UserWhitelistArea;
    protected GlobalizedLabel GlobalizedLabel6;
    protected GlobalizedLabel GlobalizedLabel7;
    protected GlobalizedLabel GlobalizedLabel8;
    protected GlobalizedLabel GlobalizedLabel9;
    protected TextBox txtTrustedSenders;
    protected ButtonBarIcon SaveImageButton;
    protected RadTabStrip TabStrip;
    protected Tab Tab1;
    protected Tab Tab2;
    protected Tab Tab3;
    protected ButtonBarIcon btnBack;
  }
}
