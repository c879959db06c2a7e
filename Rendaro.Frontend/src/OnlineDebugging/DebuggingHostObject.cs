/*
 * Empty class; an instance becomes the dynamic Host for compiled debug snippets.
 */
namespace Rendaro.OnlineDebugging
{
	public class DebuggingHostObject
	{
	}
}
