namespace QualeLio.ProductInfo
{
    [System.Diagnostics.DebuggerStepThrough]
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "2.0.50727.1434")]
    [System.ComponentModel.DesignerCategory("code")]
    public class GetSmarterMailSyncProductsExCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetSmarterMailSyncProductsExCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public MasterProductInfoEx[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((MasterProductInfoEx[])(this.results[0]));
            }
        }
    }
}
