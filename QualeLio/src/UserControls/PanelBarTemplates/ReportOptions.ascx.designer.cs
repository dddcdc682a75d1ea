namespace QualeLio.UserControls.PanelBarTemplates
{
    public partial class ReportOptions
    {
        protected global::System.Web.UI.WebControls.Panel RadCal;
        protected global::Telerik.WebControls.RadCalendar RadCalendar1;
        protected global::System.Web.UI.WebControls.Panel RadDatePicker;
        protected global::Telerik.WebControls.RadDatePicker RadStartDate;
        protected global::Telerik.WebControls.RadDatePicker RadEndDate;
        protected global::System.Web.UI.WebControls.Panel MaxRows;
        protected global::System.Web.UI.WebControls.DropDownList MaxRowsList;
        protected global::System.Web.UI.WebControls.Panel SortChoice;
        protected global::System.Web.UI.WebControls.DropDownList SortList;
        protected global::System.Web.UI.WebControls.Panel SortOrder;
        protected global::System.Web.UI.WebControls.DropDownList SortOrderList;
        protected global::System.Web.UI.WebControls.Panel ChartChoice;
        protected global::System.Web.UI.WebControls.DropDownList ChartList;
        protected global::System.Web.UI.WebControls.Panel Value1;
        protected global::System.Web.UI.WebControls.DropDownList Value1List;
        protected global::System.Web.UI.WebControls.Panel Value2;
        protected global::System.Web.UI.WebControls.DropDownList Value2List;
        protected global::System.Web.UI.WebControls.Panel GroupBy;
        protected global::System.Web.UI.WebControls.DropDownList GroupByList;
        protected global::System.Web.UI.WebControls.Label lblStartingGroupBy;
    }
}
