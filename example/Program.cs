// The engine's part, played by a console program: it builds the scene with blank placeholder art,
// calls Start, runs the frames, and hands on a person's clicks, read one a line from standard input.
using System;
using UnityEngine;
using UnityEngine.UI;

public class Program
{
    /// <summary>
    /// frame() adds frame_time to Time.time once per frame, and run_frames stops after frame_cap
    /// frames even when no person is ever waited on. At 0.02 s a frame that cap is 2000 seconds of
    /// game time.
    /// </summary>
    private const float frame_time = 0.02F;
    private const int frame_cap = 100000;
    /// <summary>
    /// Cell (x, y) is centred at top_left + (tile_size * x, -tile_size * y). For example, cell (2,
    /// 3) lies at (350, 450). command's drag converts cell numbers to a mouse point this way.
    /// </summary>
    private static readonly Vector3 top_left = new Vector3(150, 750, 0);
    private const float tile_size = 100;
    // Where each end lies on a tile, from its centre
    private static readonly Vector3[] end_points =
    {
        Vector3.zero, new Vector3(50, 25, 0), new Vector3(25, 50, 0), new Vector3(-25, 50, 0), new Vector3(-50, 25, 0),
        new Vector3(-50, -25, 0), new Vector3(-25, -50, 0), new Vector3(25, -50, 0), new Vector3(50, -25, 0)
    };
    /// <summary>
    /// Indexed by a string's node count minus two. Ends 2 and 1 give GetPathLength 3, so "cup".
    /// Ends 5 and 1 give 4 + 2 = 6, so "straight". Counts run 3..6, so the blank at index 0 is
    /// never picked.
    /// </summary>
    private static readonly string[] string_kinds = { "", "cup", "curve", "L", "straight" };

    /// <summary>
    /// Filled in by build. command, waiting and show read the scene through these fields.
    /// </summary>
    public GameController game;
    public RainbowSelectCanvas palette;
    public GameObject next_button;
    public GameObject round_button;
    public GameObject final_win;
    public GameObject[] score_slots = new GameObject[4];

