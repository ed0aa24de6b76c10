/// <summary>
/// Serializable puzzle record; position, move limit and rating are all held as strings.
/// </summary>
[System.Serializable]
public class   ChessPuzzleData    {
	public string puzzle_fen;
	public	string	puzzle_max_moves;
    public	string	puzzle_rating;
}
