/// <summary>
/// A hwacha: a siege engine whose rockets fly at the manning player's wide TargetPoint marker.
/// </summary>
public class Hwacha_AI : Siege_AI {
}
