/*
 * Empty object handed to compiled debug snippets as their dynamic Host.
 */
namespace Rendaro.Frontend.OnlineDebugging
{
    public class DebuggingHostObject
    {
        public DebuggingHostObject() { }
    }
}
