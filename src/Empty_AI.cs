// A unit left out of the team counts (it can still be targeted).
public class Empty_AI : AI {}
