/*
 * Holds a group's id, name and tip, read once from a JSON node.
 */
using SimpleJSON;

public class Group {

    public Group(JSONNode data)
    {
        id = data["g_id"].AsInt;
        name = data["name"].Value;
        tip = data["tip"].Value;
    }

    public int id { get; private set; }
    public string name { get; private set; }
    public string tip { get; private set; }
}
