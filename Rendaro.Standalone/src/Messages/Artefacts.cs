namespace Rendaro.Standalone.Messages
{
	/// <summary>
	/// Carries the requested tempo; PortAudioEngine stores it unchanged as SongTempo.
	/// </summary>
	internal class SongTempoChangeRequestMessage
	{
		public SongTempoChangeRequestMessage(double value)
		{
			Value = value;
		}

		public double Value { get; private set; }
	}

	internal class TransportPauseRequestMessage
	{
	}

	internal class TransportPausingMessage
	{
	}

	internal class TransportPlayingMessage
	{
	}

	internal class TransportPlayRequestMessage
	{
	}

	/// <summary>
	/// Asks for the transport to go back to sample 0.
	/// </summary>
	internal class TransportGotoStartRequestMessage
	{
	}
}
