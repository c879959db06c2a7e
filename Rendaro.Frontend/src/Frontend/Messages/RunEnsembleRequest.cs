/*
 * Message with no payload that requests running an ensemble.
 */
namespace Rendaro.Frontend.Messages
{
    public class RunEnsembleRequest
    {
        public RunEnsembleRequest() { }
    }
}
