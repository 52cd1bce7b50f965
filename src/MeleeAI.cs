// A foot soldier that fights with its held weapon.
public class MeleeAI : AI {}
