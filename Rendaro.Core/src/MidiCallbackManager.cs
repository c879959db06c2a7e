/*
 * Routes incoming MIDI note-on, note-off and control-change messages into a cache, each paired
 * with the callback controller for its type; Raise then calls the cache's Raise. Other MIDI
 * message types are ignored. HandleMessage for an ensemble stop clears the cache and all three
 * controllers. The handler is attached to _midi.OnMessage in Ctor and detached in Dispose.
 */
using System;
using Rendaro.AudioMidi;
using Rendaro.HostObjects;
using Rendaro.Messages;
using Rendaro.Midi;

namespace Rendaro {
    public sealed class MidiCallbackManager : IDisposable {
        private readonly CallbackControllerCache _callbackControllerCache = new CallbackControllerCache();
        private readonly CallbackController<NoteOnMessage> _noteOnController = new CallbackController<NoteOnMessage>();
        private readonly CallbackController<NoteOffMessage> _noteOffController = new CallbackController<NoteOffMessage>();
        private readonly CallbackController<ControlChangeMessage> _controlChangeController = new CallbackController<ControlChangeMessage>();
        private readonly IMidi _midi;

        internal CallbackController<NoteOnMessage> NoteOnController { get { return _noteOnController; } }
        internal CallbackController<NoteOffMessage> NoteOffController { get { return _noteOffController; } }
        internal CallbackController<ControlChangeMessage> ControlChangeController { get { return _controlChangeController; } }

        private void Ctor() {
            _midi.OnMessage += OnMidiMessage;
        }

        public void HandleMessage(EnsembleStoppedMessage message) {
            // The cache is cleared together with all three controllers, so state from before the
            // stop does not remain in either.
            _callbackControllerCache.Clear();
            _noteOnController.Clear();
            _noteOffController.Clear();
            _controlChangeController.Clear();
        }

        public void OnNoteOn(NoteOnMessage args) {
            // Only hands the message to the cache; the cache's Raise is reached only through Raise
            // below.
            _callbackControllerCache.Store(args, _noteOnController);
        }

        public void OnNoteOff(NoteOffMessage args) {
            _callbackControllerCache.Store(args, _noteOffController);
        }

        public void OnControlChange(ControlChangeMessage args) {
            _callbackControllerCache.Store(args, _controlChangeController);
        }

        public void Raise() {
            _callbackControllerCache.Raise();
        }

        private void OnMidiMessage(MidiMessage midiMessage) {
            // Type checks pick the matching handler; any other MidiMessage falls through with no
            // effect.
            if (midiMessage is NoteOnMessage) {
                OnNoteOn((NoteOnMessage)midiMessage);
            } else if (midiMessage is NoteOffMessage) {
                OnNoteOff((NoteOffMessage)midiMessage);
            } else if (midiMessage is ControlChangeMessage) {
                OnControlChange((ControlChangeMessage)midiMessage);
            }
        }

        public void Dispose() {
            // Detaching removes the MIDI source's reference to this handler, so it stops calling
            // into this instance.
            _midi.OnMessage -= OnMidiMessage;
        }

    }
}
