namespace Autodesk.Private.WebSearchService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [Autodesk.Windows.PrivateUseOnly]
    public delegate void searchContentCompletedEventHandler(object sender, searchContentCompletedEventArgs e);
}
