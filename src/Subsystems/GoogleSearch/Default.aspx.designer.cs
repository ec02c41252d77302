namespace drariTro.GoogleSearch
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListType;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListScope;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden AttachDeptName;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden AttachDeptId;
        protected global::System.Web.UI.WebControls.TextBox TextBoxSearch;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListSearchType;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListSort;
        protected global::System.Web.UI.WebControls.Button ButtonSearch;
        protected global::System.Web.UI.WebControls.Label LabelSql;
        protected global::System.Web.UI.WebControls.Label LabelDuration;
        protected global::System.Web.UI.WebControls.Table TableList;
        protected global::Eaglet.Workroom.drariTro.Eltemex.AspDotNetPager.AspNetPager AspNetPager;
    }
}
