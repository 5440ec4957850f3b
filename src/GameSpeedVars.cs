/// <summary>
/// Plain data holder with no behaviour; the game speed logic that reads it lives elsewhere.
/// </summary>
public class GameSpeedVars
{
	public float timeToAlter = 1f; // how long it will take to lerp to desired game speed

	public float desiredGameSpeed = 1f; // how fast to set the game speed
	
}
