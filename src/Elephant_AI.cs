// A war elephant; cutting hits only kill it when its health runs out.
public class Elephant_AI : AI {}
