/*
 * Builds the puzzle list from the Data/ChessMap resource. Awake keeps a single instance, and Start
 * deserializes the JSON into a dictionary and fills one ScrollItem per entry. It then repositions
 * the grid, resets the scroll view and hides the loading indicator.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class JsonParseMap : MonoBehaviour {

	string mMap;
	public Dictionary<string, ChessPuzzleData> mList;
	public static JsonParseMap instance;
	private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(this.gameObject);
        }
    }
    void Start () 
	{
		TextAsset mapAsset = (TextAsset)Resources.Load("Data/ChessMap");
		mMap = mapAsset.text;
		
		mList = JsonConvert.DeserializeObject<Dictionary<string, ChessPuzzleData>>(mMap);
		GameObject.Find("Grid").GetComponent<UIGrid>().sorting = UIGrid.Sorting.Custom;
		// Items are named by a 1-based counter in dictionary enumeration order and then found by
		// that name, so LoadPuzzleMap must create an object with that name. int.Parse throws on
		// non-numeric move or rating text.
		int i=0;
		foreach(KeyValuePair<string, ChessPuzzleData> d in mList)
		{
			i++;
			DynamicListPuzzleMap.instance.LoadPuzzleMap(i.ToString());
			ScrollItem item = GameObject.Find(i.ToString()).GetComponent<ScrollItem>();
			item.fen = d.Value.puzzle_fen;
			item.maxMove = int.Parse(d.Value.puzzle_max_moves);
			item.rating = int.Parse(d.Value.puzzle_rating);
			item.InitPuzzle();
		}
		GameObject.Find("Grid").GetComponent<UIGrid>().repositionNow = true;
		GameObject.Find("Grid").GetComponent<UIGrid>().Reposition();
		GameObject.Find("ScrollView").GetComponent<UIScrollView>().ResetPosition();
		LoadingIndicator.instance.HideLoading();
	}
}
