// Stand-in for the RazorEngine library, which no package registry serves at a version for this
// project: the template goes to Microsoft.AspNet.Razor's parser, and the code it generates is
// compiled with CodeDom.
using RazorEngine.Templating;

namespace RazorEngine
{
    public static class Razor
    {
        private static TemplateService _templateService = new TemplateService(new Configuration.TemplateServiceConfiguration());

        public static void SetTemplateService(TemplateService templateService)
        {
            _templateService = templateService;
        }

        /// <summary>
        /// Runs the template with the model, an anonymous object included, as its dynamic Model.
        /// </summary>
        public static string Parse(string template, object model)
        {
            return _templateService.Parse(template, model);
        }
    }
}

namespace RazorEngine.Configuration
{
    public class TemplateServiceConfiguration
    {
        public ITemplateResolver Resolver { get; set; }
    }
}
