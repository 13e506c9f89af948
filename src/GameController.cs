/*
 * Runs a turn-based tile game in Unity: it builds the board, deals tiles into three hand slots,
 * and after each turn animates player avatars along the connected strings of placed tiles.
 * Start_a_game fills the static sprite and prefab tables once, lays fixed tiles in columns 0 and
 * 5, picks a starting player and calls after_sliding, which moves to the next active player,
 * refills that hand and redraws the path highlights. clicked_next commits the hand tiles that were
 * moved to the Gameboard, then calls slide_Character for one avatar, or for all eight once the
 * deck is used up. FixedUpdate then steps each sliding avatar from node to node until every
 * avatar_complete flag is set, and finished_sliding_check unlocks the next turn. Robot players are
 * driven from Update through take_robot_turn, and scoring, rounds and the winner panel run only
 * during the all-avatar slide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Board state, replaced with a new Gameboard on each Start_a_game call.
    /// </summary>
    public Gameboard theGame;
    public GameObject theTileFrameArea;
    /// <summary>
    /// The three hand slots, indexed 0 to 2; the parent of slot 0 also serves as the score panel in
    /// several methods.
    /// </summary>
    public GameObject[] theHandArea;
    public Image[] theTopSluiceGates;
    /// <summary>
    /// One slot per player, 0 to 7; child 0 of each slot is the avatar that slides along the paths.
    /// </summary>
    public GameObject[] theAvatarSlots;
    /// <summary>
    /// One bouncing pointer per player; after_sliding hides all of them and then shows only the
    /// current player's.
    /// </summary>
    public GameObject[] theAvatarPointers;
    public GameObject SoundManager;
    public PlayerController players;
    public GameObject settingsCanvas;
    public GameObject startScreenCanvas;

    /// <summary>
    /// Board origin and tile edge length in world units, recomputed by UpdateVisualSizes every time
    /// a tile image is created.
    /// </summary>
    public static Vector3 visualTopLeft;
    public static float visualTileSize;
    /// <summary>
    /// Starts at 1, goes up once per scoring slide in after_sliding and is set back by
    /// reset_round_count; Start_a_game uses it to rotate which player starts.
    /// </summary>
    private int round = 1;
    /// <summary>
    /// Target heading shared by every sliding avatar; Update turns each incomplete avatar toward it
    /// by at most 20 degrees per frame.
    /// </summary>
    private Quaternion qTo = Quaternion.identity;

    private int current_player;
    private int num_tiles_grabbed;
    private int num_tiles_played;
    /// <summary>
    /// Set by slide_Character and cleared by finished_sliding_check once all eight avatars are
    /// complete. FixedUpdate moves avatars only while it is set, and after_sliding returns early
    /// while it is set.
    /// </summary>
    private bool next_turn_locked;
    /// <summary>
    /// Selects the scoring slide, in which all eight avatars move and finished strings earn points.
    /// It is set when the current player's path reaches the pond (show_current_sluice_path) or when
    /// the deck is used up (clicked_next).
    /// </summary>
    private bool slide_show_happiness;
    /// <summary>
    /// Either 1 for a normal turn or 8 for the scoring slide; Update uses it to decide which
    /// avatars to rotate.
    /// </summary>
    private int number_of_characters_to_slide;

    /// <summary>
    /// These per-avatar arrays are indexed by player number 0 to 7 and hold each avatar's slide
    /// state: current cell, entry position on the tile, node index and interpolation endpoints.
    /// </summary>
    private int[] length_slid = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    private int[] slide_current_tile_index_x = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    private int[] slide_current_tile_index_y = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    private int[] slide_current_string_pos = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    private Transform[] avatar_transform = new Transform[] { null, null, null, null, null, null, null, null };
    private Transform[] avatar_parent = new Transform[] { null, null, null, null, null, null, null, null };
    /// <summary>
    /// Start cell and entry position of each avatar's slide; the walk stops instead of entering
    /// that string again, which prevents an endless loop around a closed path.
    /// </summary>
    private int[][] slide_halt_condition = new int[][] { new int[3], new int[3], new int[3], new int[3], new int[3], new int[3], new int[3], new int[3] };

    private Vector3[] slide_Start_Pos = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    private Vector3[] slide_End_Pos = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    /// <summary>
    /// World units per second. The interpolation fraction is (elapsed seconds * 400) / segment
    /// length.
    /// </summary>
    private float slide_speed = 400F;
    private float[] slide_startTime = new float[] { 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F };
    private float[] slide_journeyLength = new float[] { 0F, 0F, 0F, 0F, 0F, 0F, 0F, 0F };
    private int[] current_path_pos = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// Starts true so that FixedUpdate skips every avatar until slide_Character marks it as moving.
    /// </summary>
    private bool[] avatar_complete = new bool[] { true, true, true, true, true, true, true, true };
    private int[] player_scores = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };
    /// <summary>
    /// True blocks Update from starting a robot turn. It is cleared at game start and after a
    /// normal slide finishes, and set again as soon as take_robot_turn begins.
    /// </summary>
    bool robot_taken_turn = true;
    /// <summary>
    /// Static, so it survives scene reloads. Keys 0 to 2 are background and rotate-handle prefabs,
    /// 3 to 18 are sprites and marker prefabs reached through componentNames, and larger keys are
    /// string prefabs; the values mix GameObjects and Sprites, so callers cast to the type they
    /// expect.
    /// </summary>
    private static Dictionary<int, UnityEngine.Object> componentTransforms = new Dictionary<int, UnityEngine.Object>();
    private static Dictionary<string, int> componentNames = new Dictionary<string, int>();

    void Start()
    {
        // componentTransforms is static and filled only once. Start_a_game registers the keys
        // only while it is empty, so a reloaded scene still starts a game.
        Start_a_game();
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.Escape))
        {
        }
        // On a normal turn only the current player's avatar is rotated; during the scoring slide
        // every avatar still moving is rotated.
        if (number_of_characters_to_slide == 1)
        {
            if (avatar_transform[current_player])
            {
                if (next_turn_locked && !avatar_complete[current_player])
                {
                    avatar_transform[current_player].rotation = Quaternion.RotateTowards(avatar_transform[current_player].rotation, qTo, 20F);
                }
            }
        }
        else
        {
            for (int i = 0; i < avatar_transform.Length; i++)
            {
                if (avatar_transform[i])
                {
                    if (next_turn_locked && !avatar_complete[i])
                    {
                        avatar_transform[i].rotation = Quaternion.RotateTowards(avatar_transform[i].rotation, qTo, 20F);
                    }
                }
            }
        }
        // A robot turn starts at most once per turn, because take_robot_turn sets robot_taken_turn
        // before it does anything else.
        if (players.playerList[current_player] == PlayerController.playerTypes.ROBOT
            && !robot_taken_turn)
        {
            take_robot_turn();
        }
    }

    void FixedUpdate()
    {
        // For each avatar still moving: if it is within 1 unit of its current target, the next
        // node is chosen; otherwise it keeps interpolating toward the target.
        for (int i = 0; i < 8; i++)
        {
            if (avatar_complete[i])
            {
                continue;
            }
            // Right after slide_Character, the start and end positions are equal, so the first
            // fixed step takes this branch and picks the first node at once.
            if (avatar_transform[i] != null && Vector3.Distance(avatar_transform[i].position, slide_End_Pos[i]) < 1F && next_turn_locked == true)
            {
                // The tile the avatar is currently on; its string is found by the entry position
                // stored in slide_current_string_pos.
                Tile theTile = theGame.getTileAt(slide_current_tile_index_x[i], slide_current_tile_index_y[i]);
                if (theTile != null)
                {
                    slide_startTime[i] = Time.time;
                    // end_path_node starts at 2 * node index, so the child index end_path_node -
                    // current_path_pos equals current_path_pos and walks forward. If the avatar
                    // enters at the string's first end, it is set to -1 and later becomes
                    // last_index - 1, so the walk runs backward: with 5 nodes and entering at
                    // pEnds[0], the children are visited in the order 4, 3, 2, 1, 0.
                    int string_index = -1;
                    int end_path_node = 2 * current_path_pos[i];
                    for (int j = 0; j < theTile.GetStringCount(); j++)
                    {
                        int[] pEnds = theTile.GetStringEnds(j);

                        // If more than one string touches the entry position, the last matching
                        // string wins.
                        if (pEnds[0] == slide_current_string_pos[i] || pEnds[1] == slide_current_string_pos[i])
                        {
                            string_index = j;
                        }

                        if (pEnds[0] == slide_current_string_pos[i])
                        {
                            end_path_node = -1;
                        }
                    }

                    // No string on this tile touches the entry position, so the avatar stops here.
                    if (string_index == -1)
                    {
                        avatar_complete[i] = true;
                        finished_sliding_check();
                    }
                    else
                    {
                        // Expects the tile graphic's children to be in the same order as the
                        // tile's strings, so a string index can pick its graphic child.
                        if (string_index > (theTile.myGraphic.childCount - 1))
                        {
                            Debug.LogError("I don't have a child object that matches this string on the graphic");
                            return;
                        }

                        Transform string_graphic = theTile.myGraphic.GetChild(string_index);
                        // The exit position of the string; it is used after the last node to find
                        // the neighbouring tile.
                        int next_string_pos = theTile.GetOtherEnd(slide_current_string_pos[i]);

                        // Number of path nodes on this string graphic; reaching it means the
                        // string is finished.
                        int last_index = string_graphic.childCount;
                        if (end_path_node == -1)
                        {
                            end_path_node = last_index - 1;
                        }

                        // The node index has run past the nodes that exist, so the avatar is
                        // stopped rather than indexing out of range.
                        if ((last_index - 1) < current_path_pos[i])
                        {
                            Debug.LogError("I don't have any path position nodes to get to!");
                            avatar_complete[i] = true;
                            finished_sliding_check();
                            return;
                        }
                        // World position of the next node, which becomes the end of the new
                        // segment.
                        Vector3 targetVector = string_graphic.GetChild(end_path_node - current_path_pos[i]).position;


                        // The new segment runs from where the avatar is now to the chosen node,
                        // and its length sets the interpolation speed.
                        slide_Start_Pos[i] = avatar_transform[i].position;
                        slide_End_Pos[i] = targetVector;
                        slide_journeyLength[i] = Vector3.Distance(slide_Start_Pos[i], slide_End_Pos[i]);
                        length_slid[i] += 1;
                        if (current_path_pos[i] % 20 == 0)
                        {

                        }
                        // The counter advances before the end-of-string check below, so it equals
                        // last_index exactly when the final node has just been targeted.
                        current_path_pos[i]++;

                        // Heading in degrees from Atan(dx/dy), turned 180 when moving upward.
                        // Example: from (0,10) to (10,0), dx=-10 and dy=10, Atan gives -45,
                        // start.y is above end.y, so qTo becomes a 45 degree Z rotation. When dy
                        // is 0, the previous heading is kept.
                        float deltaX = slide_Start_Pos[i].x - slide_End_Pos[i].x;
                        float deltaY = slide_Start_Pos[i].y - slide_End_Pos[i].y;
                        if (deltaY != 0)
                        {
                            float angle1 = Mathf.Atan(deltaX / deltaY) * 180.0f / Mathf.PI;
                            if (slide_Start_Pos[i].y > slide_End_Pos[i].y)
                            {
                                qTo = Quaternion.Euler(0, 0, -angle1);
                            }
                            else
                            {
                                qTo = Quaternion.Euler(0, 0, (-angle1) + 180);
                            }
                        }

                        // The avatar is moved under the hand area, the tile graphic is made the
                        // last sibling of its parent, and then the avatar is placed under the
                        // string graphic. World positions are kept at each step, so the avatar is
                        // drawn over the tile it is crossing.
                        avatar_transform[i].SetParent(theHandArea[0].transform, true);
                        theTile.myGraphic.SetAsLastSibling();
                        avatar_transform[i].SetParent(string_graphic, true);
                        // Last node of this string reached: score if scoring, then try to continue
                        // into the neighbouring tile's string.
                        if (current_path_pos[i] >= last_index)
                        {
                            // During the scoring slide, each string an avatar completes adds one
                            // point to that player.
                            if (slide_show_happiness)
                            {
                                update_score(i, 1);
                            }
                            // Check for an adjacent string
                            //  It has to be different than the one we just came from
                            int[] next = Tile.GetAdjacentString(
                                slide_current_tile_index_x[i],
                                slide_current_tile_index_y[i],
                                next_string_pos);
                            // Continues only if the neighbour offers an entry position, holds a
                            // tile, and is not the string where this slide started.
                            if ((next[2] != 0) && (theGame.getTileAt(next[0], next[1]) != null)
                                && ((next[0] != slide_halt_condition[i][0])
                                || (next[1] != slide_halt_condition[i][1])
                                || (next[2] != slide_halt_condition[i][2])))
                            {
                                // The avatar now enters the neighbouring tile at the given
                                // position.
                                slide_current_tile_index_x[i] = next[0];
                                slide_current_tile_index_y[i] = next[1];
                                slide_current_string_pos[i] = next[2];

                                next_string_pos = theGame.getTileAt(slide_current_tile_index_x[i], slide_current_tile_index_y[i]).GetOtherEnd(
                                    slide_current_string_pos[i]);
                                // GetOtherEnd returning 0 means the entered string has no exit, so
                                // the slide ends.
                                if (next_string_pos == 0)
                                {
                                    avatar_complete[i] = true;
                                    finished_sliding_check();
                                }
                                else
                                {
                                    last_index = Tile.GetPathLength(slide_current_string_pos[i], next_string_pos);
                                    // Restarts the node index so the next fixed step takes the
                                    // first node of the new string.
                                    current_path_pos[i] = 0;
                                }
                            }
                            else
                            {
                                avatar_complete[i] = true;
                                finished_sliding_check();
                            }
                        }
                    }
                }
                else
                {
                    // No tile in the current cell, so the avatar stops.
                    avatar_complete[i] = true;
                    finished_sliding_check();
                }
            }
            else if (next_turn_locked == true)
            {
                // Linear interpolation over time. Vector3.Lerp clamps the fraction to 1, so an
                // avatar waits at its target until the distance check above moves it on.
                float distCovered = (Time.time - slide_startTime[i]) * slide_speed;
                float fracJourney = distCovered / slide_journeyLength[i];
                avatar_transform[i].position = Vector3.Lerp(slide_Start_Pos[i], slide_End_Pos[i], fracJourney);
            }
        }
    }

    /// <summary>
    /// Runs whenever one avatar finishes. Only after all eight flags are true does it unlock turns
    /// and call after_sliding.
    /// </summary>
    public void finished_sliding_check()
    {
        bool bDone = true;
        for (int i = 0; i < avatar_transform.Length; i++)
        {
            if (!avatar_complete[i])
            {
                bDone = false;
            }
        }
        if (bDone)
        {
            next_turn_locked = false;
            after_sliding();
            // After a normal turn, a robot whose turn comes next may act. The scoring slide
            // instead leaves the round button to continue play.
            if (!slide_show_happiness)
            {

                robot_taken_turn = false;
            }
        }
    }


    // Start a new game with a new gameboard
    public void Start_a_game()
    {
        // If Gameboard not exists, initialize a new one
        if (componentTransforms.Count == 0)
        {
            // Normal game Mode
            // Tile Utilities
            componentNames.Add("cup", 3);
            // Keys 3 to 9 are the plain utility sprites, 10 to 16 their green variants, and 17 and
            // 18 the bad and good markers. Keys 0 to 2 are kept for the background and rotate
            // prefabs below.
            componentNames.Add("cap", 4);
            componentNames.Add("curve", 5);
            componentNames.Add("corner", 6);
            componentNames.Add("L", 7);
            componentNames.Add("straight", 8);
            componentNames.Add("switch", 9);

            // Pollution
            componentNames.Add("cupgreen", 10);
            // A sprite whose name contains "_nowater" is swapped to these keys by replacing that
            // text with "green", e.g. "cup_nowater" becomes "cupgreen", key 10.
            componentNames.Add("capgreen", 11);
            componentNames.Add("curvegreen", 12);
            componentNames.Add("cornergreen", 13);
            componentNames.Add("Lgreen", 14);
            componentNames.Add("straightgreen", 15);
            componentNames.Add("switchgreen", 16);

            // Helpers
            componentNames.Add("bad", 17);
            // Marker prefabs that mark_tile puts under tile images; unmark_tile and remove_RedX
            // later find them by the "Good" and "Bad" in their names.
            componentNames.Add("good", 18);

            // Tile Backgrounds
            componentTransforms.Add(0, Resources.Load("Tile BG", typeof(GameObject)));
            // Key 0 is the draggable hand tile background with a TileController, 1 is the plain
            // background for fixed board tiles, and 2 is the rotate handle added to hand tiles.
            componentTransforms.Add(1, Resources.Load("Tile BG Empty", typeof(GameObject)));
            componentTransforms.Add(2, Resources.Load("Rotate", typeof(GameObject)));

            // Normal Tile Utilities
            componentTransforms.Add(componentNames["cup"], Resources.Load("Tile Components/cup", typeof(Sprite)));
            componentTransforms.Add(componentNames["cap"], Resources.Load("Tile Components/cap", typeof(Sprite)));
            componentTransforms.Add(componentNames["curve"], Resources.Load("Tile Components/curve", typeof(Sprite)));
            componentTransforms.Add(componentNames["corner"], Resources.Load("Tile Components/corner", typeof(Sprite)));
            componentTransforms.Add(componentNames["L"], Resources.Load("Tile Components/L", typeof(Sprite)));
            componentTransforms.Add(componentNames["straight"], Resources.Load("Tile Components/straight", typeof(Sprite)));
            componentTransforms.Add(componentNames["switch"], Resources.Load("Tile Components/switch", typeof(Sprite)));

            // Pollution
            componentTransforms.Add(componentNames["cupgreen"], Resources.Load("Tile Components/cup", typeof(Sprite)));
            componentTransforms.Add(componentNames["capgreen"], Resources.Load("Tile Components/cap", typeof(Sprite)));
            componentTransforms.Add(componentNames["curvegreen"], Resources.Load("Tile Components/curve", typeof(Sprite)));
            componentTransforms.Add(componentNames["cornergreen"], Resources.Load("Tile Components/corner", typeof(Sprite)));
            componentTransforms.Add(componentNames["Lgreen"], Resources.Load("Tile Components/L", typeof(Sprite)));
            componentTransforms.Add(componentNames["straightgreen"], Resources.Load("Tile Components/straight", typeof(Sprite)));
            componentTransforms.Add(componentNames["switchgreen"], Resources.Load("Tile Components/switch", typeof(Sprite)));

            // Helpers
            componentTransforms.Add(componentNames["bad"], Resources.Load("Bad", typeof(GameObject)));
            componentTransforms.Add(componentNames["good"], Resources.Load("Good", typeof(GameObject)));

            // Add Strings
            //    Ex. for Hex value 21, the 8 slot is the low end ("2") and the 1 is the high end ("4")
            componentTransforms.Add(33, Resources.Load("String 21", typeof(GameObject)));

            // Each key is the prefab's two-digit name read as hexadecimal, e.g. 0x31 = 49 and 0x65
            // = 101. create_tile_image takes a tile's hex one byte at a time and uses each byte as
            // one of these keys.
            componentTransforms.Add(49, Resources.Load("String 31", typeof(GameObject)));
            componentTransforms.Add(50, Resources.Load("String 32", typeof(GameObject)));

            componentTransforms.Add(65, Resources.Load("String 41", typeof(GameObject)));
            componentTransforms.Add(66, Resources.Load("String 42", typeof(GameObject)));
            componentTransforms.Add(67, Resources.Load("String 43", typeof(GameObject)));

            componentTransforms.Add(81, Resources.Load("String 51", typeof(GameObject)));
            componentTransforms.Add(82, Resources.Load("String 52", typeof(GameObject)));
            componentTransforms.Add(83, Resources.Load("String 53", typeof(GameObject)));
            componentTransforms.Add(84, Resources.Load("String 54", typeof(GameObject)));

            componentTransforms.Add(97, Resources.Load("String 61", typeof(GameObject)));
            componentTransforms.Add(98, Resources.Load("String 62", typeof(GameObject)));
            componentTransforms.Add(99, Resources.Load("String 63", typeof(GameObject)));
            componentTransforms.Add(100, Resources.Load("String 64", typeof(GameObject)));
            componentTransforms.Add(101, Resources.Load("String 65", typeof(GameObject)));

            componentTransforms.Add(114, Resources.Load("String 72", typeof(GameObject)));
            componentTransforms.Add(115, Resources.Load("String 73", typeof(GameObject)));
            componentTransforms.Add(116, Resources.Load("String 74", typeof(GameObject)));
            componentTransforms.Add(117, Resources.Load("String 75", typeof(GameObject)));
            componentTransforms.Add(118, Resources.Load("String 76", typeof(GameObject)));

            componentTransforms.Add(130, Resources.Load("String 82", typeof(GameObject)));
            componentTransforms.Add(131, Resources.Load("String 83", typeof(GameObject)));
            componentTransforms.Add(132, Resources.Load("String 84", typeof(GameObject)));
            componentTransforms.Add(133, Resources.Load("String 85", typeof(GameObject)));
            componentTransforms.Add(134, Resources.Load("String 86", typeof(GameObject)));
        }

        // Start off with an empty hand of tiles
        players.playerHand = new Tile[][]
        {
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null },
            new Tile[] { null, null, null }
        };

        // Erase Old Game
        for (int j = 0; j < 3; j++)
        {// each player
            // Clears the three hand slots. Destroy is deferred until the end of the frame, so
            // childCount does not shrink during the loop.
            for (int i = 0; i < theHandArea[j].transform.childCount; i++)
            {
                UnityEngine.Object.Destroy(theHandArea[j].transform.GetChild(i).gameObject);
            }
        }
        // Clears every board tile graphic left from the previous game.
        for (int i = 0; i < theTileFrameArea.transform.childCount; i++)
        {
       
            UnityEngine.Object.Destroy(theTileFrameArea.transform.GetChild(i).gameObject);
            
        }
        // The Gameboard receives the PlayerController, so board rules can see the player list.
        theGame = new Gameboard(this.players);

        // Copies the card list into the shared deck and shuffles it; num_tiles_grabbed is the
        // index of the next card to deal.
        TileController.tile_set = new int[Tile.g_cards.Length];
        TileController.setGameController(this);
        for (int i = 0; i < Tile.g_cards.Length; i++)
        {
            TileController.tile_set[i] = Tile.g_cards[i];
        }
        TileController.Shuffle();
        num_tiles_grabbed = 0;

        // Put a static tile in the lefthand column and in the righthand column here
        for (int i = 0; i < 7; i++)
        {
            // Column 0, rows 0 to 6, gets fixed tiles of hex 50 (0x32, "String 32") set to
            // rotation 1 and drawn turned -90 degrees. They use the plain background and get no
            // rotate handle.
            theGame.setTile(new Tile(50), 0, i);
            theGame.getTileAt(0, i).SetRotation(1);
            theGame.getTileAt(0, i).myGraphic = create_tile_image(0, i, 50, -90, theTileFrameArea, false);

            // Column 5 gets unrotated fixed tiles of hex 84 (0x54, "String 54"), so the playable
            // columns are 1 to 4.
            theGame.setTile(new Tile(84), 5, i);
            theGame.getTileAt(5, i).myGraphic = create_tile_image(5, i, 84, 0, theTileFrameArea, false);
        }

        // Must run before the player counts below; with no players it makes players 0 to 3 robots,
        // so the count is never zero.
        initialize_garbage_game();
        // show player avatars
        for (int i = 7; i > -1; i--)
        {
            // Slots of inactive players are hidden. An active player's avatar button stays
            // disabled until updateGraphics enables it for the current player.
            theAvatarSlots[i].SetActive(false);
            if (players.playerList[i] != PlayerController.playerTypes.NONE)
            {
                theAvatarSlots[i].SetActive(true);
                if (theAvatarSlots[i].transform.childCount > 0)
                {
                    theAvatarSlots[i].transform.GetChild(0).GetComponent<Button>().enabled = false;
                }
            }
            else
            {
                theAvatarPointers[i].SetActive(false);
            }
        }

        //Which player goes first (last value of i, look for player type.
        for (int i = 7; i > -1; i--)
        {
            // Scanning from 7 down to 0 leaves current_player at the lowest active index.
            if (players.playerList[i] != PlayerController.playerTypes.NONE)
            {
                current_player = i;
            }
        }

        // if Second round, start with player number round-1
        int number_of_players = 0;
        // Number of active players; it is at least one after initialize_garbage_game, so the
        // modulo below is never by zero.
        for (int i = 7; i > -1; i--)
        {
            if (players.playerList[i] != PlayerController.playerTypes.NONE)
            {
                number_of_players++;
            }
        }
        // Offset among active players. With 3 players: in round 1, (1-2)%3 is -1 in C#, which
        // becomes 2, so the third active player is chosen and after_sliding then wraps to the
        // first; in round 2 the offset is 0, so the lowest player is chosen and after_sliding
        // moves to the second.
        int starting_player = (round - 2) % number_of_players;
        if (starting_player < 0)
        {
            starting_player = number_of_players - 1;
        }
        // Counts active players forward from the lowest one. If there are too few of them,
        // current_player stays unchanged.
        if (starting_player != 0)
        {
            int count = 0;
            for (int i = current_player + 1; i < 8; i++)
            {
                if (players.playerList[i] != PlayerController.playerTypes.NONE)
                {
                    count++;
                    if (count == starting_player)
                    {
                        current_player = i;
                        break;
                    }
                }
            }
        }

        // Shows the last four score panel children again, which slide_Character hides during a
        // scoring slide, and hides the winner and final-win panels.
        Transform scorePanel = theHandArea[0].transform.parent;
        scorePanel.Find("Winner Display").gameObject.SetActive(false);
        for (int i = scorePanel.childCount - 1; i > scorePanel.childCount - 5; i--)
        {
            scorePanel.GetChild(i).gameObject.SetActive(true);
        }
        scorePanel.Find("Winner Display").gameObject.SetActive(false);
        theTileFrameArea.transform.parent.Find("FinalWin").gameObject.SetActive(false);


        // With scoring off and turns unlocked, after_sliding advances the player, deals a hand and
        // draws the paths; the robot flag is cleared so a robot player can act.
        slide_show_happiness = false;
        after_sliding();
        robot_taken_turn = false;
    }
    /// <summary>
    /// Builds a tile image under location and returns its transform. show_bg chooses the draggable
    /// background (whose TileController gets the hex) or the plain one. Each nonzero byte of hex,
    /// from low to high, adds the matching string prefab: 84 adds only "String 54", and 0x2154 adds
    /// "String 54" and then "String 21". A hex of zero or below adds no strings.
    /// </summary>
    public Transform create_tile_image(int x, int y, int hex, int rotation, GameObject location, bool show_bg = true)
    {
        GameObject obj;

        // Only the draggable background stores the hex, which clicked_next and setTempTile later
        // read back through TileController.Hex.
        if (show_bg)
        {
            obj = Instantiate(componentTransforms[0]) as GameObject;
            obj.transform.SetParent(location.transform, false);
            obj.GetComponent<TileController>().Hex = hex;
        }
        else
        {
            obj = Instantiate(componentTransforms[1]) as GameObject;
            obj.transform.SetParent(location.transform, false);
        }


        GameObject childObj;
        int num = hex;
        // Takes the low byte, then shifts right by 8, until no bits remain.
        while (num > 0)
        {
            int next = num & 0xFF;
            if (next > 0)
            {
                childObj = Instantiate(componentTransforms[next]) as GameObject;
                childObj.transform.SetParent(obj.transform, false);
            }
            num >>= 8;
        }

        // The rotate handle is added last, so it sits on top of the string images.
        if (show_bg)
        {
            childObj = Instantiate(componentTransforms[2]) as GameObject;
            childObj.transform.SetParent(obj.transform, false);
        }

        UpdateVisualSizes();

        // An x or y of -1 leaves the image at the parent's origin, as for hand slots. Otherwise it
        // moves one tile size per column to the right and per row downward, then turns by rotation
        // degrees.
        if ((x != -1) && (y != -1))
        {
            obj.transform.Translate(visualTileSize * x, -visualTileSize * y, 0);
            obj.transform.Rotate(0, 0, rotation);
        }
        return obj.transform;
    }

    // Visual size adjustments
    // Does it work on any screen with any resolution
    public void UpdateVisualSizes()
    {
        // One tile edge equals the frame area's rect width times its world scale, so positions
        // follow the frame at any resolution.
        visualTopLeft = theTileFrameArea.transform.position;
        visualTileSize = theTileFrameArea.GetComponent<RectTransform>().rect.width * theTileFrameArea.transform.lossyScale.x;
    }

    /// <summary>
    /// Used only when no player is active; it makes players 0 to 3 robots so a game can run on its
    /// own.
    /// </summary>
    public void initialize_garbage_game()
    {
        // look at the player list to see if we have any player.
        bool bHasPlayer = false;
        for (int p = 0; p < 8; p++)
        {
            if (players.playerList[p] != PlayerController.playerTypes.NONE)
            {
                bHasPlayer = true;
            }
        }
        if (bHasPlayer == false)
        {
            //Make the garbageboard
            players.playerList[0] = PlayerController.playerTypes.ROBOT;
            players.playerList[1] = PlayerController.playerTypes.ROBOT;
            players.playerList[2] = PlayerController.playerTypes.ROBOT;
            players.playerList[3] = PlayerController.playerTypes.ROBOT;
        }
    }
    // When there's no more animation
    //  Let the next player have a turn
    public void after_sliding()
    {
        // Does nothing while avatars are still sliding; finished_sliding_check calls it again
        // after unlocking.
        if (next_turn_locked)
        {
            return;
        }
        // Normal turn: each avatar used is returned to the slot it came from with scale 1 and no
        // rotation, and its tracking entries are cleared.
        if (!slide_show_happiness)
        {
            for (int i = 0; i < 8; i++)
            {
                if (avatar_transform[i] != null)
                {
                    avatar_transform[i].GetComponent<Button>().enabled = false;
                    avatar_transform[i].SetParent(null);
                    avatar_transform[i].SetParent(avatar_parent[i], true);
                    avatar_transform[i].localPosition = new Vector3(0, 0, 0);
                    avatar_transform[i].localScale = new Vector3(1, 1, 1);
                    avatar_parent[i] = null;
                    avatar_transform[i].rotation = Quaternion.identity;
                    avatar_transform[i] = null;
                }
            }
            // Moves to the next active player, wrapping modulo 8; this depends on at least one
            // active player, which initialize_garbage_game ensures.
            while (true)
            {
                this.current_player = (this.current_player + 1) % 8;
                if (players.playerList[current_player] != PlayerController.playerTypes.NONE)
                {
                    break;
                }
            }
            // They need a new tile
            for (int i = 0; i < 3; i++)
            {
                // Fills each empty hand slot from the deck until the deck runs out; slots stay
                // empty once num_tiles_grabbed reaches the deck length.
                if (players.playerHand[current_player][i] == null && TileController.tile_set.Length > num_tiles_grabbed)
                {
                    players.playerHand[current_player][i] = new Tile(TileController.tile_set[num_tiles_grabbed]);
                    num_tiles_grabbed++;
                }
            }

            // we have enable only one avatarPointer, we need to reset all and then enable corrent one
            for (int i = 0; i < theAvatarPointers.Length; i++)
            {
                // Only the current player's pointer stays visible.
                theAvatarPointers[i].SetActive(false);
            }
            theAvatarPointers[this.current_player].SetActive(true);
            updateGraphics();
        }
        else
        {
            Transform scorePanel = theHandArea[0].transform.parent;
            GameObject roundNumberButton = scorePanel.Find("Winner Display").gameObject.transform.Find("round_button").gameObject;
            roundNumberButton.SetActive(true);
            round++;
            roundNumberButton.GetComponentInChildren<Text>().text = "Round " + round;
            check_for_winner();
        }

    }

    private void showAvatars()
    {
    }

    // Update each within the chain of tile's graphics. ??
    private void updateGraphics()
    {
        // Show the tile placment
        show_current_sluice_path();

        // Each hand tile is drawn into its own slot, with a background and rotate handle, at the
        // slot's origin.
        for (int i = 0; i < 3; i++)
        {
            if (players.playerHand[current_player][i] != null)
            {
                create_tile_image(-1, 0, players.playerHand[current_player][i].getHex(), 0, theHandArea[i], true);
            }
        }
        // Enable avatar button
        theAvatarSlots[this.current_player].transform.GetChild(0).GetComponent<Button>().enabled = true;
    }

    /// <summary>
    /// Ends a running normal-turn slide early: it marks the first avatar still moving as complete
    /// and runs finished_sliding_check. A normal turn moves only one avatar, so this ends the
    /// animation.
    /// </summary>
    public void clicked_anywhere()
    {
        // This section skips
        if (!slide_show_happiness)
        {
            // Scoring slides cannot be skipped this way.
            for (int i = 0; i < 8; i++)
            {
                if (!avatar_complete[i])
                {
                    for (int j = 0; j < 8; j++)
                    {
                        avatar_complete[i] = true;
                    }
                    finished_sliding_check();
                    return;
                }
            }
        }
    }

    // Next turn button
    public void clicked_next()
    {
        // Stops the pointer bounce that setBounce started and resets the tiles-played count.
        Animator avatarAnimationbounce = theAvatarPointers[current_player].GetComponent<Animator>();
        avatarAnimationbounce.SetBool("Bouncing", false);
        num_tiles_played = 0;
        theAvatarPointers[current_player].SetActive(false);
        if (!slide_show_happiness)
        {
            for (int i = 0; i < 8; i++)
            {
                if (!avatar_complete[i])
                {
                    for (int j = 0; j < 8; j++)
                    {
                        avatar_complete[i] = true;
                    }
                    finished_sliding_check();
                    return;
                }
            }
        }
        // The last three children of the hand panel are taken as the hand positions; negative
        // indices are skipped when the panel has fewer children.
        for (int i = (theHandArea[0].transform.parent.childCount - 3); i < theHandArea[0].transform.parent.childCount; i++)
        {
            if (i < 0)
            {
                continue;
            }
            Transform handObj = theHandArea[0].transform.parent.GetChild(i).GetChild(0);
            // A tile whose image has moved away from its slot has been placed on the board.
            if (handObj.position != theHandArea[0].transform.parent.GetChild(i).transform.position)
            {
                // The slot's name gives the hand index. An unknown name logs an error and falls
                // back to slot 0.
                int pos = 0;
                switch (theHandArea[0].transform.parent.GetChild(i).name)
                {
                    case "Hand Position 1":
                        pos = 0;
                        break;
                    case "Hand Position 2":
                        pos = 1;
                        break;
                    case "Hand Position 3":
                        pos = 2;
                        break;
                    default:
                        Debug.LogError("I don't recognize this hand position");
                        break;
                }
                // The tile leaves the hand and its image moves onto the board frame, so the next
                // Start_a_game clears it with the rest of the board.
                players.playerHand[current_player][pos] = null;
                handObj.SetParent(theTileFrameArea.transform);

                theHandArea[0].transform.parent.GetChild(i).transform.DetachChildren();
                Destroy(handObj.Find("Rotate(Clone)").gameObject);
                handObj.Find("Rotate(Clone)").SetParent(null);
                handObj.GetComponent<Image>().color = new Color(59F / 255.0F, 51F / 255.0F, 58F / 255.0F);

                TileController tileCont = handObj.GetComponent<TileController>();
                Tile t = new Tile(tileCont.Hex, 0);
                t.myGraphic = handObj;
                // Converts the image's Z angle into a rotation of 0 to 3, using the same formula
                // as setTempTile. Examples: 0 becomes 0, 270 gives (int)(-275/90) = -3, which
                // becomes 1, and 90 gives -1, which becomes 3.
                int ang = (int)((-handObj.rotation.eulerAngles.z - 5) / 90) % 4;
                if (ang < 0)
                {
                    ang = ang + 4;
                }
                t.SetRotation(ang);
                Destroy(handObj.GetComponent<TileController>());
                // The TileController is removed first, so the placed tile can no longer be
                // dragged. An illegal placement is hidden instead of being stored.
                if (theGame.isLegalMove(t, tileCont.X_Coord, tileCont.Y_Coord))
                {
                    theGame.setTile(t, tileCont.X_Coord, tileCont.Y_Coord);
                }
                else
                {
                    handObj.gameObject.SetActive(false);
                }

            }
        }

        // With the deck used up, this turn's slide becomes the scoring slide for all players.
        if (TileController.tile_set.Length <= num_tiles_grabbed)
        {
            slide_show_happiness = true;
        }
        number_of_characters_to_slide = 1;
        if (slide_show_happiness)
        {
            number_of_characters_to_slide = 8;
        }
        // Slides begin with the current player and wrap around. The start column is player/2 + 1,
        // so players 0 and 1 use column 1 and players 6 and 7 use column 4; the entry position is
        // 3 for even players and 2 for odd players. Each path is redrawn even for inactive
        // players.
        for (int i = 0; i < number_of_characters_to_slide; i++)
        {
            int player = (current_player + i) % 8;
            Debug.Log("Sliding Player ID " + player + " Happiness?" + slide_show_happiness + "number character" + number_of_characters_to_slide);
            make_path_green((player / 2) + 1, player);
            if (players.playerList[player] == PlayerController.playerTypes.NONE)
            {
                continue;
            }
            slide_Character((player / 2) + 1, 0, (player + 1) % 2 + 2, false, player);
        }
    }

    // Put green highlights across the entire path from source avatar
    public void show_current_sluice_path()
    {
        // 1) Remove previous path visuals
        for (int i = 0; i < 6; i++)
        {
            // Greys every tile in the 6 by 7 grid, including tiles stacked under it through
            // m_pNext. Tiles with no graphic are logged and skipped.
            for (int j = 0; j < 7; j++)
            {
                Tile currentT = theGame.getTileAt(i, j);
                while (currentT != null)
                {
                    Transform childImage = currentT.myGraphic;
                    if (childImage == null)
                    {
                        Debug.LogError("You have a null graphic, you bum-head!");
                        currentT = currentT.m_pNext;
                        continue;
                    }
                    set_strings_all_grey(childImage);
                    currentT = currentT.m_pNext;
                }
            }
        }

        // 2) Remake path visuals
        for (int j = 0; j < 8; j++)
        {
            // The other active players' paths are drawn first, so the current player's is drawn
            // last. Each make_path_green call resets the playable marks, so only the current
            // player's playable cells remain.
            if ((players.playerList[j] == PlayerController.playerTypes.NONE) || (j == current_player))
            {
                continue;
            }
            make_path_green((j / 2) + 1, j);
        } 
        // The current player's path decides scoring mode: it is on when the path ends at the pond,
        // and off when there is no path.
        StringInfo current_string_info = make_path_green((current_player / 2) + 1, current_player);
        if (current_string_info != null)
        {
            
            slide_show_happiness = current_string_info.is_connected;
        }
        else { slide_show_happiness = false; }
    }

    // Color the string graphics of the specified string
    //  But don't color flow or Uplift strings
    public void make_string_green(int index_x, int index_y, int string_pos, int player_id)
    {
        // the cup is at the top of the tile
        // string_pos = 1 : 8 - 1... 2 - 7
        // string_pos = 2 : 7 - 2... 3 - 6
        // string_pos = 3 : 6 - 3... 4 - 5
        // string_pos = 4 : 3 - 4... 5 - 2
        // string_pos = 5 : 2 - 5... 6 - 1
        // string_pos = 6 : 1 - 6... 7 - 8
        // string_pos = 7 : 8 - 7... 8 - 1
        // string_pos = 8 : 7 - 8... 1 - 2
        Tile t = theGame.getTileAt(index_x, index_y);
        // Tints the string that touches string_pos with the player's colour, and swaps a
        // "_nowater" sprite for its green variant. With no tile, no graphic or no matching string,
        // it returns without changes.
        if (t == null)
        {
            return;
        }
        // If several strings touch string_pos, the last match is used.
        int string_index = -1;
        for (int k = 0; k < t.GetStringCount(); k++)
        {
            int[] pEnds = t.GetStringEnds(k);

            if (pEnds[0] == string_pos || pEnds[1] == string_pos)
            {
                string_index = k;
            }
        }
        Transform childImage = t.myGraphic;
        if (childImage == null)
        {
            Debug.LogError("You have a null graphic, you bum-head!");
            return;
        }
        if ((string_index >= childImage.childCount) || (string_index < 0))
        {
            Debug.LogError("You are trying to get me to change a string that doesn't exist");
            return;
        }
        // The sprite name is read before tinting, because the green variant is found from this
        // name.
        string sSpriteOrigName = childImage.GetChild(string_index).GetComponent<Image>().sprite.name;
        Debug.Log ("player_id:" + player_id);
        // Tint to match player color
        if (player_id < 8)
        {
            // Player ids 0 to 7 use their colour; larger ids are tinted black.
            childImage.GetChild(string_index).GetComponent<Image>().color = PlayerController.player_colors[player_id];
        }
        else
        {
            //resetting color before load new game
            Debug.Log("Weird stuff, player_id is this:" + player_id);
            childImage.GetChild(string_index).GetComponent<Image>().color = new Color(0, 0, 0);
        }

        // "_nowater" in the name is replaced with "green" to find the registered green sprite.
        if (sSpriteOrigName.Contains("_nowater"))
        {
            sSpriteOrigName = sSpriteOrigName.Replace("_nowater", "green");
            childImage.GetChild(string_index).GetComponent<Image>().sprite = (Sprite)componentTransforms[componentNames[sSpriteOrigName]];
            childImage.GetChild(string_index).GetComponent<Image>().GetComponent<SpriteRenderer>().color = new Color(123f, 0, 0);

        }
        Debug.Log(" I turned a tile " + sSpriteOrigName);
    }


    // The pathway of each avatar
    // Version 1.0 - Ends at a switch tile
    // Version 2.0 - Will continue until it hits a no-exit
    public StringInfo make_path_green(int start_tile_index_x_position, int player_id)
    {
        // Playable marks are cleared first, so after this call they show only this player's
        // reachable cells.
        theGame.resetPlayable();

        StringInfo result = new StringInfo();

        // The walk starts at the source tile in row 0 of the given column.
        int x = start_tile_index_x_position;
        int y = 0;
        int new_pos = -1;
        int temp = -1;
        if (theGame.getTileAt(x, y) == null)
        {
            return null;
        }
        new_pos = -1;
        // The exit is taken from the player's neutral entry: 3 for even ids and 2 for odd ids.
        for (int i = 0; i < theGame.getTileAt(x, y).GetStringCount(); i++)
        {
            new_pos = theGame.getTileAt(x, y).GetOtherEnd((player_id + 1) % 2 + 2);// lowest neutral string
        }
        // With no exit from the source tile, the source cell itself is marked playable instead.
        if (new_pos < 1)
        {
            theGame.setPlayable(true, x, y);
            return null;
        }
        // previous holds the source cell and its exit, so the walk can detect a return to where it
        // began.
        int[] previous = new int[] { x, y, new_pos };
        int[] n = Tile.GetAdjacentString(x, y, new_pos);
        Debug.Log("I am turning green on (" + x + "," + y + ") string pos:" + new_pos);
        make_string_green(x, y, new_pos, player_id);
        theGame.setPlayable(true, x, y);
        // Each step enters the neighbouring tile, takes the other end of that string, colours it
        // and marks the cell playable. It stops when there is no neighbour or entry, when the walk
        // returns to the source, or when a string has no exit (0).
        while ((n[2] != 0) && (theGame.getTileAt(n[0], n[1]) != null))
        {
            // GetOtherEnd must return 0 to 8; anything else throws.
            temp = theGame.getTileAt(n[0], n[1]).GetOtherEnd(n[2]);
            if ((temp < 0) || (temp > 8))
            {
                throw new System.Exception("price_of_string exception bad return from GetOtherEnd:" + temp);
            }
            // Returning to the source exit stops the walk.
            if ((n[0] == previous[0]) && (n[1] == previous[1]) && (n[2] == previous[2]))
            {// We don't turn around!
                break;
            }
            // Entering the source tile and leaving by the source position, as a curve can do, also
            // stops the walk.
            if ((n[0] == previous[0]) && (n[1] == previous[1]) && (temp == previous[2]))
            {// We don't turn around, unless we're on the end of a tunnel aka: a curve sluice
                break;
            }
            if (temp == 0)
            {
                break;
            }
            x = n[0];
            y = n[1];
            new_pos = temp;
            make_string_green(x, y, new_pos, player_id);
            theGame.setPlayable(true, x, y);
            n = Tile.GetAdjacentString(x, y, new_pos);
        }
        // The result is the last tile reached and its exit position. is_connected is true when
        // that exit leads to the pond.
        result.end_x = x;
        result.end_y = y;
        result.end_pos = new_pos;
        result.is_connected = Tile.is_the_pond(x, y, new_pos);
        // Marks the empty cell beyond the final exit as playable: positions 1 and 8 face x+1, 2
        // and 3 face y-1, 4 and 5 face x-1, and 6 and 7 face y+1.
        switch (new_pos)
        {
            case 1:
            case 8:
                theGame.setPlayable(true, x + 1, y);
                break;
            case 2:
            case 3:
                theGame.setPlayable(true, x, y - 1);
                break;
            case 4:
            case 5:
                theGame.setPlayable(true, x - 1, y);
                break;
            case 6:
            case 7:
                theGame.setPlayable(true, x, y + 1);
                break;
        }

        return result;
    }

    // Green, not grey, on every string
    public static void set_strings_all_green(Transform tile_image)
    {
        // Swaps every "_nowater" string sprite on the image for its green variant. Unlike
        // make_string_green, it does not tint.
        if (tile_image == null)
        {
            return;
        }

        // Used by setTempTile when a tile is dragged off the board.
        for (int i = 0; i < tile_image.childCount; i++)
        {
            string sSpriteOrigName = tile_image.GetChild(i).GetComponent<Image>().sprite.name;
            if (sSpriteOrigName.Contains("_nowater"))
            {
                sSpriteOrigName = sSpriteOrigName.Replace("_nowater", "green");
                tile_image.GetChild(i).GetComponent<Image>().sprite = (Sprite)componentTransforms[componentNames[sSpriteOrigName]];
            }
            Debug.Log(sSpriteOrigName);
        }
    }

    // Strings which are not on the valid path should be grey
    public static void set_strings_all_grey(Transform tile_image)
    {
        // Resets a tile image to its neutral look: Bad markers are removed, tints are cleared to
        // white, and "_nowater" sprites go back to the base sprite when that name is registered.
        if (tile_image == null)
        {
            return;
        }

        // Markers are removed before the sprites are reset, so a regreyed tile shows no red marks.
        remove_RedX(tile_image);

        for (int i = 0; i < tile_image.childCount; i++)
        {
            string sSpriteOrigName = tile_image.GetChild(i).GetComponent<Image>().sprite.name;
            tile_image.GetChild(i).GetComponent<Image>().color = Color.white;
            if (sSpriteOrigName.Contains("_nowater"))
            {
                sSpriteOrigName = sSpriteOrigName.Replace("_nowater", string.Empty);
            }
            Debug.Log(sSpriteOrigName);
            if (componentNames.ContainsKey(sSpriteOrigName))
            {
                tile_image.GetChild(i).GetComponent<Image>().sprite = (Sprite)componentTransforms[componentNames[sSpriteOrigName]];
            }
        }
    }

    // This is the Cork, Uplift, or Moo board tile
    public void add_RedX_to_path()
    {
    }

    // Red X designations
    public void add_RedX_to_tile(int x, int y, Transform tile_image)
    {
    }

    // Mark good and bad tiles
    public void mark_all_tiles()
    {
        // Only columns 1 to 4 are checked, the ones between the fixed columns 0 and 5. Every
        // playable cell with a tile gets a Bad marker.
        for (int i = 1; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (theGame.isPlayable(i, j) && (theGame.getTileAt(i, j) != null))
                {
                    mark_tile(i, j, theGame.getTileAt(i, j).myGraphic, true);
                }
            }
        }
    }
    // Remove it
    public void unmark_all_tiles()
    {
        // Removes both kinds of marker from every tile in columns 1 to 4, then destroys any marker
        // objects left directly on the frame.
        for (int i = 1; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if (theGame.getTileAt(i, j) != null)
                {
                    unmark_tile(i, j, theGame.getTileAt(i, j).myGraphic, false);
                    unmark_tile(i, j, theGame.getTileAt(i, j).myGraphic, true);
                }
            }
        }
        // Destroy all good/bad tile images
        for (int i = 0; i < theTileFrameArea.transform.childCount; i++)
        {
            // Instantiated markers keep their prefab names with "(Clone)" added, so a substring
            // test finds them.
            string name = theTileFrameArea.transform.GetChild(i).name;
            if (name.Contains("Bad") || name.Contains("Good"))
            {
                UnityEngine.Object.Destroy(theTileFrameArea.transform.GetChild(i).gameObject);
            }
        }
    }
    /// <summary>
    /// Adds one Good or Bad marker under a tile image. Tiles outside columns 1 to 4 are ignored,
    /// and a tile that already has that kind of marker is left as it is.
    /// </summary>
    public void mark_tile(int x, int y, Transform tile_image, bool is_bad)
    {
        // Rejects null images and cells outside the playable columns.
        if ((tile_image == null) || (x < 1) || (x > 4) || (y < 0) || (y > 7))
        {
            return;
        }
        // Stops at once if this kind of marker is already present, so markers never pile up.
        for (int i = 0; i < tile_image.childCount; i++)
        {
            string name = tile_image.GetChild(i).name;
            if ((is_bad && name.Contains("Bad")) || (!is_bad && name.Contains("Good")))
            {
                return;
            }
        }
        // Keys 17 and 18 are reached through componentNames and cast to GameObject on creation.
        GameObject obj;
        if (is_bad)
        {
            obj = Instantiate(componentTransforms[componentNames["bad"]]) as GameObject;
        }
        else
        {
            obj = Instantiate(componentTransforms[componentNames["good"]]) as GameObject;
        }
        obj.transform.SetParent(tile_image, false);
    }
    /// <summary>
    /// Destroy is deferred until the frame ends, so every matching child is found even while the
    /// loop deletes.
    /// </summary>
    public void unmark_tile(int x, int y, Transform tile_image, bool is_bad)
    {
        if (tile_image == null)
        {
            return;
        }
        for (int i = 0; i < tile_image.childCount; i++)
        {
            string name = tile_image.GetChild(i).name;
            if ((is_bad && name.Contains("Bad")) || (!is_bad && name.Contains("Good")))
            {
                UnityEngine.Object.Destroy(tile_image.GetChild(i).gameObject);
            }
        }
    }

    /// <summary>
    /// Removes only the Bad markers; Good markers are kept.
    /// </summary>
    public static void remove_RedX(Transform tile_image)
    {
        if (tile_image == null)
        {
            return;
        }
        for (int i = 0; i < tile_image.childCount; i++)
        {
            string name = tile_image.GetChild(i).name;
            if (name.Contains("Bad"))
            {
                UnityEngine.Object.Destroy(tile_image.GetChild(i).gameObject);
            }
        }
    }

    //Tile Bouncing
    public void setBounce()
    {
        // Called for each tile played; at the third, the pointer starts bouncing to prompt the
        // Next button. clicked_next resets the count.
        num_tiles_played++;

        if (num_tiles_played >= 3)
        {
            Animator avatarAnimationbounce = theAvatarPointers[current_player].GetComponent<Animator>();
            avatarAnimationbounce.SetBool("Bouncing", true);
        }
    }

    // Move a tile and it's graphic and rotation
    public void setTempTile(int x, int y, int hex, Transform curr_Tile)
    {
        // First removes the dragged graphic from any cell in columns 1 to 4 where it is on top,
        // lifting the tile below (m_pNext) back up.
        for (int i = 1; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                if ((theGame.getTileAt(i, j) != null) && (theGame.getTileAt(i, j).getHex() == hex) && (curr_Tile == theGame.getTileAt(i, j).myGraphic))
                {
                    theGame.setTile(theGame.getTileAt(i, j).m_pNext, i, j);
                }
            }
        }
        // Dropped outside columns 1 to 4 or above row 0: the tile turns green again and the paths
        // are redrawn without it.
        if ((x > 4) || (x < 1) || (y < 0))
        {
            set_strings_all_green(curr_Tile);
            show_current_sluice_path();
            // Check for validity - and add some red x's to alert the user
            add_RedX_to_path();
            return;
        }

        // The tile already in the target cell, which will be stacked under the new one.
        Tile temp_t = theGame.getTileAt(x, y);
        TileController tileCont = curr_Tile.GetComponent<TileController>();

        // Rebuilds a Tile from the hex stored on the drag controller, with rotation taken from the
        // image angle using the same formula as clicked_next.
        Tile t = new Tile(tileCont.Hex, 0);
        t.myGraphic = curr_Tile;
        int ang = (int)((-curr_Tile.rotation.eulerAngles.z - 5) / 90.0) % 4;
        if (ang < 0)
        {
            ang = ang + 4;
        }
        t.SetRotation(ang);
        // Placement uses the controller's coordinates, but the stack link below uses x and y, so
        // the two are expected to match.
        theGame.setTile(t, tileCont.X_Coord, tileCont.Y_Coord);
        // Keeps the covered tile linked underneath, so dragging this tile away again restores it.
        theGame.getTileAt(x, y).m_pNext = temp_t;
        show_current_sluice_path();
        // Check for validity - and display potential Red X's
        remove_RedX(curr_Tile);
        add_RedX_to_tile(x, y, curr_Tile);

        // The covered tile loses its Bad marker too.
        if (temp_t != null)
        {

            remove_RedX(temp_t.myGraphic);
        }
    }

    /// <summary>
    /// Starts one avatar's slide at the given cell and entry position. FixedUpdate then drives it
    /// until avatar_complete is set again.
    /// </summary>
    public void slide_Character(int index_x, int index_y, int string_pos, bool show_happiness, int avatar_num)
    {
        // Locks turns before any state is set, so after_sliding cannot advance the player while
        // this slide is being prepared.
        next_turn_locked = true;
        // Destroys the last child of each hand slot, the image updateGraphics created for the
        // hand.
        for (int j = 0; j < 3; j++)
        {
            if (theHandArea[j].transform.childCount > 0)
            {
                UnityEngine.Object.Destroy(theHandArea[j].transform.GetChild(theHandArea[j].transform.childCount - 1).gameObject);
            }
        }
        avatar_complete[avatar_num] = false;
        slide_current_tile_index_x[avatar_num] = index_x;
        slide_current_tile_index_y[avatar_num] = index_y;
        slide_current_string_pos[avatar_num] = string_pos;
        avatar_transform[avatar_num] = theAvatarSlots[avatar_num].transform.GetChild(0);
        // The start becomes the halt condition, so a loop back to it ends the slide.
        slide_halt_condition[avatar_num] = new int[] { index_x, index_y, string_pos };

        slide_startTime[avatar_num] = Time.time;
        length_slid[avatar_num] = 0;

        // The original parent is saved, so after_sliding can return the avatar to its slot.
        avatar_parent[avatar_num] = avatar_transform[avatar_num].parent;
        avatar_transform[avatar_num].localScale = new Vector3(0.5F, 0.5F, 1.0F);
        // Start and end are both the current position and the segment length is 0, so FixedUpdate
        // chooses the first node on its next step.
        slide_Start_Pos[avatar_num] = avatar_transform[avatar_num].position;
        slide_End_Pos[avatar_num] = avatar_transform[avatar_num].position;
        slide_journeyLength[avatar_num] = 0.0F;
        current_path_pos[avatar_num] = 0;
        // The sound is taken from the SoundManager child for current_player, not for avatar_num.
        Transform ambientSounds = SoundManager.transform.GetChild(current_player).Find("wee");
        ambientSounds.GetComponent<AudioSource>().Play();
        // The scoring slide hides the last four score panel children and shows the Winner Display
        // without its round button until the round ends.
        if (slide_show_happiness)
        {
            Transform scorePanel = theHandArea[0].transform.parent;

            // Counts down from the last child until four children have been hidden.
            for (int i = scorePanel.childCount - 1; i > scorePanel.childCount - 5; i--)
            {
                scorePanel.GetChild(i).gameObject.SetActive(false);
            }
            GameObject otherInfo = scorePanel.Find("Winner Display").gameObject;
            otherInfo.SetActive(true);
            otherInfo.transform.Find("round_button").gameObject.SetActive(false);
            // Fills score_pos1 to score_pos4 in player order with the colours of active players,
            // stopping after four; any slots left are hidden below.
            int index = 1;
            for (int i = 0; i < 8; i++)
            {
                GameObject scorePannelReference = otherInfo.transform.Find("score_pos" + index).gameObject;
                if (players.playerList[i] != PlayerController.playerTypes.NONE)
                {
                    scorePannelReference.transform.GetChild(0).GetChild(1).GetComponent<Graphic>().color = PlayerController.player_colors[i];
                    scorePannelReference.SetActive(true);
                    index++;
                    if (index == 5)
                    {
                        break;
                    }
                }
                else
                {
                    scorePannelReference.SetActive(false);
                }
            }

            // Hides the score slots that no active player filled.
            for (; index < 5; index++)
            {
                GameObject scorePannelReference = otherInfo.transform.Find("score_pos" + index).gameObject;
                scorePannelReference.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears every slide flag and score, shows 0 in all four score slots, and blocks robot turns
    /// until Start_a_game clears the flag.
    /// </summary>
    public void reset_round_count()
    {
        for (int i = 0; i < 8; i++)
        {
            avatar_complete[i] = true;
        }
        // With round back at 1, the next Start_a_game starts with the first active player again.
        round = 1;
        player_scores = new int[] { 0, 0, 0, 0, 0, 0, 0, 0 };

        Transform scorePanel = theHandArea[0].transform.parent;
        GameObject otherInfo = scorePanel.Find("Winner Display").gameObject;
        // For count of players
        for (int i = 0; i < 4; i++)
        {
            GameObject scorePannelReference = otherInfo.transform.Find("score_pos" + (i + 1)).gameObject;
            scorePannelReference.transform.GetChild(0).Find("Score").GetComponentInChildren<Text>().text = "0";
        }
        scorePanel.Find("Winner Display").gameObject.transform.Find("round_button").gameObject.SetActive(true);
        // Turns are unlocked, so the after_sliding call in Start_a_game goes ahead.
        robot_taken_turn = true;
        next_turn_locked = false;
    }

    /// <summary>
    /// Adds value to one player's score and shows it in that player's slot. Indices outside 0 to 7
    /// are ignored.
    /// </summary>
    public void update_score(int player_index, int value)
    {
        // Out-of-range players are ignored, so no array access fails.
        if (player_index > (player_scores.Length - 1) || player_index < 0)
        {
            return;
        }
        player_scores[player_index] += value;

        // The slot number is 1 plus the number of active players before this one, the same order
        // slide_Character fills; with players 0 and 2 active, player 2 uses score_pos2.
        int ui_index = 1;
        for (int i = 0; i < player_index; i++)
        {
            if (players.playerList[i] != PlayerController.playerTypes.NONE)
            {
                ui_index++;
            }
        }
        Transform scorePanel = theHandArea[0].transform.parent;
        GameObject otherInfo = scorePanel.Find("Winner Display").gameObject;
        GameObject scorePannelReference = otherInfo.transform.Find("score_pos" + ui_index).gameObject;
        scorePannelReference.transform.GetChild(0).Find("Score").GetComponentInChildren<Text>().text = player_scores[player_index] + "";
    }

    /// <summary>
    /// Finds the highest score (the lowest index wins a tie) and ends the game once any score
    /// reaches 30.
    /// </summary>
    public void check_for_winner()
    {
        // Scores are compared with ">", so a tie keeps the earlier player.
        int winning_index = 0;
        bool bGameOver = false;
        for (int i = 0; i < 8; i++)
        {
            if (player_scores[i] > player_scores[winning_index])
            {
                winning_index = i;
            }
            // Reaching 30 points ends the game, even if the top scorer has fewer than someone
            // counted later.
            if (player_scores[i] >= 30)
            {
                bGameOver = true;
            }
        }
        // Game over: hides the round button, resets its text for the next game, and shows the
        // final panel with the play-again button in the winner's colour.
        if (bGameOver)
        {
            Transform midGame = theTileFrameArea.transform.parent.Find("FinalWin");
            Transform scorePanel = theHandArea[0].transform.parent;
            GameObject roundNumberButton = scorePanel.Find("Winner Display").gameObject.transform.Find("round_button").gameObject;
            roundNumberButton.SetActive(false);
            roundNumberButton.GetComponentInChildren<Text>().text = "Round 2";
            GameObject button = midGame.gameObject.transform.Find("play_again").gameObject;
            button.SetActive(true);
            midGame.gameObject.SetActive(true);
            GameObject winnerSpot = midGame.gameObject.transform.Find("Winner Spot").gameObject;
            // Depends on avatar_transform still holding the winner's avatar, since the scoring
            // branch of after_sliding does not clear it.
            Transform winner = avatar_transform[winning_index];
            winner.SetParent(null);
            winner.SetParent(winnerSpot.transform, true);
            winner.localPosition = new Vector3(0, 0, 0);
            winner.localScale = new Vector3(2, 2, 1);
            winner.rotation = Quaternion.identity;
            winner.GetComponent<Button>().enabled = false;
            midGame.GetComponent<Graphic>().color = PlayerController.player_colors[winning_index];
        }
    }

    /// <summary>
    /// Plays all three hand tiles for a robot using moves suggested from a clone of the board, then
    /// ends the turn as the Next button does.
    /// </summary>
    public void take_robot_turn()
    {
        // Set first, so Update does not start this turn again on the next frame.
        robot_taken_turn = true;
        int[][] suggested_moves = AI.suggest_moves(this.theGame.Clone(),
            current_player, this.players);
        // Each suggestion gives the hand slot at index 0, the ai_move arguments at 1 and 2, and
        // the rotation at 3. Three suggestions are applied, one per hand slot.
        for (int i = 0; i < 3; i++)
        {
            Transform hand_position = theHandArea[suggested_moves[i][0]].transform;
            TileController tileCont = hand_position.GetChild(0).GetComponent<TileController>();

            tileCont.ai_rotate(suggested_moves[i][3]);
            tileCont.ai_move(suggested_moves[i][1], suggested_moves[i][2]);
        }
        // Commits the moved tiles and starts the slide, just as when a person clicks Next.
        clicked_next();
    }
}
