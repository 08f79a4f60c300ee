/*
 * Named-pipe URI and endpoint name for a WCF service on the local machine.
 */
namespace Infrastructure.Models
{
    public static class AlexaServiceConstants
    {
        public const string SERVICE_URI     = @"net.pipe://localhost/SeltezaAlexaStateHandler/service";
        public const string ENDPOINT_NAME   = "SeltezaAlexaService";
    }
}
