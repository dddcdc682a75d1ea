using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using EvbeDex.Common;
using EvbeDex.Licensing;
using QualeLio.HelperClasses;


namespace QualeLio.ProductInfo {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1434")]
    public delegate void GetSmarterMailSyncProductsExCompletedEventHandler(object sender, GetSmarterMailSyncProductsExCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.1434")]
    public delegate void GetProductVariablesCompletedEventHandler(object sender, GetProductVariablesCompletedEventArgs e);
}
