/*
 * Builds and drives a 3D chess board in Unity on top of the Engine base class, whose position
 * (GetPieceAt, SideToPlay, IsInCheck) the scene objects mirror. Start lays out 64 square objects,
 * loads the starting FEN into the engine and places a model for each occupied square. After that
 * the models follow the engine in two ways: they are moved (UpdatePlayerPiece, or OnComputerPlayed
 * then UpdateBoard then UpdatePiece), or they are all destroyed and rebuilt (promotion, Undo,
 * Redo). Captured models are parked on two tables of 16 slots, each tagged with movingCounter so
 * that Undo can take it off again. OnTurnSwitched counts moves, decides who moves next in the
 * current mode, starts the computer when needed and updates the check marker, with mode flags read
 * from GameStage and Constants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using StansAssets.Animation;

/// <summary>
/// The engine's position is what InitBoard, GetToPromo, Undo and Redo rebuild from; squares and
/// piece models here only reflect it.
/// </summary>
public class ChessMap3D : Engine
{
    /// <summary>
    /// Passed unchanged to ComputerPlay each time the computer is to move in SinglePlayer or Puzzle
    /// mode.
    /// </summary>
    public int computerThinkingTime = 3;
    /// <summary>
    /// Start replaces this with GameStage.StartingFen before InitChess reads it, so a value set in
    /// the inspector does not reach the engine.
    /// </summary>
    public string startingFen = FEN.Default;
    /// <summary>
    /// Prefab sets that InitBoard draws from: white pieces come from whitePieces, black pieces from
    /// blackPieces.
    /// </summary>
    public PieceSet whitePieces;
    public PieceSet blackPieces;
    [HideInInspector]
    public Transform[] squaresObj;
    public Transform chessBoard;
    public GameObject squareObj;
    /// <summary>
    /// Sixteen slot anchors for captured models; counterPieceP1 is the next free slot. In
    /// SinglePlayer and Puzzle, captures made by White land in p1TablePiece and captures made by
    /// Black in p2TablePiece.
    /// </summary>
    public GameObject[] p1TablePiece = new GameObject[16];
    public GameObject[] p2TablePiece = new GameObject[16];
    public int myMoveFrom;
    [HideInInspector]
    public int dragingFrom;
    public GameObject highLight;
    public GameObject highLightRed;
    public GameObject clickEffect;
    /// <summary>
    /// King square last reported by IsInCheck. It is not cleared when the check ends; it only
    /// decides whether highLightR gets parked.
    /// </summary>
    Squares LastSquare = Squares.None;
    /// <summary>
    /// Next free index in p1TablePiece, which is also the number of models parked there. Undo
    /// counts it back down as it destroys them.
    /// </summary>
    private int counterPieceP1 = 0;
    private int counterPieceP2 = 0;
    public static ChessMap3D instance;
    /// <summary>
    /// Markers for the last move's from and to squares and for a king in check. Unused markers are
    /// parked far off the board, at (80,80,80), (80,90,80) and (80,100,80), rather than being
    /// deactivated.
    /// </summary>
    private GameObject highLightF;
    private GameObject highLightT;
    private GameObject highLightR;
    [HideInInspector]
    public GameObject clickE;
    private Vector2 origPieceSize = Vector2.zero;
    /// <summary>
    /// Tracks a single-player undo pair: 1 after the first half, then UndoRepeat runs the second
    /// half, which resets it to 0.
    /// </summary>
    private int undoCounter;
    /// <summary>
    /// Incremented by each OnTurnSwitched and decremented by each Undo that finds it above 0. Its
    /// value at capture time tags captured models in the kill lists.
    /// </summary>
    private int movingCounter;
    /// <summary>
    /// Squares of the latest move passed to OnComputerPlayed; UpdatePiece reads both.
    /// </summary>
    Squares LastSquareFrom = Squares.None;
    Squares LastSquareTo = Squares.None;
    /// <summary>
    /// One entry per model parked on the p1 table, holding movingCounter at the moment of capture.
    /// Undo matches these entries against the counter after decrementing it.
    /// </summary>
    ArrayList squareKillingIndexP1 = new ArrayList();
    ArrayList squareKillingIndexP2 = new ArrayList();
    void Start()
    {
		startingFen = GameStage.StartingFen;
		dragingFrom = -1;
		squaresObj = new Transform[64];
        // Lays out the board: square i goes to local position (-(i % 8), 0, i / 8), so files run
        // along -x and rows along +z. Example: i = 10 gives f = 2, r = 1 and position (-2, 0, 1).
        for (int i = 0; i < 64; i++)
        {
            
            int f = i % 8, r = i / 8;
            GameObject g = Instantiate(squareObj, Vector3.zero, Quaternion.identity) as GameObject;
            g.transform.SetParent(chessBoard);
            g.transform.localPosition = new Vector3(-1 * f, 0, 1 * r);

            //change squares color
            PieceMover pm = g.GetComponent<PieceMover>();
            // Each square's PieceMover gets its board index and a back reference to this manager.
            pm.index = i;
            pm.manager = this;
            // Adding r flips the colour pattern on each row. Example: i = 0 (r = 0) gives 0,
            // light; i = 8 (r = 1) gives 9, dark; i = 9 gives 10, light.
            if ((i + r) % 2 == 0)
            {
                Renderer rd = g.GetComponent<Renderer>();
                rd.material.color = new Color(179f/255f, 169f/255f, 144f/255f, 255f/255f);
            }
            else
            {
                Renderer rd = g.GetComponent<Renderer>();
                rd.material.color = new Color(48f /255f, 48f/255f, 48f/255f, 255f/255f);
            }

            squaresObj[i] = g.transform;
        }
        // The engine must hold the position before InitBoard runs, because InitBoard places models
        // from GetPieceAt.
        InitChess(startingFen);
        // Markers are created once, start at their off-board parking spots and are only moved
        // later.
        highLightF = Instantiate(highLight, new Vector3(80, 80, 80), Quaternion.identity) as GameObject;
        highLightF.name = "HF";
        highLightT = Instantiate(highLight, new Vector3(80, 90, 80), Quaternion.identity) as GameObject;
        highLightT.name = "HT";
        highLightR = Instantiate(highLightRed, new Vector3(80, 100, 80), Quaternion.identity) as GameObject;
        highLightR.name = "HR";

        clickE = Instantiate(clickEffect, new Vector3(80, 110, 80), Quaternion.identity) as GameObject;
        clickE.name = "CE";

        InitBoard();
	}

	void Awake()
	{
		// Keeps one board per scene: the first instance is kept in instance, and any later copy
		// destroys its own GameObject.
		if(instance == null)
		{
			instance = this;
		}else{
			Destroy(gameObject);
		}
	}

    /// <summary>
    /// Rebuilds every model from the engine; OnComputerPlayed invokes it 0.3 s after a promotion.
    /// Models are destroyed only on squares the engine reports occupied, so the scene must match
    /// the engine when it runs.
    /// </summary>
    public void GetToPromo()
    {
        for(int a=0;a<squaresObj.Length;a++){
            if(GetPieceAt(a) != Piece.EMPTY){
                Destroy(squaresObj[a].GetChild(0).gameObject);
            }
        }
        InitBoard();
    }

	/// <summary>
	/// Creates one model per occupied square from the engine's current position and leaves empty
	/// squares bare. It does not remove existing models, so callers other than Start destroy them
	/// first.
	/// </summary>
	void InitBoard()
	{
		for (int index = 0; index < 64; index++)
		{

			Piece piece = GetPieceAt(index);

            switch (piece)
            {
                case Piece.WHITE_PAWN:
                   CreatePiece(whitePieces.pawn, index);
                    break;
                case Piece.WHITE_BISHOP:
                    CreatePiece(whitePieces.bishop, index);
                    break;
                case Piece.WHITE_KNIGHT:
                    CreatePiece(whitePieces.knight, index);
                    break;
                case Piece.WHITE_ROOK:
                    CreatePiece(whitePieces.rook, index);
                    break;
                case Piece.WHITE_QUEEN:
                    CreatePiece(whitePieces.queen, index);
                    break;
                case Piece.WHITE_KING:
                    CreatePiece(whitePieces.king, index);
                    break;
                case Piece.BLACK_PAWN:
                    CreatePiece(blackPieces.pawn, index);
                    break;
                case Piece.BLACK_BISHOP:
                    CreatePiece(blackPieces.bishop, index);
                    break;
                case Piece.BLACK_KNIGHT:
                    CreatePiece(blackPieces.knight, index);
                    break;
                case Piece.BLACK_ROOK:
                    CreatePiece(blackPieces.rook, index);
                    break;
                case Piece.BLACK_QUEEN:
                    CreatePiece(blackPieces.queen, index);
                    break;
                case Piece.BLACK_KING:
                    CreatePiece(blackPieces.king, index);
                    break;
            }
            
		}
        
	}

    public void UpdateBoard()
    {
        UpdatePiece();
    }

    /// <summary>
    /// Mirrors a move given as two square indices. Online, it first hands both squares to
    /// ChessOnlineManager. It then moves the castling rook if the mover's castle flag is set, and
    /// finally sends any model found on the target square to a capture table.
    /// </summary>
    public void UpdatePlayerPiece(int lastSquareFrom, int lastSquareTo)
    {
        
        
        if (GameStage.gMode == GameStage.GMode.Online)
        {
            ChessOnlineManager.instance.moveFrom = lastSquareFrom;
            ChessOnlineManager.instance.moveTo = lastSquareTo;
            Debug.Log("p1:"+Constants.isPlayer1Castle+"-"+Constants.isPlayer2Castle);
            
            // Castling is detected after the engine moved the king. The king's target shows which
            // rook left: g1 or g8 for the h-side rook, else the a-side corner is empty. The flag is
            // cleared first, so the rook moves only once.
            if (Constants.isPlayer1Castle == true)
            {
                Debug.Log("P1 castle");
                Constants.isPlayer1Castle = false;
                       
                       if (lastSquareTo == (int)Squares.g1) {
                            // The rook is reparented at once while its 0.2 s tween still runs, so
                            // later lookups find it under f1.
                            GameObject rook = squaresObj[(int)Squares.h1].GetChild(0).gameObject;
                            iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f1].position.x, "y", squaresObj[(int)Squares.f1].position.y, "z", squaresObj[(int)Squares.f1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                
                            rook.transform.SetParent(squaresObj[(int)Squares.f1]);
                        } else if (GetPieceAt(Squares.a1) == Piece.EMPTY) {
                            GameObject rook = squaresObj[(int)Squares.a1].GetChild(0).gameObject;
                            iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d1].position.x, "y", squaresObj[(int)Squares.d1].position.y, "z", squaresObj[(int)Squares.d1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                            rook.transform.SetParent(squaresObj[(int)Squares.d1]);
                        }
            }
            if (Constants.isPlayer2Castle == true)
            {
                Debug.Log("P2 castle");
                Constants.isPlayer2Castle = false;
                        if (lastSquareTo == (int)Squares.g8)
                        {
                            GameObject rook = squaresObj[(int)Squares.h8].GetChild(0).gameObject;
                            iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f8].position.x, "y", squaresObj[(int)Squares.f8].position.y, "z", squaresObj[(int)Squares.f8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                            rook.transform.SetParent(squaresObj[(int)Squares.f8]);
                        }
                        else if (GetPieceAt(Squares.a8) == Piece.EMPTY)
                        {
                            GameObject rook = squaresObj[(int)Squares.a8].GetChild(0).gameObject;
                            iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d8].position.x, "y", squaresObj[(int)Squares.d8].position.y, "z", squaresObj[(int)Squares.d8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                            rook.transform.SetParent(squaresObj[(int)Squares.d8]);
                        }
            }
        }
        
        else
        {
            // Offline, isPlayer1Castle belongs to the local player, whose back rank is rank 1 when
            // playing white and rank 8 when playing black.
            if (Constants.isPlayAsWhite)
            {
                if (Constants.isPlayer1Castle == true)
                {
                    Debug.Log("p1 castle");
                    Constants.isPlayer1Castle = false;
                            if (lastSquareTo == (int)Squares.g1){
                                GameObject rook = squaresObj[(int)Squares.h1].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f1].position.x, "y", squaresObj[(int)Squares.f1].position.y, "z", squaresObj[(int)Squares.f1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                                rook.transform.SetParent(squaresObj[(int)Squares.f1]);
                            }else if (GetPieceAt(Squares.a1) == Piece.EMPTY){
                                GameObject rook = squaresObj[(int)Squares.a1].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d1].position.x, "y", squaresObj[(int)Squares.d1].position.y, "z", squaresObj[(int)Squares.d1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                                rook.transform.SetParent(squaresObj[(int)Squares.d1]);
                            }
                }
                
            }
            else
            { 
                if (Constants.isPlayer1Castle == true)
                {
                    Constants.isPlayer1Castle = false;
                            if (lastSquareTo == (int)Squares.g8)
                            {
                                Debug.Log("p1 castle");
                                GameObject rook = squaresObj[(int)Squares.h8].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f8].position.x, "y", squaresObj[(int)Squares.f8].position.y, "z", squaresObj[(int)Squares.f8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                                rook.transform.SetParent(squaresObj[(int)Squares.f8]);
                            }
                            else if (GetPieceAt(Squares.a8) == Piece.EMPTY)
                            {
                                GameObject rook = squaresObj[(int)Squares.a8].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d8].position.x, "y", squaresObj[(int)Squares.d8].position.y, "z", squaresObj[(int)Squares.d8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                                rook.transform.SetParent(squaresObj[(int)Squares.d8]);
                            }
                }
                
            }
            // Only TwoPlayer has a second local mover whose castling is handled here, on rank 8.
            if(GameStage.gMode == GameStage.GMode.TwoPlayer){
                if(Constants.isPlayer2Castle == true){
                    Constants.isPlayer2Castle = false;
                            if (lastSquareTo == (int)Squares.g8)
                            {
                                
                                Debug.Log("p2 castle");
                                GameObject rook = squaresObj[(int)Squares.h8].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f8].position.x, "y", squaresObj[(int)Squares.f8].position.y, "z", squaresObj[(int)Squares.f8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                                rook.transform.SetParent(squaresObj[(int)Squares.f8]);
                            }
                            else if (GetPieceAt(Squares.a8) == Piece.EMPTY)
                            {
                                GameObject rook = squaresObj[(int)Squares.a8].GetChild(0).gameObject;
                                iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d8].position.x, "y", squaresObj[(int)Squares.d8].position.y, "z", squaresObj[(int)Squares.d8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));

                                rook.transform.SetParent(squaresObj[(int)Squares.d8]);
                            }
                }
                
            }
        }
        

        // A model already parented to the target square is taken as captured. It is moved onto the
        // next free table slot, shrunk to 80% scale and reparented there, and its slot is tagged
        // with movingCounter for Undo.
        if (squaresObj[lastSquareTo].childCount >= 1)
        {
            for (int i = 0; i < squaresObj[lastSquareTo].childCount; i++)
            {
                // Table choice: SinglePlayer and Puzzle follow the player's colour (white to p1,
                // black to p2); TwoPlayer follows MultiPlayerManager.isPlayer1; Online follows
                // GameStage.whoTurn == 1.
                if ((GameStage.gMode == GameStage.GMode.SinglePlayer) || (GameStage.gMode == GameStage.GMode.Puzzle))
                {
                    if (Constants.isPlayAsWhite)
                    {
                        
                        
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p1TablePiece[counterPieceP1].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP1.Add(movingCounter);
                        Debug.Log("Square killing index:"+movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p1TablePiece[counterPieceP1].transform);
                        counterPieceP1 += 1;
                    }
                    else
                    {
                        
                        
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p2TablePiece[counterPieceP2].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP2.Add(movingCounter);
                        Debug.Log("Square killing index:"+movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p2TablePiece[counterPieceP2].transform);
                        counterPieceP2 += 1;
                    }

                }
                else if (GameStage.gMode == GameStage.GMode.TwoPlayer)
                {
                    if (MultiPlayerManager.instance.isPlayer1)
                    {
                        Debug.Log("is player 1");
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p1TablePiece[counterPieceP1].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP1.Add(movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p1TablePiece[counterPieceP1].transform);
                        counterPieceP1 += 1;

                    }
                    else
                    {
                        Debug.Log("is player 2");
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p2TablePiece[counterPieceP2].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP2.Add(movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p2TablePiece[counterPieceP2].transform);
                        counterPieceP2 += 1;

                    }
                }
                else if (GameStage.gMode == GameStage.GMode.Online)
                {
                    if (GameStage.whoTurn == 1)
                    {
                        Debug.Log("is player 1");
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p1TablePiece[counterPieceP1].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP1.Add(movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p1TablePiece[counterPieceP1].transform);
                        counterPieceP1 += 1;

                    }
                    else
                    {
                        Debug.Log("is player 2");
                        squaresObj[lastSquareTo].GetChild(i).transform.position = p2TablePiece[counterPieceP2].transform.position;
                        squaresObj[lastSquareTo].GetChild(i).transform.localScale = squaresObj[lastSquareTo].GetChild(i).transform.localScale * 0.8f;
                        squareKillingIndexP2.Add(movingCounter);
                        squaresObj[lastSquareTo].GetChild(i).SetParent(p2TablePiece[counterPieceP2].transform);
                        counterPieceP2 += 1;

                    }
                }
            }
        }
    }

	/// <summary>
	/// Runs after each move made on the engine. It advances movingCounter and flips whoTurn online,
	/// then compares SideToPlay() with the local side. It either hands control to the local player
	/// or starts the computer, and finally updates the check marker.
	/// </summary>
	public override void OnTurnSwitched()
	{       
        movingCounter++;
        Debug.Log("On Turn Switch - Moving Counter:" + movingCounter + "-" + GameStage.whoTurn);
        SoundManager.instance.OnMoveSound();
        // mySide is compared with SideToPlay(). It is 1 for a white player offline and 1 for the
        // room master online.
        int mySide = 0;
        if (GameStage.gMode == GameStage.GMode.Online)
        {
            if (GameStage.masterRoom)
            {
                mySide = 1;
            }
            else { mySide = 0; }

            // Online, whoTurn toggles between 0 and 1 on every switch; UpdatePlayerPiece reads it
            // to pick a capture table.
            if (GameStage.whoTurn == 0)
            {
                Debug.Log("w_0");
                GameStage.whoTurn = 1;

            }else{
                Debug.Log("w_1");
                GameStage.whoTurn = 0;
            }
            
        }
        else {
            

            if (Constants.isPlayAsWhite)
            {

                mySide = 1;
            }else
            {
                mySide = 0;

            }
        }
        
        // The local side is to move: offline modes enable the undo button's collider, and the
        // mode's manager marks player 1 as active.
        if (SideToPlay() == mySide)
        {
            if (GameStage.gMode == GameStage.GMode.SinglePlayer)
            {
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = true;
                SinglePlayerManager.instance.isPlayer1 = true;
                SinglePlayerManager.instance.isPlayer2 = false;
            }
            else if ((GameStage.gMode == GameStage.GMode.Puzzle))
            {
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = true;

                PuzzleManager.instance.isPlayer1 = true;
                PuzzleManager.instance.isPlayer2 = false;
            }
            else if ((GameStage.gMode == GameStage.GMode.TwoPlayer))
            {
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = true;

                MultiPlayerManager.instance.isPlayer1 = true;
                MultiPlayerManager.instance.isPlayer2 = false;
            }
            else if ((GameStage.gMode == GameStage.GMode.Online))
            {
                ChessOnlineManager.instance.isPlayer1 = true;
                ChessOnlineManager.instance.isPlayer2 = false;
            }
        }
        else {
            
            // The other side is to move. In SinglePlayer and Puzzle the computer starts thinking
            // for computerThinkingTime, and undo stays blocked until a later switch back to the
            // local side. TwoPlayer keeps undo enabled and marks player 2 as active.
            if ((GameStage.gMode == GameStage.GMode.SinglePlayer))
            {
                ComputerPlay(computerThinkingTime);
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = false;
                SinglePlayerManager.instance.isPlayer1 = false;
                SinglePlayerManager.instance.isPlayer2 = true;
            }
            else if ((GameStage.gMode == GameStage.GMode.Puzzle))
            {
                ComputerPlay(computerThinkingTime);
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = false;

                PuzzleManager.instance.isPlayer1 = false;
                PuzzleManager.instance.isPlayer2 = true;
            }
            else if ((GameStage.gMode == GameStage.GMode.TwoPlayer))
            {
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = true;
                MultiPlayerManager.instance.isPlayer1 = false;
                MultiPlayerManager.instance.isPlayer2 = true;
            }
            else if ((GameStage.gMode == GameStage.GMode.Online))
            {
                ChessOnlineManager.instance.isPlayer1 = false;
                ChessOnlineManager.instance.isPlayer2 = true;
            }
        }
        // IsInCheck returns a square or Squares.None. On a check, the red marker goes to that
        // square and the check sound plays. Without a check, the marker is parked once any earlier
        // check has been seen.
        Squares s = IsInCheck();
        if (s != Squares.None)
        {
            LastSquare = s;
            highLightR.transform.position = squaresObj[(int)LastSquare].position;
            SoundManager.instance.OnCheckMateSound();
        }
        else
        {
            if (LastSquare != Squares.None)
            {
                highLightR.transform.position = new Vector3(80, 100, 80);
            }
        }
    }

    /// <summary>
    /// Instantiates a prefab at a square's world position and parents it to that square; assigning
    /// parent keeps the world position. When playing black in the "_GameT4" scene, the model is
    /// turned 180° about Y.
    /// </summary>
    void CreatePiece(GameObject piece, int index)
    {
        if(Constants.isPlayAsWhite == false && Constants.P1Scene.Equals("_GameT4")){
            GameObject g = Instantiate(piece, squaresObj[index].transform.position, Quaternion.identity) as GameObject;
            g.transform.Rotate(new Vector3(0, -180, 0));
            g.transform.parent = squaresObj[index].transform;
        }else{
            GameObject g = Instantiate(piece, squaresObj[index].transform.position, Quaternion.identity) as GameObject;
            g.transform.parent = squaresObj[index].transform;
        }
    }

	/// <summary>
	/// Mirrors the move stored in LastSquareFrom/To, and the order matters. First the opponent's
	/// castling rook moves, then the moving model is tweened to the target and an en passant pawn
	/// is gathered onto the target. Next, models on the target go to a table, and only then is the
	/// moving model reparented.
	/// </summary>
	void UpdatePiece()
	{
        
		// The opponent's back rank is rank 8 when the player is white and rank 1 when black;
		// isPlayer2Castle marks that the opponent castled.
		if(Constants.isPlayAsWhite){
            if (Constants.isPlayer2Castle == true)
            {
                if (LastSquareTo == Squares.g8)
                {
                    GameObject rook = squaresObj[(int)Squares.h8].GetChild(0).gameObject;
                    iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f8].position.x, "y", squaresObj[(int)Squares.f8].position.y, "z", squaresObj[(int)Squares.f8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                    rook.transform.SetParent(squaresObj[(int)Squares.f8]);
                }
                else if (GetPieceAt(Squares.a8) == Piece.EMPTY)
                {
                    GameObject rook = squaresObj[(int)Squares.a8].GetChild(0).gameObject;
                    iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d8].position.x, "y", squaresObj[(int)Squares.d8].position.y, "z", squaresObj[(int)Squares.d8].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                    rook.transform.SetParent(squaresObj[(int)Squares.d8]);
                }
            }
            
        }else{
            if(Constants.isPlayer2Castle == true){
                if (LastSquareTo == Squares.g1){
                    GameObject rook = squaresObj[(int)Squares.h1].GetChild(0).gameObject;
                    iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.f1].position.x, "y", squaresObj[(int)Squares.f1].position.y, "z", squaresObj[(int)Squares.f1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
        
                    rook.transform.SetParent(squaresObj[(int)Squares.f1]);
                }else if (GetPieceAt(Squares.a1) == Piece.EMPTY) {
                    GameObject rook = squaresObj[(int)Squares.a1].GetChild(0).gameObject;
                    iTween.MoveTo(rook, iTween.Hash("x", squaresObj[(int)Squares.d1].position.x, "y", squaresObj[(int)Squares.d1].position.y, "z", squaresObj[(int)Squares.d1].position.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));
                    rook.transform.SetParent(squaresObj[(int)Squares.d1]);
                }
            }
            
        }
        // The tween moves the model in world space over 0.2 s; the reparenting at the end of this
        // method happens at once while the tween is still running.
        var toPos = squaresObj[(int)LastSquareTo].transform.position;

        iTween.MoveTo(squaresObj[(int)LastSquareFrom].GetChild(0).gameObject, iTween.Hash("x", toPos.x, "y", toPos.y, "z", toPos.z, "time", 0.2f, "easetype", iTween.EaseType.easeInCirc));

        // Must come before the capture sweep, so that a pawn taken en passant, once moved onto the
        // target, goes to the table with the other captures.
        GatherEnPassant((int)LastSquareFrom, (int)LastSquareTo);
        if (squaresObj[(int)LastSquareTo].childCount >= 1)
        {
            for (int i = 0; i < squaresObj[(int)LastSquareTo].childCount; i++)
            {
                // Opponent captures go to the table opposite the player's: p2 when the player is
                // white, p1 when black.
                if (Constants.isPlayAsWhite)
                {
                    squaresObj[(int)LastSquareTo].GetChild(i).transform.position = p2TablePiece[counterPieceP2].transform.position;
                    squaresObj[(int)LastSquareTo].GetChild(i).transform.localScale = squaresObj[(int)LastSquareTo].GetChild(i).transform.localScale * 0.8f;
                    squareKillingIndexP2.Add(movingCounter);
                    squaresObj[(int)LastSquareTo].GetChild(i).SetParent(p2TablePiece[counterPieceP2].transform);
                    counterPieceP2 += 1;

                }
                else
                {
                    squaresObj[(int)LastSquareTo].GetChild(i).transform.position = p1TablePiece[counterPieceP1].transform.position;
                    squaresObj[(int)LastSquareTo].GetChild(i).transform.localScale = squaresObj[(int)LastSquareTo].GetChild(i).transform.localScale * 0.8f;
                    squareKillingIndexP1.Add(movingCounter);
                    squaresObj[(int)LastSquareTo].GetChild(i).SetParent(p1TablePiece[counterPieceP1].transform);
                    counterPieceP1 += 1;

                }
            }
        }
        // The moving model leaves the from square only now; done earlier, the loop above would
        // treat it as a captured piece.
        squaresObj[(int)LastSquareFrom].GetChild(0).transform.SetParent(squaresObj[(int)LastSquareTo].transform);

        
	}

    /// <summary>
    /// Called once the engine has made a move. A pawn taken en passant stands beside the from
    /// square, on the target's file, with a model the engine no longer holds; it is put on the
    /// target square, whose captures go to the table.
    /// </summary>
    public void GatherEnPassant(int from, int to)
    {
        // The square on the from square's row (from / 8 * 8) and the target's file (to % 8).
        // Example: from = 27, to = 20 gives 24 + 4 = 28. A move that keeps its file gives epSquare
        // == from, so nothing is gathered.
        int epSquare = from / 8 * 8 + to % 8;
        // Only a model left on a square the engine reports empty is moved; a square still occupied
        // in the engine, or with no model, is left alone.
        if (epSquare != from && squaresObj[epSquare].childCount >= 1 && GetPieceAt(epSquare) == Piece.EMPTY)
        {
            squaresObj[epSquare].GetChild(0).SetParent(squaresObj[to]);
        }
    }

	/// <summary>
	/// Override reached through Engine with a move as two square indices. It schedules a rebuild on
	/// promotion, moves the from/to markers, records LastSquareFrom/To and mirrors the move through
	/// UpdateBoard.
	/// </summary>
	public override void OnComputerPlayed(int from, int to)
	{
        // Indices 0 to 7 and 56 to 63 are the 8th-rank and 1st-rank squares. A queen, rook,
        // knight or bishop found there on arrival is treated as a promotion. The whole board is
        // rebuilt after 0.3 s, once the move animation (0.2 s) has finished.
        if(to <= (int)Squares.h8 || to >= (int)Squares.a1){
            Debug.Log("computer play to:" + to);
            Debug.Log("computer play from:" + from);
            Debug.Log("computer piece at from:" + GetPieceAt(from));
            Debug.Log("computer piece at to:" + GetPieceAt(to));
            // A rook or queen that simply moves onto a back rank matches too; the rebuild then
            // redraws the same position.
            if (GetPieceAt(to) == Piece.BLACK_QUEEN 
            || GetPieceAt(to) == Piece.BLACK_ROOK
            || GetPieceAt(to) == Piece.BLACK_KNIGHT
            || GetPieceAt(to) == Piece.BLACK_BISHOP
            || GetPieceAt(to) == Piece.WHITE_QUEEN
            || GetPieceAt(to) == Piece.WHITE_ROOK
            || GetPieceAt(to) == Piece.WHITE_KNIGHT
            || GetPieceAt(to) == Piece.WHITE_BISHOP){
                Invoke("GetToPromo", 0.3f);
            }
        }
        // Whatever these checks decide, the two unconditional assignments below put both markers
        // on this move's from and to squares.
        if (LastSquareFrom != (Squares)from && LastSquareFrom != (Squares)to && LastSquareFrom != Squares.None && highLightF != null)
        {
            highLightF.transform.position = new Vector3(80, 80, 80);
        }
        if (LastSquareTo != (Squares)to && LastSquareTo != (Squares)from && LastSquareTo != Squares.None && highLightT != null)
        {
            highLightT.transform.position = new Vector3(80, 90, 80);
        }
        
        highLightF.transform.position = squaresObj[from].position;
        highLightT.transform.position = squaresObj[to].position;

        // Must be set before UpdateBoard, because UpdatePiece reads both values.
        LastSquareFrom = (Squares)from;
		LastSquareTo = (Squares)to;
        
		UpdateBoard();
	}

    /// <summary>
    /// Same check-marker update as the end of OnTurnSwitched, for Undo and Redo, where no turn
    /// switch runs.
    /// </summary>
    void SquareInCheck()
    {
        Squares s = IsInCheck();
        if (s != Squares.None)
        {
            LastSquare = s;
            highLightR.transform.position = squaresObj[(int)LastSquare].position;
            SoundManager.instance.OnCheckMateSound();
        }
        else
        {
            if (LastSquare != Squares.None)
            {
                highLightR.transform.position = new Vector3(80, 100, 80);
            }
        }
    }

	/// <summary>
	/// Steps the game back one move on the engine and rebuilds the board. In SinglePlayer and
	/// Puzzle, the first call schedules UndoRepeat 0.2 s later so the computer's reply is undone
	/// too. The undo button's collider is disabled and re-enabled 1.5 s later.
	/// </summary>
	public void Undo()
	{
        if (GameStage.gMode == GameStage.GMode.SinglePlayer)
        {
            // Each offline mode passes its result panels to its manager's OnShowMessageOnScreen
            // with the same arguments before the position changes.
            SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.winPanel, 0.2f, 0);
            SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.losePanel, 0.2f, 0);
            SinglePlayerManager.instance.OnShowMessageOnScreen(SinglePlayerManager.instance.stalePanel, 0.2f, 0);
        }
        else if ((GameStage.gMode == GameStage.GMode.Puzzle))
        {
            PuzzleManager.instance.OnShowMessageOnScreen(PuzzleManager.instance.winPanel, 0.2f, 0);
            PuzzleManager.instance.OnShowMessageOnScreen(PuzzleManager.instance.losePanel, 0.2f, 0);
            PuzzleManager.instance.OnShowMessageOnScreen(PuzzleManager.instance.stalePanel, 0.2f, 0);
        }
        else if ((GameStage.gMode == GameStage.GMode.TwoPlayer))
        {
            MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.winPanel1, 0.2f, 0);
            MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.winPanel2, 0.2f, 0);
            MultiPlayerManager.instance.OnShowMessageOnScreen(MultiPlayerManager.instance.stalePanel, 0.2f, 0);
        }

        Constants.isPause = false;

        // A piece lifted for a move is found by its "MSquare" tag. The tag is cleared, the click
        // effect parked and the piece returned before the position is rolled back.
        if (Constants.isPreparingToMove == true)
        {
            var liftedSquare = GameObject.FindGameObjectWithTag("MSquare");
            liftedSquare.tag = "Untagged";
            clickE.transform.position = new Vector3(80, 110, 80);
            Constants.isPreparingToMove = false;
            liftedSquare.GetComponent<PieceMover>().ReturnPiece();
            dragingFrom = -1;
        }

        // With isTouchOnGame set, the position is left as is; only the check marker and the game
        // stage below are updated.
        if (Constants.isTouchOnGame == false)
        {
            // movingCounter is decremented first, so the capture tag to match is its new value.
            // Example: a capture recorded while movingCounter was 4 is removed by the undo that
            // takes it from 5 to 4.
            if (movingCounter > 0)
            {
                if (GameStage.gMode == GameStage.GMode.SinglePlayer)
                {
                    AnalyticsSingplePlayer.instance.OnTrackingEventUndo();
                }
                else if ((GameStage.gMode == GameStage.GMode.TwoPlayer))
                {
                   AnalyticsTwoPlayers.instance.OnTrackingEventUndo();
                }

                movingCounter--;

                if (squareKillingIndexP1.Count > 0)
                {
                    int matchedP1 = -1;
                    // Every table model tagged with this move is destroyed, newest slot first.
                    // Remove then deletes only the first matching entry from the list. When
                    // nothing matched, it removes nothing.
                    foreach (int index in squareKillingIndexP1)
                    {
                        if (index == movingCounter && counterPieceP1 != 0)
                        {
                            matchedP1 = index;
                            counterPieceP1--;
                            Destroy(p1TablePiece[counterPieceP1].transform.GetChild(0).gameObject);
                        }
                    }
                    squareKillingIndexP1.Remove(matchedP1);
                }

                if (squareKillingIndexP2.Count > 0)
                {
                    int matchedP2 = -1;
                    foreach (int index in squareKillingIndexP2)
                    {
                        if (index == movingCounter && counterPieceP2 != 0)
                        {
                            matchedP2 = index;
                            counterPieceP2--;
                            Destroy(p2TablePiece[counterPieceP2].transform.GetChild(0).gameObject);
                        }
                    }
                    squareKillingIndexP2.Remove(matchedP2);
                }
            }


            // Rises on every undo that passes the touch check; the mode branch below decides
            // whether it is reset.
            undoCounter++;
            if (highLightF != null)
            {
                highLightF.transform.position = new Vector3(80, 80, 80);
            }
            if (highLightT != null)
            {
                highLightT.transform.position = new Vector3(80, 90, 80);
            }
            if (highLightR != null)
            {
                highLightR.transform.position = new Vector3(80, 100, 80);
            }
            // Models are destroyed while the engine still holds the current position, so
            // GetPieceAt points at squares that have models. UndoMove then changes the engine, and
            // InitBoard draws the earlier position.
            for (int a = 0; a < squaresObj.Length; a++)
            {
                if (GetPieceAt(a) != Piece.EMPTY)
                {
                    Destroy(squaresObj[a].GetChild(0).gameObject);
                }
            }
            UndoMove();
            InitBoard();
            if (GameStage.gMode == GameStage.GMode.TwoPlayer)
            {
                // As after a move, the side to move decides whose table the next capture joins.
                MultiPlayerManager.instance.isPlayer1 = SideToPlay() == 1;
            }
            if ((GameStage.gMode == GameStage.GMode.SinglePlayer) || (GameStage.gMode == GameStage.GMode.Puzzle))
            {
                // Worked pair: the first click raises undoCounter from 0 to 1 and schedules
                // UndoRepeat. That second Undo raises it to 2 and resets it to 0, so one click
                // undoes both the player's move and the computer's.
                if (undoCounter == 1)
                {
                    Invoke("UndoRepeat", 0.2f);
                    GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = false;
                    Invoke("WaitingButtonInteractable", 1.5f);
                }
                else
                {
                    undoCounter = 0;
                    GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = false;
                    Invoke("WaitingButtonInteractable", 1.5f);
                }
            }
            else
            {
                undoCounter = 0;
                GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = false;
                Invoke("WaitingButtonInteractable", 1.5f);
            }
        }

        SquareInCheck();

        // Undoing back to the start while playing black hands the first move back to the computer,
        // once both halves of the paired undo have run.
        if (movingCounter == 0 && !Constants.isPlayAsWhite && undoCounter == 0)
        {
            OnTurnSwitched();
        }

		GameStage.gStage  = GameStage.GStage.GamePlay;

       
    }

    /// <summary>
    /// Re-enables the undo button's collider; Undo schedules this 1.5 s after each undo.
    /// </summary>
    public void WaitingButtonInteractable()
    {
        GameObject.Find("BtnUndo").GetComponent<BoxCollider>().enabled = true;
    }
    /// <summary>
    /// Second half of a single-player undo pair, invoked 0.2 s after the first. In Puzzle it also
    /// returns one move to the budget: movesLeft = maxMove - moveCounter, capped at maxMove.
    /// Example: with maxMove 3, moveCounter goes from 2 to 1 and the label shows mate in 2.
    /// </summary>
    public void UndoRepeat()
    {
        if (GameStage.gMode == GameStage.GMode.Puzzle)
        {
            if (PuzzleManager.instance.moveCounter > 0)
            {
                PuzzleManager.instance.moveCounter--;
            }
            int movesLeft = GameStage.maxMove - PuzzleManager.instance.moveCounter;
            if (movesLeft >= GameStage.maxMove)
            {
                movesLeft = GameStage.maxMove;
            }
            GameObject.Find("LbPuzzlesStatus").GetComponent<UILabel>().text = "White to move, mate in " + movesLeft.ToString()+ " move";

        }
        Undo();
    }

    /// <summary>
    /// Steps forward one move on the engine in the same order as Undo. It parks the markers,
    /// destroys the models of the current position, calls RedoMove and InitBoard, then refreshes
    /// the check marker.
    /// </summary>
    public void Redo()
    {
        
        if (highLightF != null)
        {
            highLightF.transform.position = new Vector3(80, 80, 80);
        }
        if (highLightT != null)
        {
            highLightT.transform.position = new Vector3(80, 90, 80);
        }
        if (highLightR != null)
        {
            highLightR.transform.position = new Vector3(80, 100, 80);
        }
        for (int a = 0; a < squaresObj.Length; a++)
        {
            if (GetPieceAt(a) != Piece.EMPTY)
            {
                Destroy(squaresObj[a].GetChild(0).gameObject);
            }
        }
        RedoMove();
        InitBoard();
        // Sets which capture table is active from the side to move, as Undo does.
        if (GameStage.gMode == GameStage.GMode.TwoPlayer)
        {
            MultiPlayerManager.instance.isPlayer1 = SideToPlay() == 1;
        }
        SquareInCheck();

    }

    /// <summary>
    /// Prefabs for one colour, one per piece type; InitBoard picks the field that matches each
    /// Piece value.
    /// </summary>
    [System.Serializable]
    public class PieceSet
    {
        public GameObject pawn;
        public GameObject bishop;
        public GameObject knight;
        public GameObject rook;
        public GameObject queen;
        public GameObject king;
    }

}
