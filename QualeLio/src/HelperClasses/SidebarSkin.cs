/*
 * Builds sidebar boxes as HTML tables. Callers open a row, add cells, move to new rows and close
 * the last one, all appended to a StringBuilder; GenerateHTML then asks the virtual
 * BuildSkinnedBox for a template in which {0} stands for the title and {1} for the cells, and
 * fills it with String.Format. Subclasses change the look by overriding GetItemClass, which sets
 * every cell's and the inner table's class, and BuildSkinnedBox.
 */
using System;
using System.Text;

namespace QualeLio.HelperClasses
{
    /// <summary>
    /// Lighter variant: no outer frame or title row, only the inner table, and it tolerates NewRow
    /// being called before StartRow.
    /// </summary>
    public class SidebarSkinNewLook
    {
        /// <summary>
        /// Set by StartRow; it decides whether NewRow must first close an open row.
        /// </summary>
        private bool _started = false;

        private string _title = String.Empty;
        private StringBuilder _content = new StringBuilder();

        public SidebarSkinNewLook(string Title)
        {
            _title = Title;
        }

        public string GenerateHTML()
        {
            string skinnedBox = BuildSkinnedBox();
            // The cells go in as a format argument, so braces in cell text are not read as
            // placeholders; only the template's braces are.
            return String.Format(skinnedBox, _title, _content);
        }


        #region Methods
        public void StartRow()
        {
            _started = true;
            _content.Append("<tr>");
        }

        public void NewRow()
        {
            // Without StartRow, no row is open yet, so only an opening tag is written, e.g.
            // NewRow, AddColumn("a"), EndRow gives <tr><td ...>a</td></tr>.
            if(!_started)
            {
                _content.Append("<tr>");
                return;
            }
            _content.Append("</tr><tr>");
        }

        public void EndRow()
        {
            _content.Append("</tr>");
        }

        public void AddColumn(string text, int colspan)
        {
            _content.AppendFormat("<td class=\"{2}\" colspan=\"{0}\">{1}</td>", colspan, text, GetItemClass());
        }

        public void AddColumn(string text)
        {
            _content.AppendFormat("<td class=\"{1}\">{0}</td>", text, GetItemClass());
        }

        public void AddColumn(string text, string overrideClass)
        {
            // The extra class is glued on with no space, e.g. item class SBSkin plus "Wide" gives
            // class="SBSkinWide".
            _content.AppendFormat("<td class=\"{2}{1}\">{0}</td>", text, overrideClass, GetItemClass());
        }

        public void AddColumn(string text, int colspan, string overrideClass)
        {
            _content.AppendFormat("<td class=\"{3}{1}\" colspan=\"{2}\">{0}</td>", text, overrideClass, colspan, GetItemClass());
        }

        /// <summary>
        /// Overridable in subclasses to give the cells and inner table a different class.
        /// </summary>
        protected virtual string GetItemClass()
        {
            return "SBSkin";
        }

        protected string BuildSkinnedInnerTable()
        {
            StringBuilder innertable = new StringBuilder(256);
            innertable.AppendFormat("<table class=\"{0}\">", GetItemClass());
            innertable.Append("{1}");
            innertable.Append("</table>");

            return innertable.ToString();
        }

        /// <summary>
        /// The template has no {0}, so the title given to the constructor never appears in the
        /// output.
        /// </summary>
        protected virtual string BuildSkinnedBox()
        {
            return BuildSkinnedInnerTable();
        }
        #endregion
    }

    /// <summary>
    /// Framed box: a three-cell header row shows the title, and the cells sit in a full-width inner
    /// table below it.
    /// </summary>
    public class SidebarSkin
    {
        private string _title = String.Empty;
        private StringBuilder _content = new StringBuilder();

        public SidebarSkin(string Title)
        {
            _title = Title;
        }

        public string GenerateHTML()
        {
            string skinnedBox = BuildSkinnedBox();
            return String.Format(skinnedBox, _title, _content);
        }


        #region Methods
        public void StartRow()
        {
            _content.Append("<tr>");
        }

        public void NewRow()
        {
            // Always closes a row before opening the next, so StartRow must come first or the
            // output starts with a stray </tr>.
            _content.Append("</tr><tr>");
        }

        public void EndRow()
        {
            _content.Append("</tr>");
        }

        public void AddColumn(string text, int colspan)
        {
            _content.AppendFormat("<td class=\"{2}\" colspan=\"{0}\">{1}</td>", colspan, text, GetItemClass());
        }

        public void AddColumn(string text)
        {
            _content.AppendFormat("<td class=\"{1}\">{0}</td>", text, GetItemClass());
        }

        public void AddColumn(string text, string colFormat)
        {
            // colFormat is written as raw attribute text inside the td tag, e.g.
            // "align=\"right\"".
            _content.AppendFormat("<td class=\"{2}\" {1}>{0}</td>", text, colFormat, GetItemClass());
        }

        protected virtual string GetItemClass()
        {
            return "lbitem";
        }

        protected string BuildSkinnedInnerTable()
        {
            StringBuilder innertable = new StringBuilder(256);
            innertable.AppendFormat("<table class=\"{0}\" cellpadding=\"2\" cellspacing=\"0\" width=\"100%\">", GetItemClass());
            // The placeholder is a parameter, not an actual string
            innertable.Append("{1}");
            innertable.Append("</table>");

            return innertable.ToString();
        }

        protected virtual string BuildSkinnedBox()
        {
            // Header corners use lbgroupl and lbgroupr, and the body cell spans all three header
            // columns.
            StringBuilder box = new StringBuilder(256);
            box.Append("<table cellpadding=\"0\" cellspacing=\"0\" class=\"lbgroup\">");
            box.Append("<tr>");
            box.Append("<th class=\"lbgroupl\">&nbsp;</th>");
            // This has to be 0 since it's a parameter
            box.Append("<th class=\"lbgroup\">{0}</th>");
            box.Append("<th class=\"lbgroupr\">&nbsp;</th>");
            box.Append("</tr>");
            box.Append("<tr>");
            box.Append("<td class=\"lbgroup\" colspan=\"3\">");
            box.Append(BuildSkinnedInnerTable());
            box.Append("</td>");
            box.Append("</tr>");
            box.Append("</table>");
            return box.ToString();
        }
        #endregion
    }

    /// <summary>
    /// Same layout as SidebarSkin, but cells use lbitemhighlight and the body cell uses
    /// lbgrouphilite.
    /// </summary>
    public class SidebarSkinHighlight : SidebarSkin
    {
        public SidebarSkinHighlight(string Title) : base(Title)
        {
        }

        protected override string GetItemClass()
        {
            return "lbitemhighlight";
        }

        protected override string BuildSkinnedBox()
        {
            StringBuilder box = new StringBuilder(256);
            box.Append("<table cellpadding=\"0\" cellspacing=\"0\" class=\"lbgroup\">");
            box.Append("<tr>");
            box.Append("<th class=\"lbgroupl\">&nbsp;</th>");
            box.Append("<th class=\"lbgroup\">{0}</th>");
            box.Append("<th class=\"lbgroupr\">&nbsp;</th>");
            box.Append("</tr>");
            box.Append("<tr>");
            box.Append("<td class=\"lbgrouphilite\" colspan=\"3\">");
            box.Append(BuildSkinnedInnerTable());
            box.Append("</td>");
            box.Append("</tr>");
            box.Append("</table>");
            return box.ToString();
        }
    }
}
