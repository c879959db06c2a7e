/*
 * Bridges the MidiDotNet device library to Rendaro's MIDI types in both directions. Choosing a
 * device through SetInputDevice or SetOutputDevice first releases the previous one and then opens
 * the new one. Input devices also get note-on, note-off and control-change handlers and start
 * receiving. Incoming events are converted and raised through OnMessage; any exception is logged
 * and reported to the ensemble runner instead of propagating. Outgoing messages go through the
 * base class first, then are cast to the library's types and sent to the open output device, if
 * there is one.
 */
using System;
using System.Linq;
using Rendaro.AudioMidi;
using Rendaro.Logging;
using Rendaro.Midi;
using MidiDotNet;
using Utils.Messaging;
using Rendaro;

namespace Rendaro.Standalone.MidiDotNetStuff
{
   public class DotNetMidi : MidiBase, IDisposable
	{
	   public override event Action<MidiMessage> OnMessage;
	   public event MessageEventHandler SendMessage;

	   private readonly IUserLogger _logger;
		private readonly IEnsembleRunner _ensembleRunner;

		public InputDevice InputDevice { get; private set; }
		public OutputDevice OutputDevice { get; private set; }

	   /// <summary>
	   /// Picks the first installed device for each direction. When none is installed,
	   /// FirstOrDefault yields null and that direction stays disconnected.
	   /// </summary>
	   public void UseDefaults()
	   {
	      SetInputDevice(InputDevice.InstalledDevices.FirstOrDefault());
	      SetOutputDevice(OutputDevice.InstalledDevices.FirstOrDefault());
	   }

	   public void SetInputDevice(InputDevice device)
		{	
		   DisconnectInputDevice();

		   InputDevice = device;

		   // A null device leaves input disconnected after the previous device was released.
		   // Handlers are attached before StartReceiving, so the first received events already
		   // have subscribers.
		   if (InputDevice != null) {
		      InputDevice.NoteOn += OnInputDeviceOnNoteOn;
		      InputDevice.NoteOff += OnInputDeviceOnNoteOff;
		      InputDevice.ControlChange += OnInputDeviceOnControlChange;

		      InputDevice.Open();
		      InputDevice.StartReceiving(null);
		   } 
		}
		
		public void SetOutputDevice(OutputDevice device)
		{			
		   DisconnectOutputDevice();

		   OutputDevice = device;

		   if (OutputDevice != null) {
		      OutputDevice.Open();
		   }
		}

	   public override void SendMidiMessage(MidiMessage message)
		{
		   base.SendMidiMessage(message);
		   if (OutputDevice == null) return;
		   // Only these three message types are mapped to the device library. Any other type
		   // throws here, after the base class has already been given the message.
		   if (message is Rendaro.Midi.NoteOnMessage) {
		      var msg = message as Rendaro.Midi.NoteOnMessage;
		      OutputDevice.SendNoteOn((MidiDotNet.Channel)msg.Channel.Value, (MidiDotNet.Pitch)msg.Pitch.Value, msg.Velocity);
		   } else if (message is Rendaro.Midi.NoteOffMessage) {
		      var msg = message as Rendaro.Midi.NoteOffMessage;
		      OutputDevice.SendNoteOff((MidiDotNet.Channel)msg.Channel.Value, (MidiDotNet.Pitch)msg.Pitch.Value, msg.Velocity);
		   } else if (message is Rendaro.Midi.ControlChangeMessage) {
		      var msg = message as Rendaro.Midi.ControlChangeMessage;
		      OutputDevice.SendControlChange((MidiDotNet.Channel)msg.Channel.Value, (Control)msg.Control, msg.Value);
		   } else {
		      throw new Exception("Could not send midi message - message unknown: " + message);
		   }			
		}

		private void OnInputDeviceOnNoteOn(MidiDotNet.NoteOnMessage msg)
		{
		   DispatchMidiMessage(() => new Rendaro.Midi.NoteOnMessage((Rendaro.Midi.Channel)msg.Channel, (Rendaro.Midi.Pitch)msg.Pitch, (byte)msg.Velocity));
		}

		private void OnInputDeviceOnNoteOff(MidiDotNet.NoteOffMessage msg)
		{
		   DispatchMidiMessage(() => new Rendaro.Midi.NoteOffMessage((Rendaro.Midi.Channel)msg.Channel, (Rendaro.Midi.Pitch)msg.Pitch, (byte)msg.Velocity));
		}

	   private void OnInputDeviceOnControlChange(MidiDotNet.ControlChangeMessage msg)
	   {
	      DispatchMidiMessage(() => new Rendaro.Midi.ControlChangeMessage((Rendaro.Midi.Channel) msg.Channel, (byte) msg.Control, (byte) msg.Value));
	   }

	   /// <summary>
	   /// The message is built inside the guarded call, so conversion errors are also logged and
	   /// reported. It is only built when OnMessage has a subscriber.
	   /// </summary>
	   private void DispatchMidiMessage(Func<MidiMessage> createMessage)
	   {
	      InvokeAndStopOnError(() => {
	         if (OnMessage == null) return;
	         OnMessage(createMessage());
	      });
	   }

	   private void InvokeAndStopOnError(Action del)
		{
			try {
				del();
			} catch (Exception e) {
				_logger.Log("Error in Midi Callback handling: " + e, false);
				_ensembleRunner.ReportRuntimeError(e);
			}
		}

		public void Dispose()
		{
			DisconnectInputDevice();
			DisconnectOutputDevice();
		}

		/// <summary>
		/// Stops, closes and detaches this instance's handlers from the released device. With no
		/// device set it returns at once, so calling Dispose again does nothing.
		/// </summary>
		private void DisconnectInputDevice()
		{
			if (InputDevice == null) return;

			InputDevice.StopReceiving();
			InputDevice.Close();

			InputDevice.RemoveAllEventHandlers();

			InputDevice = null;
		}

		private void DisconnectOutputDevice()
		{
			if (OutputDevice == null) return;

			OutputDevice.Close();
			OutputDevice = null;
		}
	}
}