    /// <summary>
    /// A refused seat list exits with 1. Otherwise the game runs to its first wait and is printed,
    /// then each input line is applied and the game runs and prints again. End of input exits with
    /// 0.
    /// </summary>
    static int Main(string[] args)
    {
        Program p = build(args);
        if (p == null)
        {
            return 1;
        }
        p.run_frames();
        p.show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            p.command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            p.run_frames();
            p.show();
        }
        return 0;
    }

    // A new object under parent, at that point of the screen
    private static GameObject add(string name, Transform parent, float x, float y)
    {
        GameObject g = new GameObject(name);
        // With worldPositionStays false the parent's transform is not undone, so the next line
        // sets a world position even under a moved parent.
        g.transform.SetParent(parent, false);
        g.transform.position = new Vector3(x, y, 0);
        return g;
    }

    // With a blank placeholder sprite
    private static GameObject add_image(string name, string sprite, Transform parent, float x, float y)
    {
        GameObject g = add(name, parent, x, y);
        g.AddComponent<Image>().sprite = new Sprite { name = sprite };
        return g;
    }

    private static GameObject add_text(string name, Transform parent)
    {
        GameObject g = add(name, parent, 0, 0);
        g.AddComponent<Text>();
        return g;
    }

    // Blank placeholder art, under the paths that Start_a_game loads
    private static void register_assets()
    {
        GameObject tile_bg = add_image("Tile BG", "Tile BG", null, 0, 0);
        // Clones of this graphic carry a TileController because the stub's Instantiate copies
        // components.
        tile_bg.AddComponent<TileController>();
        Resources.Register("Tile BG", tile_bg);
        foreach (string name in new string[] { "Tile BG Empty", "Rotate", "Bad", "Good" })
        {
            Resources.Register(name, add_image(name, name, null, 0, 0));
        }
        foreach (string name in new string[] { "cup", "cap", "curve", "corner", "L", "straight", "switch" })
        {
            Resources.Register("Tile Components/" + name, new Sprite { name = name });
        }
        // "String AB": its path nodes run from end B (child 0) to end A (last child)
        for (int a = 2; a <= 8; a++)
        {
            for (int b = 1; b < a; b++)
            {
                int nodes = Tile.GetPathLength(a, b);
                string name = "String " + a + b;
                GameObject s = add_image(name, string_kinds[nodes - 2] + "_nowater", null, 0, 0);
                s.AddComponent<SpriteRenderer>();
                for (int k = 0; k < nodes; k++)
                {
                    // Nodes are spaced evenly on a straight line between the two ends. With 3
                    // nodes, k = 0, 1, 2 fall at t = 0, 0.5 and 1.
                    Vector3 point = Vector3.Lerp(end_points[b], end_points[a], k / (float)(nodes - 1));
                    add("Node " + k, s.transform, point.x, point.y);
                }
                Resources.Register(name, s);
            }
        }
    }

    /// <summary>
    /// Builds the scene with the seats named in order (NONE, HUMAN or ROBOT), then calls Start;
    /// null, with a message, when the seats are refused.
    /// </summary>
    public static Program build(string[] seats)
    {
        GameObject seating = new GameObject("Players");
        PlayerController players = seating.AddComponent<PlayerController>();
        int seated = 0;
        for (int i = 0; i < seats.Length; i++)
        {
            // The i >= 8 check comes first so TryParse never writes past the eight-seat
            // playerList.
            if (i >= 8 || !Enum.TryParse(seats[i], out players.playerList[i]))
            {
                Console.WriteLine("Seats are NONE, HUMAN or ROBOT, eight at most: " + seats[i]);
                return null;
            }
            if (players.playerList[i] != PlayerController.playerTypes.NONE)
            {
                seated++;
            }
        }
        if (seated > 4)
        {
            Console.WriteLine("At most four players: the score panel holds four slots");
            return null;
        }
        // Assets are registered only once the seats pass, so a refused run builds nothing.
        register_assets();

        Program p = new Program();
        Transform canvas = new GameObject("Canvas").transform;
        GameObject frame = add("Tile Frame Area", canvas, top_left.x, top_left.y);
        // The stub centres the rect on its object, so this area spans x 100..200 and y 700..800,
        // the cell at top_left.
        frame.AddComponent<RectTransform>().rect = new Rect(0, 0, tile_size, tile_size);
        p.final_win = add_image("FinalWin", "FinalWin", canvas, 400, 400);
        add("play_again", p.final_win.transform, 400, 300);
        add("Winner Spot", p.final_win.transform, 400, 450);

        Transform score_panel = add("Score Panel", canvas, 800, 400).transform;
        Transform winner_display = add("Winner Display", score_panel, 800, 400).transform;
        // round_button is a Text; waiting and show treat it as shown when it and its parents are
        // active.
        p.round_button = add_text("round_button", winner_display);
        for (int i = 0; i < 4; i++)
        {
            p.score_slots[i] = add("score_pos" + (i + 1), winner_display, 0, 0);
            Transform slot_panel = add("Panel", p.score_slots[i].transform, 0, 0).transform;
            add("Label", slot_panel, 0, 0);
            // show reads the panel's child 1 as this Score text, so Label must stay child 0.
            add_text("Score", slot_panel).GetComponent<Text>().text = "0";
        }
        p.next_button = add("Next", score_panel, 800, 300);
        p.next_button.AddComponent<Button>();
        GameObject[] hands = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Hand positions sit at y 650, 550 and 450.
            hands[i] = add("Hand Position " + (i + 1), score_panel, 800, 650 - tile_size * i);
        }

        GameObject[] slots = new GameObject[8];
        GameObject[] pointers = new GameObject[8];
        Transform sounds = new GameObject("Sound Manager").transform;
        for (int i = 0; i < 8; i++)
        {
            // Above its column, on the end that the seat enters at
            float x = top_left.x + tile_size * (i / 2 + 1) + (i % 2 == 0 ? -25 : 25);
            slots[i] = add("Avatar Slot " + i, canvas, x, top_left.y + tile_size);
            add("Avatar " + i, slots[i].transform, x, top_left.y + tile_size).AddComponent<Button>();
            pointers[i] = add("Avatar Pointer " + i, canvas, x, top_left.y + 1.5F * tile_size);
            pointers[i].AddComponent<Animator>();
            // Each seat gets "Seat i" under the Sound Manager, with an AudioSource on its child
            // "wee".
            add("wee", add("Seat " + i, sounds, 0, 0).transform, 0, 0).AddComponent<AudioSource>();
        }

        // The palette: a band of plain colour for each level that color_picker tells apart, then white
        GameObject palette = add("Palette", canvas, 1000, 100);
        // Centred at (1000, 100), the rect covers y 60..140.
        palette.AddComponent<RectTransform>().rect = new Rect(0, 0, 10, 80);
        p.palette = palette.AddComponent<RainbowSelectCanvas>();
        p.palette.slider = add("Slider", canvas, 1000, 200).AddComponent<Slider>();
        Color[] bands =
        {
            new Color(0.8F, 0.3F, 0.8F), new Color(0.3F, 0.5F, 1), new Color(0.5F, 0.93F, 0.2F), new Color(0.5F, 1, 0.2F),
            new Color(0.92F, 0.7F, 0.2F), new Color(1, 0.7F, 0.2F), new Color(1, 0.3F, 0.1F), Color.white
        };
        p.palette.rainbow_texture = new Texture2D(1, 80);
        for (int y = 0; y < 80; y++)
        {
            // Each band is ten pixel rows. Row 35 takes bands[3], and rows 70..79 are white.
            p.palette.rainbow_texture.SetPixel(0, y, bands[y / 10]);
        }

        p.game = new GameObject("Game Controller").AddComponent<GameController>();
        p.game.theTileFrameArea = frame;
        p.game.theHandArea = hands;
        p.game.theAvatarSlots = slots;
        p.game.theAvatarPointers = pointers;
        p.game.SoundManager = sounds.gameObject;
        p.game.players = players;
        // Start is sent only after every field above is wired, since it runs with whatever they
        // hold at that moment.
        p.game.gameObject.SendMessage("Start");
        return p;
    }

    // One frame of one fixed step
    public void frame()
    {
        // Time moves before Update sees it. EndFrame comes last so that objects destroyed during
        // Update or FixedUpdate are gone before the next frame or show.
        Time.time += frame_time;
        game.gameObject.SendMessage("Update");
        game.gameObject.SendMessage("FixedUpdate");
        UnityEngine.Object.EndFrame();
    }

    // Frames until the game waits for a person
    public void run_frames()
    {
        int frames = 0;
        // The do-while always runs at least one frame, even if the game is already waiting.
        do
        {
            frame();
        }
        while (!waiting() && ++frames < frame_cap);
    }

    // The seat whose avatar pointer is shown; -1 while none is
    public int current_seat()
    {
        // The first seat whose pointer is itself active, or -1 when none is.
        return Array.FindIndex(game.theAvatarPointers, pointer => pointer.activeSelf);
    }

    // A person's turn with no avatar sliding, the round button, or the final win
    public bool waiting()
    {
        int seat = current_seat();
        // activeInHierarchy also needs every parent to be active, so a shown button under a hidden
        // panel does not count.
        return round_button.activeInHierarchy || final_win.activeInHierarchy
            || (seat >= 0 && game.players.playerList[seat] == PlayerController.playerTypes.HUMAN);
    }

    // The tile shown in hand slot 1..3, or null
    public TileController hand_tile(int slot)
    {
        // Slots 1..3 map to hand positions 0..2. An empty hand position gives null.
        if (slot < 1 || slot > 3 || game.theHandArea[slot - 1].transform.childCount == 0)
        {
            return null;
        }
        return game.theHandArea[slot - 1].transform.GetChild(0).GetComponent<TileController>();
    }

    private static int turns(Transform graphic)
    {
        // ai_rotate(1) sets -90 degrees, read back as 270, so (360 - 270) / 90 = 1. No rotation
        // reads as 0, giving 360 / 90 = 4, and % 4 makes it 0.
        return (int)Math.Round((360 - graphic.rotation.eulerAngles.z) / 90) % 4;
    }

    // Each handed on to the handler that the scene wires; a click on what is not shown does nothing
    public void command(string[] words)
    {
        string name = words.Length > 0 ? words[0] : "";
        bool hand_shown = next_button.activeInHierarchy;
        int slot;
        // A tile is looked up only when the hand is shown and the slot word is a number; otherwise
        // tile is null.
        TileController tile = words.Length > 1 && hand_shown && int.TryParse(words[1], out slot) ? hand_tile(slot) : null;
        if ((name == "drag" && words.Length == 4) || (name == "rotate" && words.Length == 2))
        {
            if (tile == null)
            {
                Console.WriteLine(hand_shown ? "No tile in slot " + words[1] : "No hand is shown");
            }
            else if (name == "rotate")
            {
                tile.rotate();
            }
            else
            {
                // X and Y are cells, not pixels. "drag 1 3 4" places the mouse at (450, 350), and
                // drop then reads the cell back from the tile's position.
                Input.mousePosition = top_left + new Vector3(tile_size * float.Parse(words[2]), -tile_size * float.Parse(words[3]), 0);
                tile.drag();
                tile.drop();
            }
        }
        else if (name == "next")
        {
            if (hand_shown)
            {
                game.clicked_next();
            }
        }
        else if (name == "click")
        {
            game.clicked_anywhere();
        }
        else if (name == "round")
        {
            if (round_button.activeInHierarchy)
            {
                game.Start_a_game();
            }
        }
        else if (name == "again")
        {
            if (final_win.activeInHierarchy)
            {
                // The round count is reset before starting, so "again" begins a fresh match rather
                // than the next round.
                game.reset_round_count();
                game.Start_a_game();
            }
        }
        else if (name == "pick" && words.Length == 3)
        {
            // Unlike drag, pick takes screen points as given.
            Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
            palette.color_picker();
            Console.WriteLine("Slider: " + palette.slider.value);
        }
        else
        {
            Console.WriteLine("Commands: drag SLOT X Y, rotate SLOT, next, click, round, again, pick X Y");
        }
    }

    public static string score_text(GameObject slot)
    {
        // Child 0 of the slot is its Panel; Score is found by name below it.
        return slot.transform.GetChild(0).Find("Score").GetComponent<Text>().text;
    }

    // What the screen shows
    public void show()
    {
        Console.WriteLine("Board (hex/turns):");
        for (int y = 0; y < 7; y++)
        {
            string row = "";
            for (int x = 0; x < 6; x++)
            {
                Tile t = game.theGame.getTileAt(x, y);
                // A hex of up to eight digits plus "/" and a turn count fits in the width of 11.
                row += (t == null ? "." : t.getHex().ToString("X") + "/" + t.GetRotation()).PadLeft(11);
            }
            Console.WriteLine(row);
        }
        int seat = current_seat();
        if (seat >= 0 && next_button.activeInHierarchy)
        {
            string hand = "";
            for (int i = 0; i < 3; i++)
            {
                TileController tile = hand_tile(i + 1);
                if (tile != null)
                {
                    // A tile still at its hand position has not been moved onto the board.
                    bool placed = tile.transform.position != tile.transform.parent.position;
                    hand += " " + (i + 1) + ") " + tile.Hex.ToString("X") + "/" + turns(tile.transform) + (placed ? " at " + tile.X_Coord + "," + tile.Y_Coord : "");
                }
            }
            Console.WriteLine("Seat " + seat + " (" + game.players.playerList[seat] + ") to play, hand:" + hand);
        }
        foreach (GameObject slot in score_slots)
        {
            if (slot.activeInHierarchy)
            {
                Transform panel = slot.transform.GetChild(0);
                // The seat is the index of the Score text's colour in player_colors, or -1 when no
                // colour matches.
                int owner = Array.IndexOf(PlayerController.player_colors, panel.GetChild(1).GetComponent<Graphic>().color);
                Console.WriteLine("Score, seat " + owner + ": " + score_text(slot));
            }
        }
        if (round_button.activeInHierarchy)
        {
            Console.WriteLine("Round button: " + round_button.GetComponent<Text>().text);
        }
        if (final_win.activeInHierarchy)
        {
            Console.WriteLine("Final win: seat " + Array.IndexOf(PlayerController.player_colors, final_win.GetComponent<Graphic>().color));
        }
    }
}
