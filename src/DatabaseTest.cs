/*
 * On Start, sends a forceMemorised database request with a uid and an mid. It then lists the
 * returned entries in the output text grouped by rank: Memorised first, then Learned, then
 * Learning. Request errors go to the Unity error log.
 */
using System.Collections.Generic;
using System.Linq;
using JSONSharp;
using JSONSharp.Values;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class DatabaseTest : MonoBehaviour
{

    [SerializeField]
    private Text output;

    /// <summary>
    /// Pairs an m_id with its rank string and prints it as "id: rank".
    /// </summary>
    private class DatabaseTestOb
    {
        public int id { get; private set; }
        public string rank { get; private set; }

        public DatabaseTestOb(int id, string rank)
        {
            this.id = id;
            this.rank = rank;
        }

        public override string ToString()
        {
            return id + ": " + rank;
        }
    }

	private void Start () {
        Dictionary<string, JSONValue> data = new Dictionary<string, JSONValue>()
        {
            {"uid", new JSONNumberValue(16) },
            {"mid", new JSONNumberValue(1) }
        };
        var jObj = APIInterface.CreateRequest("database", "forceMemorised", data);

        // OnData receives the parsed response, and the lambda logs any error.
        APIInterface.MakeAPIRequest(jObj,OnData,error => Debug.LogError(error));
    }

    private void OnData(JSONNode data)
    {
        List<DatabaseTestOb> ranks = new List<DatabaseTestOb>();

        foreach(JSONNode n in data.Childs)
        {
            DatabaseTestOb o = new DatabaseTestOb(
                n["m_id"].AsInt,
                n["rank"].Value);

            ranks.Add(o);
        }

        // Clearing first lets the three loops below append their lines in rank order.
        output.text = string.Empty;

        // Ranks other than these three are read but never shown, and within each rank the response
        // order is kept.
        foreach (DatabaseTestOb o in ranks.Where(o => o.rank == "Memorised"))
        {
            output.text += o.ToString() + "\n";
        }

        foreach (DatabaseTestOb o in ranks.Where(o => o.rank == "Learned"))
        {
            output.text += o.ToString() + "\n";
        }

        foreach (DatabaseTestOb o in ranks.Where(o => o.rank == "Learning"))
        {
            output.text += o.ToString() + "\n";
        }
    }
}
