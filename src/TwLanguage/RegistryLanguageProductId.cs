/*
 * Server and client product identifiers plus NotConfigured; implicit values count from zero in
 * declaration order.
 */
namespace TwLanguage
{
    public enum RegistryLanguageProductId
    { 
        TSPrintServer,
        TSPrintClient,
        TSScanServer,
        TSScanClient,
        TSWebCamServer,
        TSWebCamClient,
        NotConfigured
    }
}
