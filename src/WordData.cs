/// <summary>
/// Holds a word's id, level, order and character count as read-only values set once by the
/// constructor.
/// </summary>
public class WordData {
	public WordData(int id, int level, int order, int numChars) {
        this.id = id;
        this.level = level;
        this.order = order;
        this.numChars = numChars;
    }

    public int id { get; private set; }
    public int level { get; private set; }
    public int order { get; private set; }
    public int numChars { get; private set; }
}
