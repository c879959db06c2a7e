/*
 * Groups the UI, patch, voice, transport, patch info, MIDI, note and keyboard callback managers
 * into one object. RuntimeScope resolves one instance per Autofac lifetime scope. The setters are
 * private, so outside code cannot assign them directly.
 */
using Rendaro.HostObjects;
using Rendaro.UIRuntime;
using Rendaro;

namespace Rendaro
{
    public  sealed class RuntimeContext
    {
        [Utils.CtorSubstitution.In]
        public UiManager UiManager { get; private set; }
        [Utils.CtorSubstitution.In]
        public PatchManager PatchManager { get; private set; }
        [Utils.CtorSubstitution.In]
        internal VoiceManager VoiceManager { get; private set; }
        [Utils.CtorSubstitution.In]
        internal TransportRegistrar TransportRegistrar { get; private set; }
        [Utils.CtorSubstitution.In]
        internal PatchInfo PatchInfo { get; private set; }
        [Utils.CtorSubstitution.In]
        public MidiCallbackManager MidiCallbackManager { get; private set; }
        [Utils.CtorSubstitution.In]
        public Note96CallbackController Note96CallbackController { get; private set; }
        [Utils.CtorSubstitution.In]
        public KeyboardCallbackManager KeyboardCallbackManager { get; private set; }
    }

}
