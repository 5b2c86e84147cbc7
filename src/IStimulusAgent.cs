/// <summary>
/// Agent that declares its accepted stimulus types as an int and receives a Stimulus by ref.
/// </summary>
public interface IStimulusAgent
{
	int validStimulusTypes { get; }
	void RecieveStimulus(ref Stimulus s);
}
