/*
 * Gives each scene name a builder that makes bare GameObjects carrying only the components and
 * inspector references the game scripts use: panels are UIWidget objects hidden at alpha 0 unless
 * given another alpha, labels are UILabel objects with starting text, and buttons are named
 * objects with only a BoxCollider. Every game scene shares Game<T>, which adds the mode's manager
 * and the full board. Host.Start calls Register before loading _Menu, so every name has a builder
 * by the time a scene loads.
 */
using UnityEngine;

/// <summary>
/// Builds each scene the scripts load, as Unity would load it from the scene file: the objects the
/// scripts find by name or are handed in the inspector, and nothing else.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.AddScene("_Menu", Menu);
        EngineLoop.AddScene("_1Player", OnePlayer);
        EngineLoop.AddScene("_2Player", TwoPlayers);
        EngineLoop.AddScene("_Puzzles", Puzzles);
        EngineLoop.AddScene("_Online", Online);
        EngineLoop.AddScene("_GameT1", GameSinglePlayer);
        EngineLoop.AddScene("_GameT1_2", GameTwoPlayers);
        EngineLoop.AddScene("_GamePuzzles", GamePuzzles);
        EngineLoop.AddScene("_GameT1_2_Online", GameOnline);
    }

    static void Menu()
    {
        Obj("GameController").AddComponent<GameController>();
        Obj("InitFirstTime").AddComponent<InitFirstTime>();
        // Host.Screen lists the names of the clips in source.played, so "click", "move" and
        // "check" are the words that appear on its sounds line.
        SoundManager sound = Obj("SoundManager").AddComponent<SoundManager>();
        sound.source = sound.gameObject.AddComponent<AudioSource>();
        sound.clickClip = new AudioClip { name = "click" };
        sound.moveClip = new AudioClip { name = "move" };
        sound.checkClip = new AudioClip { name = "check" };
        LoadingIndicator loading = Obj("LoadingIndicator").AddComponent<LoadingIndicator>();
        // The loading panel is a child of the indicator's object and starts hidden at alpha 0.
        loading.loadingPanel = Panel("LoadingPanel", 0, loading.transform);
        // ContainerLeft is the only panel built visible (alpha 1); the eight menu buttons are its
        // children, and GameObject.Find still reaches them by name.
        Buttons(Panel("ContainerLeft", 1).transform, "BtnSinglePlayer", "BtnTwoPlayers", "BtnPuzzles", "BtnOnline",
            "BtnShop", "BtnSettings", "BtnRateMe", "BtnMoreGames");
        Panel("QuitPanel", 0);
        Shop();
    }

    static void OnePlayer()
    {
        Obj("LbPlayAs").AddComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Sprites/player/White");
        Obj("SThumb").AddComponent<UI2DSprite>().sprite2D = Resources.Load<Sprite>("Sprites/player/level/lv1");
        // The lambda reads GameController.instance when the slider changes, not when the scene is
        // built.
        Obj("ProgressDifficulty").AddComponent<UISlider>().onChange = s => GameController.instance.OnDifficultySliderChangeValue(s);
    }

    static void TwoPlayers()
    {
        Label("LbNameP1", "Player 1");
        Label("LbNameP2", "Player 2");
        Label("SThumb", "20");
        UISlider time = Obj("ProgressTime").AddComponent<UISlider>();
        time.value = 0.3f;
        time.onChange = s => GameController.instance.OnTimeSliderChangeValue(s);
    }

    static void Puzzles()
    {
        // The Grid is a child of ScrollView and is handed to the list as its grid.
        UIGrid grid = Obj("Grid", Obj("ScrollView").AddComponent<UIScrollView>().transform).AddComponent<UIGrid>();
        Obj("JsonParseMap").AddComponent<JsonParseMap>();
        DynamicListPuzzleMap list = Obj("DynamicListPuzzleMap").AddComponent<DynamicListPuzzleMap>();
        list.grid = grid;
        // The ScrollItem prefab holds the index and move labels, the two status objects and the
        // stars as children. Host.Screen prints each ScrollItem as a puzzle line and leaves its
        // labels out of the labels line.
        GameObject item = EngineLoop.Prefab("ScrollItem");
        ScrollItem scrollItem = item.AddComponent<ScrollItem>();
        scrollItem.lbIndex = Label("LbIndex", "", item.transform);
        scrollItem.lbMove = Label("LbMove", "", item.transform);
        scrollItem.lbStatusSolved = Obj("StatusSolved", item.transform);
        scrollItem.lbStatusInComplete = Obj("StatusInComplete", item.transform);
        scrollItem.starRating = new UI2DSprite[5];
        // There are exactly five stars. Host counts those whose colour has red above 0 as '*' and
        // pads the rest with '.' up to the array length, so two lit stars print "**...".
        for (int i = 0; i < 5; i++)
        {
            scrollItem.starRating[i] = Obj("Star" + (i + 1), item.transform).AddComponent<UI2DSprite>();
        }
        list.scrollItem = item;
    }

    static void Online()
    {
        GameObject appward = Obj("Appward");
        appward.AddComponent<appwarp>().enabled = false;
        appward.AddComponent<AssemblyCSharp.Listener>().enabled = false;
        // A null parent leaves these buttons at the scene root.
        Buttons(null, "BtnPlay", "BtnShop", "BtnBack");
        Shop();
    }

    static void GameSinglePlayer()
    {
        SinglePlayerManager manager = Game<SinglePlayerManager>();
        manager.winPanel = Panel("WinPanel");
        manager.losePanel = Panel("LosePanel");
        Button("BtnUndo");
    }

    static void GameTwoPlayers()
    {
        MultiPlayerManager manager = Game<MultiPlayerManager>();
        manager.winPanel1 = Panel("WinPanel1");
        manager.winPanel2 = Panel("WinPanel2");
        manager.lbPlayer1 = Label("LbPlayer1", "");
        manager.lbPlayer2 = Label("LbPlayer2", "");
        manager.lbTimer = Label("LbTimer", "");
        Button("BtnUndo");
    }

    static void GamePuzzles()
    {
        PuzzleManager manager = Game<PuzzleManager>();
        manager.winPanel = Panel("WinPanel");
        manager.losePanel = Panel("LosePanel");
        Label("LbPuzzlesStatus", "");
        Button("BtnUndo");
    }

    static void GameOnline()
    {
        ChessOnlineManager manager = Game<ChessOnlineManager>();
        manager.winPanel = Panel("WinPanel");
        manager.losePanel = Panel("LosePanel");
        manager.lbTimer = Label("LbTimer", "");
    }

    /// <summary>
    /// What every game scene has: the mode's manager with its stalemate and promotion panels, and
    /// the board: ChessMap3D with its square and piece prefabs (each piece model is named by its FEN
    /// letter), the two capture tables, the markers and the pause panel.
    /// </summary>
    static T Game<T>() where T : GameModeManager, new()
    {
        // The object takes the type's name, so Host input such as "SinglePlayerManager Method"
        // reaches it through GameObject.Find.
        T manager = Obj(typeof(T).Name).AddComponent<T>();
        manager.stalePanel = Panel("StalePanel");
        manager.promoPanel = Panel("PromoPanel");
        ChessMap3D map = Obj("ChessMap3D").AddComponent<ChessMap3D>();
        map.chessBoard = Obj("ChessBoard").transform;
        // Host.Tap reads PieceMover from the square objects, and the collider makes them tappable
        // like buttons.
        map.squareObj = EngineLoop.Prefab("Square");
        map.squareObj.AddComponent<PieceMover>();
        map.squareObj.AddComponent<Renderer>();
        map.squareObj.AddComponent<BoxCollider>();
        // Each prefab is named by its letter, and Host.Screen prints the first character of a
        // square's child name. A white knight therefore shows as "N" and a black one as "n".
        map.whitePieces = Pieces("PNBRQK");
        map.blackPieces = Pieces("pnbrqk");
        // Table fills the slot arrays ChessMap3D already holds, so the slot count comes from
        // there. Table1's slots stand at x 3 and Table2's at x -10.
        Table(map.p1TablePiece, "Table1", 3);
        Table(map.p2TablePiece, "Table2", -10);
        map.highLight = EngineLoop.Prefab("HighLight");
        map.highLightRed = EngineLoop.Prefab("HighLightRed");
        map.clickEffect = EngineLoop.Prefab("ClickEffect");
        Panel("PausePanel");
        return manager;
    }

    static ChessMap3D.PieceSet Pieces(string letters)
    {
        // Letter positions fix the piece order: 0 pawn, 1 knight, 2 bishop, 3 rook, 4 queen, 5
        // king.
        return new ChessMap3D.PieceSet
        {
            pawn = EngineLoop.Prefab(letters.Substring(0, 1)),
            knight = EngineLoop.Prefab(letters.Substring(1, 1)),
            bishop = EngineLoop.Prefab(letters.Substring(2, 1)),
            rook = EngineLoop.Prefab(letters.Substring(3, 1)),
            queen = EngineLoop.Prefab(letters.Substring(4, 1)),
            king = EngineLoop.Prefab(letters.Substring(5, 1)),
        };
    }

    static void Table(GameObject[] slots, string name, float x)
    {
        Transform table = Obj(name).transform;
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Obj("Slot" + i, table);
            // Slot i stands at z = i * 0.5, so slot 4 is at z 2. Host.Table reads the first child
            // of each slot.
            slots[i].transform.position = new Vector3(x, 0, i * 0.5f);
        }
    }

    /// <summary>
    /// The coin shop, hidden until the Shop button or a refused bet fades it in.
    /// </summary>
    static void Shop()
    {
        GameObject shop = Panel("ShopPanel");
        // Builds BtnBuyPack1 to BtnBuyPack6 as children of ShopPanel.
        for (int i = 1; i <= 6; i++)
        {
            Button("BtnBuyPack" + i, shop.transform);
        }
        Button("BtnClose", shop.transform);
    }

    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Passing false keeps the new object's local values as they are. A null parent leaves it
        // at the root.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Panel(string name, float alpha = 0, Transform parent = null)
    {
        GameObject panel = Obj(name, parent);
        // Host lists a panel only when its name contains "Panel", its alpha is above 0 and its x
        // scale is above 0, so the default alpha of 0 keeps it off the panels line.
        panel.AddComponent<UIWidget>().alpha = alpha;
        return panel;
    }

    static UILabel Label(string name, string text, Transform parent = null)
    {
        UILabel label = Obj(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static void Button(string name, Transform parent = null)
    {
        // A button is just a named collider. Input reaches it as messages sent by name, not as
        // clicks.
        Obj(name, parent).AddComponent<BoxCollider>();
    }

    static void Buttons(Transform parent, params string[] names)
    {
        foreach (string name in names) Button(name, parent);
    }
}
