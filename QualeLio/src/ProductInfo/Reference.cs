namespace QualeLio.ProductInfo {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.312")]
    public delegate void GetSmarterMailSyncProductsCompletedEventHandler(object sender, GetSmarterMailSyncProductsCompletedEventArgs e);
}
