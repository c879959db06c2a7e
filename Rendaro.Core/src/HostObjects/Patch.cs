/*
 * Base class for script patches. Scripts call its protected helpers for audio input and output,
 * sending and receiving MIDI, timing tests, randomness, scheduling, voices and callbacks.
 * Initialize must run before most members are used. It copies PatchInfo and the shared managers
 * from the runtime scope's MostFuture, optionally registers the patch, and fills each
 * Patch-subclass field with a child patch built by the patch builder. Most helpers only forward to
 * those managers or to the scheduler, audio, MIDI or logger objects.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Rendaro.AudioMidi;
using Rendaro.Logging;
using Rendaro.Midi;
using Utils;
using Utils.CtorSubstitution;
using Utils.Documentation;

namespace Rendaro.HostObjects
{
	//--------------------------------------------------------------------------------- Patch (Base)

	/// <summary>
	///     Provides base functionality that can be used inside a script. The methods and
	///     properties from patch can be called directly.
	/// </summary>
	[Doc(Category = "Builtin Functions", Summary = "Provides base functionality that can be used inside a script. The methods and properties from patch can be called directly.")]
	public class Patch
	{
		[Ignore]
		readonly Patch _parent;
		[Ignore]
		readonly string _memberName;
		/// <summary>
		/// When true, Initialize registers this patch with the PatchManager under _parent and
		/// _memberName. Fields filled by Initialize get true; Create&lt;T&gt; passes false.
		/// </summary>
		readonly bool _registerPatch;
		readonly RuntimeScope _runtimeScope;
		readonly PatchBuilder _patchBuilder;
		readonly IUserLogger _logger;
		/// <summary>
		/// Not readonly, because Initialize fills it from MostFuture, as it does the managers
		/// below. Until then they are not set.
		/// </summary>
		PatchInfo _patchInfo;
		readonly IAudio _audio;
		readonly IMidi _midi;
		MidiCallbackManager _midiCallbackManager;
		readonly Scheduler _scheduler;
		VoiceManager _voiceManager;
		/// <summary>
		/// Seeded from the hash of the current time, so patches built at different clock values get
		/// different sequences, while patches built at the same value share one.
		/// </summary>
		readonly Random _random = new Random(DateTime.Now.GetHashCode());
		Note96CallbackController _note96CallbackController;
		KeyboardCallbackManager _keyboardCallbackManager;
		TransportRegistrar _transportRegistrar;

		/// <summary>
		/// Empty is built with no parent and no managers, and the static constructor does not call
		/// Initialize on it.
		/// </summary>
		static Patch()
		{
			Empty = new Patch();
		}

		public static Patch Empty { get; private set; }

		protected Patch(Patch parent = null, string memberName = null, bool registerPatch = false)
		{
			// Stores only the hierarchy data; every manager arrives later in Initialize.
			_parent = parent;
			_memberName = memberName;
			_registerPatch = registerPatch;
		}

		internal PatchInfo PatchInfo
		{
			get { return _patchInfo; }
		}

		internal void Initialize()
		{
			// All managers come from MostFuture, so patches initialized against the same scope
			// share them. The helpers that use them depend on Initialize having run.
			_patchInfo = _runtimeScope.MostFuture.PatchInfo;
			_voiceManager = _runtimeScope.MostFuture.VoiceManager;
			_transportRegistrar = _runtimeScope.MostFuture.TransportRegistrar;
			_keyboardCallbackManager = _runtimeScope.MostFuture.KeyboardCallbackManager;
			_midiCallbackManager = _runtimeScope.MostFuture.MidiCallbackManager;
			_note96CallbackController = _runtimeScope.MostFuture.Note96CallbackController;
			// This patch is registered before its child fields are created below.
			if (_registerPatch)
				_runtimeScope.MostFuture.PatchManager.RegisterPatch(this, _parent, _memberName);

			// Each instance field whose type derives from Patch gets a new patch, with this as
			// parent, the field name as member name and registration on. A value already in the
			// field is replaced. A field typed exactly Patch, such as _parent, is skipped, because
			// IsSubclassOf excludes the type itself.
			GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).
				Where(it => it.FieldType.IsSubclassOf(typeof (Patch)))
					.ForEach(it => it.SetValue(this, Create(it.FieldType, it.Name, true)));
		}

		public virtual void Go()
		{
		}

		[Doc(Summary = "The current sample rate in Hz (for example: 44100).")]
		public double SampleRate
		{
			// These transport properties all read through the PatchInfo captured by Initialize.
			get { return _patchInfo.SampleRate; }
		}

		[Doc(Summary = "Indicates if the transport of the host (VST or standalone) is in playing state.")]
		public bool IsPlaying
		{
			get { return _patchInfo.IsPlaying; }
		}

		[Doc]
		public double Ppq
		{
			get { return _patchInfo.Ppq; }
		}

		[Doc]
		public double NextPpq
		{
			get { return _patchInfo.NextPpq; }
		}

		[Doc(Summary = "The current tempo of the host (VST or standalone) in BPM (TODO: genauer).")]
		public double SongTempo
		{
			get { return _patchInfo.SongTempo; }
		}

		[Doc(Summary = "The current transport position in number of samples.")]
		public double SamplePos
		{
			get { return _patchInfo.SamplePos; }
		}

		[Doc(Summary = "The current transport position.")]
		public Position Pos
		{
			get { return _patchInfo.Pos; }
		}

		//---------------------------------------------------------------------- Audio-Input & Audio-Output

		[Doc(Summary = "Pass the given value to the output channel specified by the channelIndex. If there is no physical output available, the method call is ignored.")]
		protected void Out(int channelIndex, double value)
		{
			// Forwards unchanged; any check on channelIndex is left to the audio object.
			_audio.SetChannelValue(channelIndex, value);
		}

		[Doc(Summary = "Gets the current value of the specified channel. If there is no physical input available, 0 is returned.")]
		protected double In(int channelIndex)
		{
			return _audio.GetChannelValue(channelIndex);
		}

		//---------------------------------------------------------------------- Callbacks

		[Doc(Summary = "Registers a callback that is called when a note on midi event is received. The NoteOnMessage holds information about the midi message. Use the given CallbackControl to cancel the callback registration.")]
		protected CallbackControl NoteOn(Action<NoteOnMessage, CallbackControl> callback)
		{
			// Both NoteOn overloads register on the same controller and return its
			// CallbackControl.
			return _midiCallbackManager.NoteOnController.Register(callback);
		}

		[Doc(Summary = "Registers a callback that is called when a note on midi event is received. The NoteOnMessage holds information about the midi message.")]
		protected CallbackControl NoteOn(Action<NoteOnMessage> callback)
		{
			return _midiCallbackManager.NoteOnController.Register(callback);
		}

		[Doc(Summary = "Registers a callback that is called when a note off midi event is received. The NoteOffMessage holds information about the midi message. Use the given CallbackControl to cancel the callback registration.")]
		protected CallbackControl NoteOff(Action<NoteOffMessage, CallbackControl> callback)
		{
			return _midiCallbackManager.NoteOffController.Register(callback);
		}

		[Doc(Summary = "Registers a callback that is called when a note off midi event is received. The NoteOffMessage holds information about the midi message.")]
		protected CallbackControl NoteOff(Action<NoteOffMessage> callback)
		{
			return _midiCallbackManager.NoteOffController.Register(callback);
		}

		[Doc(Summary = "Registers a callback that is called when a control change midi event is received. The ControlChangeMessage holds information about the midi message. Use the given CallbackControl to cancel the callback registration.")]
		protected CallbackControl ControlChange(Action<ControlChangeMessage, CallbackControl> callback)
		{
			// Control change callbacks use their own controller, separate from note on and note
			// off.
			return _midiCallbackManager.ControlChangeController.Register(callback);
		}

		[Doc(Summary = "Registers a callback that is called when a control change midi event is received. The ControlChangeMessage holds information about the midi message.")]
		protected CallbackControl ControlChange(Action<ControlChangeMessage> callback)
		{
			return _midiCallbackManager.ControlChangeController.Register(callback);
		}

		[Doc(Summary = "Sends a NoteOn midi message to the host.", Example = "NoteOn(50, 0, 127")]
		protected void NoteOn(int pitch, int channel = 0, int velocity = 127, int midiDeviceNumber = -1)
		{
			// Channel and pitch are cast to their types and velocity to byte, which wraps in an
			// unchecked context (300 becomes 44). DeltaFrames from the current PatchInfo is
			// stamped on the message.
			_midi.SendMidiMessage(new NoteOnMessage((Channel) channel, (Pitch) pitch, (byte) velocity, midiDeviceNumber, _patchInfo.DeltaFrames));
		}

		[Doc(Summary = "Sends a NoteOff midi message to the host.", Example = "NoteOff(0, 50, 127")]
		protected void NoteOff(int pitch = 0, int channel = 0, int velocity = 0, int midiDeviceNumber = -1)
		{
			// Unlike NoteOn, velocity is passed as an int without a byte cast.
			_midi.SendMidiMessage(new NoteOffMessage((Channel) channel, (Pitch) pitch, velocity, midiDeviceNumber, _patchInfo.DeltaFrames));
		}

		[Doc(Summary = "Sends a NoteOn midi message to the host. After the given duration, NoteOff is automatically sent by the system.", Example = "NoteOnOff(0, 50, 127, Pos.AddNotes(24)")]
		protected void NoteOnOff(int pitch, Position duration, int channel = 0, int velocity = 127, int midiDeviceNumber = -1)
		{
			// The NoteOn goes out at once with the current DeltaFrames.
			_midi.SendMidiMessage(new NoteOnMessage((Channel) channel, (Pitch) pitch, (byte) velocity, midiDeviceNumber, _patchInfo.DeltaFrames));
			// The NoteOff is scheduled relative to the song position at the time of this call, for
			// the same device as the NoteOn.
			FromNow(duration, () => NoteOff(pitch, channel, velocity, midiDeviceNumber));
		}

		[Doc(Summary = "Sends a ControlChange midi message to the host. See here for the control value: http://www.indiana.edu/~emusic/cntrlnumb.html", Example = "CC(0, 20, 127")]
		protected void CC(int control, int value, int channel = 0, int midiDeviceNumber = -1)
		{
			// Control and value are both cast to byte.
			_midi.SendMidiMessage(new ControlChangeMessage((Channel) channel, (byte) control, (byte) value, midiDeviceNumber, _patchInfo.DeltaFrames));
		}

		//---------------------------------------------------------------------- Time relar functions

		[Doc(Summary = "TODO")]
		protected bool IsAtPos(double position)
		{
			// True only in the block whose range is [Ppq, NextPpq), and false while stopped. For
			// Ppq 4.0 and NextPpq 4.01, position 4.0 matches here, while 4.01 can match only in
			// the next block.
			return IsPlaying && (position > Ppq && position < NextPpq || position == Ppq);
		}

		[Doc(Summary = "Indicates if the song position is at the exact position as given by note. Note is a value from 0..1 related to the length of one bar.")]
		protected bool IsAtNote(double note)
		{
			// The note is divided by 4 and compared with the fractional part of the quarter-note
			// position. Note 1 becomes 0.25 and matches when Ppq 2.24 and NextPpq 2.26 straddle
			// it.
			note /= 4;
			var ppqToRecv = Ppq - (int) Ppq;
			var nextPpqToRecv = NextPpq - (int) NextPpq;
			// A block that wraps past a whole quarter has a next fraction smaller than its current
			// one: there the note hits after the current fraction or before the next one.
			var inBlock = nextPpqToRecv < ppqToRecv ? note > ppqToRecv || note < nextPpqToRecv : note > ppqToRecv && note < nextPpqToRecv;
			// Wrap example: Ppq 2.99 and NextPpq 3.01 give fractions 0.99 and about 0.01, so note
			// 0 matches through note < 0.01. The equality test catches an exact hit on the block
			// start.
			return IsPlaying && (inBlock || note == ppqToRecv);
		}

		//---------------------------------------------------------------------- Random functions

		[Doc(Summary = "Returns a random number between 0 (including) and 1 (excluding).")]
		protected double Random()
		{
			// All random helpers draw from this patch's own _random.
			return _random.NextDouble();
		}

		[Doc(Summary = "Returns a random number between 0 (including) and the maximum int value.")]
		protected int RandomInt()
		{
			return _random.Next();
		}

		[Doc(Summary = "Returns a random number between 'from' (including) and 'to' (excluding).")]
		protected double Random(double from, double to)
		{
			// Scales a draw from [0,1) onto the range: from 2, to 5 and a draw of 0.5 give 3.5. If
			// to is below from, results fall in (to, from].
			return ((to - from) * _random.NextDouble()) + from;
		}

		[Doc(Summary = "Returns a random number between 'from' (including) and 'to' (excluding).")]
		protected int RandomInt(int from, int to)
		{
			// System.Random.Next throws ArgumentOutOfRangeException when from exceeds to, and
			// returns from when the two are equal.
			return _random.Next(from, to);
		}

		[Doc(Summary = "Returns a random element from the given array. If the array is empty, 0 is returned.")]
		protected double Pick(params double[] elements)
		{
			// The index is uniform in [0, Length). An empty array returns 0 instead of indexing.
			return elements.Length == 0 ? 0 : elements[_random.Next(0, elements.Length)];
		}

		[Doc(Summary = "Returns a random element from the given array. If the array is empty, 0 is returned.")]
		protected int PickInt(params int[] elements)
		{
			return elements.Length == 0 ? 0 : elements[_random.Next(0, elements.Length)];
		}

		//---------------------------------------------------------------------- Other helper functions

		[Doc(Summary = "Returns true in 'propability' % of all cases. Propability is a value between 0.0 and 1.0.")]
		protected bool Prop(double propability)
		{
			// NextDouble lies in [0,1), so 0 or less never succeeds and 1 or more always does.
			// With 0.25, draws below 0.25 succeed.
			return _random.NextDouble() < propability;
		}

		[Doc(Summary = "Returns true in 'propability' % of all cases and executes the given function. Propability is a value between 0.0 and 1.0.")]
		protected bool Prop(double propability, Action del)
		{
			// del runs only on success, and the return value reports whether it ran.
			if (Prop(propability))
			{
				del();
				return true;
			}

			return false;
		}

		[Doc(Summary = "Applies a linear mapping of 'value', defined by the linear function that goes through P(x1, y1) and P(x2, y2).")]
		protected double Map(double x1, double y1, double x2, double y2, double value)
		{
			return MathHelper.Map(x1, y1, x2, y2, value);
		}

		//---------------------------------------------------------------------- FromNow (Functions in time)

		[Doc(Summary = "Executes the given function after the time elapsed by the given bar and note96. If the transport is in loop, TODO")]
		protected void FromNow(int bar, int note96, Action del, bool removeWhenTransportHasStopped = true)
		{
			// bar and note96 are packed into one Position, so this overload follows the same path
			// as the Position overload below.
			_scheduler.Schedule(
				new ScheduleInfo(this, Pos,
					new Position(bar, note96),
					del, removeWhenTransportHasStopped));
		}

		[Doc(Summary = "Executes the given function after the time elapsed by the given duration. If the transport is in loop, TODO")]
		protected void FromNow(Position duration, Action del, bool removeWhenTransportHasStopped = true)
		{
			// The current Pos is captured now as the start. When and whether del runs is left to
			// the scheduler, which gets that start, the duration and
			// removeWhenTransportHasStopped.
			_scheduler.Schedule(
				new ScheduleInfo(this, Pos,
					duration,
					del, removeWhenTransportHasStopped));
		}

		//---------------------------------------------------------------------- Voices

		[Doc(Summary = "TODO: StopsWhenParentStops - Creates a new voice with the given callback and returns a CallbackControl for that voice. The voice is scheduled by the current sample rate.")]
		protected Voice Voice(Action del, bool stopWhenParentStops = true)
		{
			// The parameterless callback is wrapped, so the CallbackControl the voice hands in is
			// dropped. Every overload chains down to the four-argument one.
			return Voice(v => del(), stopWhenParentStops);
		}

		[Doc(Summary = "Creates a new voice with the given callback and returns a CallbackControl for that voice. The voice is scheduled by the given sample rate in Hz. Example: '400' means: The callback will run 400 times per second. If the sample rate is higher than the current autio sample rate, the autio smaple rate is used.")]
		protected Voice Voice(double hz, Action del, bool stopWhenParentStops = true)
		{
			return Voice(hz, v => del(), stopWhenParentStops);
		}

		[Doc(Summary = "Creates a new voice with the given callback and returns a CallbackControl for that voice. The voice is scheduled by the current sample rate. The CallbackControl is passed to the callback function so that it can be accessed from inside the callback.")]
		protected Voice Voice(Action<CallbackControl> del, bool stopWhenParentStops = true)
		{
			// With no sample rate yet (0), the voice is asked to run at 44100 Hz, while the real
			// SampleRate, even 0, is still passed on below.
			return Voice(SampleRate == 0 ? 44100 : SampleRate, del, stopWhenParentStops);
		}

		[Doc(Summary = "Creates a new voice with the given callback and returns a CallbackControl for that voice. The voice is scheduled by the given sample rate. If the sample rate is higher than the current autio sample rate, the autio smaple rate is used. The CallbackControl is passed to the callback function so that it can be accessed from inside the callback.")]
		protected Voice Voice(double hz, Action<CallbackControl> del, bool stopWhenParentStops = true)
		{
			// The Voice receives the manager, the audio rate and the requested rate together.
			return new Voice(_voiceManager, SampleRate, hz, del, stopWhenParentStops);
		}

		//---------------------------------------------------------------------- Note96

		[Doc(Summary = "Calls the given callback when there is a change in the 96th note. The CallbackControl is passed to the callback function so that it can be accessed from inside the callback.")]
		protected CallbackControl Note96(Action<CallbackControl> callback)
		{
			// Both Note96 overloads register on the shared Note96 controller taken from
			// MostFuture.
			return _note96CallbackController.Register(callback);
		}

		[Doc(Summary = "Calls the given callback when there is a change in the 96th note.")]
		protected CallbackControl Note96(Action callback)
		{
			return _note96CallbackController.Register(callback);
		}

		//---------------------------------------------------------------------- Connect

		internal Action ConnectCallback { get; private set; }

		[Doc(Summary = "The connect callback is executed each sample cycle after all voices of all patches have been executed. Use this callback to mix voices and route values to the output. There can only be one connect callback specified. The connect callback is executed only on the top-level patch. If a patch acts like sub-patch, the callback is not executed.")]
		protected void Connect(Action callback)
		{
			// Each call replaces the previous callback, so only the last one is kept.
			ConnectCallback = callback;
		}

		//---------------------------------------------------------------------- Keyboard

		[Doc(Summary = "Register a key down callback that is called when a key on the computer keyboard is pressed. The given KeyEventArgs is defined here: http://msdn.microsoft.com/de-de/library/system.windows.input.keyeventargs.aspx")]
		protected CallbackControl KeyDown(Action<KeyEventArgs> callback)
		{
			// Key callbacks go to the shared keyboard manager; KeyDown and KeyUp use separate
			// controllers.
			return _keyboardCallbackManager.KeyDownCallbackController.Register(callback);
		}

		[Doc(Summary = "Register a key down callback that is called when a key on the computer keyboard is pressed. The CallbackControl is passed to the callback function so that it can be accessed from inside the callback. The given KeyEventArgs is defined here: http://msdn.microsoft.com/de-de/library/system.windows.input.keyeventargs.aspx")]
		protected CallbackControl KeyDown(Action<KeyEventArgs, CallbackControl> callback)
		{
			return _keyboardCallbackManager.KeyDownCallbackController.Register(callback);
		}

		[Doc(Summary = "Register a key up callback that is called when a key on the computer keyboard is pressed. The given KeyEventArgs is defined here: http://msdn.microsoft.com/de-de/library/system.windows.input.keyeventargs.aspx")]
		protected CallbackControl KeyUp(Action<KeyEventArgs> callback)
		{
			return _keyboardCallbackManager.KeyUpCallbackController.Register(callback);
		}

		[Doc(Summary = "Register a key up callback that is called when a key on the computer keyboard is pressed. The CallbackControl is passed to the callback function so that it can be accessed from inside the callback. The given KeyEventArgs is defined here: http://msdn.microsoft.com/de-de/library/system.windows.input.keyeventargs.aspx")]
		protected CallbackControl KeyUp(Action<KeyEventArgs, CallbackControl> callback)
		{
			return _keyboardCallbackManager.KeyUpCallbackController.Register(callback);
		}

		//---------------------------------------------------------------------- Transport callback

		[Doc(Summary = "The given callback is executed when the transport has started.")]
		protected void Started(Action callback)
		{
			// Started and Stopped callbacks go to the shared transport registrar and return
			// nothing to the caller.
			_transportRegistrar.RegisterStartedCallback(callback);
		}

		[Doc(Summary = "The given callback is executed when the transport has stopped.")]
		protected void Stopped(Action callback)
		{
			_transportRegistrar.RegisterStoppedCallback(callback);
		}

		//---------------------------------------------------------------------- Action

		protected Action Action(Action del)
		{
			// The Action and Func helpers return the delegate unchanged. Their parameter type
			// gives a lambda its delegate type, so a script can write var f = Action(() => ...).
			return del;
		}

		protected Action<T1> Action<T1>(Action<T1> del)
		{
			return del;
		}

		protected Action<T1, T2> Action<T1, T2>(Action<T1, T2> del)
		{
			return del;
		}

		protected Action<T1, T2, T3> Action<T1, T2, T3>(Action<T1, T2, T3> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4> Action<T1, T2, T3, T4>(Action<T1, T2, T3, T4> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5> Action<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5, T6> Action<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5, T6, T7> Action<T1, T2, T3, T4, T5, T6, T7>(Action<T1, T2, T3, T4, T5, T6, T7> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5, T6, T7, T8> Action<T1, T2, T3, T4, T5, T6, T7, T8>(Action<T1, T2, T3, T4, T5, T6, T7, T8> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> Action<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9> del)
		{
			return del;
		}

		protected Action<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> Action<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Action<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> del)
		{
			return del;
		}

		//---------------------------------------------------------------------- Func

		protected Func<T1> Func<T1>(Func<T1> del)
		{
			// Here T1 is the result type; in every Func helper the last type argument is the
			// result.
			return del;
		}

		protected Func<T1, T2> Func<T1, T2>(Func<T1, T2> del)
		{
			return del;
		}

		protected Func<T1, T2, T3> Func<T1, T2, T3>(Func<T1, T2, T3> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4> Func<T1, T2, T3, T4>(Func<T1, T2, T3, T4> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5> Func<T1, T2, T3, T4, T5>(Func<T1, T2, T3, T4, T5> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6> Func<T1, T2, T3, T4, T5, T6>(Func<T1, T2, T3, T4, T5, T6> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6, T7> Func<T1, T2, T3, T4, T5, T6, T7>(Func<T1, T2, T3, T4, T5, T6, T7> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6, T7, T8> Func<T1, T2, T3, T4, T5, T6, T7, T8>(Func<T1, T2, T3, T4, T5, T6, T7, T8> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6, T7, T8, T9> Func<T1, T2, T3, T4, T5, T6, T7, T8, T9>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10> del)
		{
			return del;
		}

		protected Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>(Func<T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11> del)
		{
			return del;
		}

		[Doc(Summary = "TODO: Voicing Hierarchy - Creates a new patch specified by the given type T. Use the #i directive to include other patchces. TODO: Patches are auto-created. When you use this method explicitely, some things wont work because the patch is not registered.", Example = "var myPatch = Create&lt;MyPatch&gt;();")]
		protected T Create<T>() where T: Patch
		{
			// Passes no member name and registration off. The patch gets this as parent but is not
			// registered, unlike the fields filled by Initialize.
			return (T) Create(typeof (T), null, false);
		}

		object Create(Type patchType, string memberName, bool registerPatch)
		{
			// Shared by Create<T> and Initialize; the builder always receives this patch as
			// parent.
			return _patchBuilder.ResolvePatch(patchType, this, memberName, registerPatch);
		}

		//---------------------------------------------------------------------- Misc

		[Doc(Summary = "Logs a message to the log window. This can be used for debugging purpose.")]
		public void Log(object message, bool suppressEqualMessages = false)
		{
			// A null message logs the text null, a string passes through unchanged, and any other
			// object is logged by its ToString. suppressEqualMessages is forwarded to the logger.
			_logger.Log(message == null ? "null" : (message as string ?? message.ToString()), suppressEqualMessages);
		}

		//---------------------------------------------------------------------- Dispose

		internal void Dispose()
		{
		}
	}
}
