/*
 * A puzzle entry in the list. InitPuzzle shows its index, move limit, star rating and solved
 * status, and OnPlayPuzzlesMap copies its FEN and move limit into GameStage before starting play.
 */
using UnityEngine;
public class ScrollItem : MonoBehaviour {

	[HideInInspector]
	public int maxMove, rating;
	public UILabel lbIndex, lbMove;
	public GameObject lbStatusInComplete;
	public GameObject lbStatusSolved;
	public UI2DSprite[] starRating;
	[HideInInspector]
	public string fen = string.Empty;
	public void InitPuzzle()
	{
		lbIndex.text = transform.name;
		lbMove.text = maxMove.ToString();
		CalculatorDifficultyRating();
		// Solved state is stored in PlayerPrefs with the FEN string itself as the key; 1 means
		// solved, and a missing key reads as 0.
		if (PlayerPrefs.GetInt(fen, 0) == 1) {
			lbStatusSolved.SetActive(true);
			lbStatusInComplete.SetActive(false);
		} else {
			lbStatusSolved.SetActive(false);
			lbStatusInComplete.SetActive(true);
		}
		
	}

	private void CalculatorDifficultyRating()
	{
		// A rating n from 1 to 5 colours the first n stars white and the rest black; any other
		// value, such as 0 or 7, lights one star as for 1.
		switch(rating)
		{
			case 1:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i == 0) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;
			
			case 2:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i <= 1) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;
			
			case 3:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i <= 2) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;
			
			case 4:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i <= 3) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;
			
			case 5:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i <= 4) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;

			default:
			for(int i=0;i<starRating.Length;i++)
			{
				if (i == 0) {
					starRating[i].color = Color.white;
				} else {
					starRating[i].color = Color.black;
				}
			}
			break;

		}
	}

	public void OnRemoveMe()
	{
		DestroyImmediate(gameObject);
	}
	public void OnPlayPuzzlesMap()
	{
		// The GameStage statics are set before GameController is called, so they are already in
		// place when it runs.
		GameStage.StartingFen = fen;
        GameStage.maxMove = maxMove;
        
        GameController.instance.OnBtnPuzzlesPlayPressed();
	}
}
