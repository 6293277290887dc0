// Same order as the clips given to AudioManager.
public enum SoundFX
{
	Click,
	Engine
}
