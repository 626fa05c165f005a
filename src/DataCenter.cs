/// <summary>
/// Callback with no arguments or result, to run when audio playback ends.
/// </summary>
public delegate void AudioPlayEnd();
