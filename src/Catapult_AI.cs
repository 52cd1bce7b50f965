/// <summary>
/// A catapult: a siege engine whose crew drives it at movementSpeed.
/// </summary>
public class Catapult_AI : Siege_AI {
}
