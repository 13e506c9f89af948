/*
 * xUnit tests that drive the game through a Program harness and also call Tile, Gameboard and AI
 * directly. start builds a scene and starts its game. run feeds command strings to it, letting
 * frames run after each. with_short_deck swaps the static deck and restores it afterwards. seat
 * makes a bare PlayerController that the board tests hand to a new Gameboard.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The code keeps static state (the component tables, the tile set, the time), so tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Shorthand seat types for the expected arrays and for seat().
    /// </summary>
    private const PlayerController.playerTypes NONE = PlayerController.playerTypes.NONE;
    private const PlayerController.playerTypes HUMAN = PlayerController.playerTypes.HUMAN;
    private const PlayerController.playerTypes ROBOT = PlayerController.playerTypes.ROBOT;

    // The scene as the example builds it, whose Start starts the game
    private static Program start(params string[] seats)
    {
        return Program.build(seats);
    }

    /// <summary>
    /// Each string is split on spaces, so "drag 1 1 0" reaches command as four words, and frames
    /// then run so the game reacts before the next command.
    /// </summary>
    private static void run(Program p, params string[] commands)
    {
        foreach (string c in commands)
        {
            p.command(c.Split(' '));
            p.run_frames();
        }
    }

    // With a deck of the first six cards: a round of two turns
    private static void with_short_deck(Action action)
    {
        // The full deck is held here and the static Tile.g_cards is replaced by a new six-entry
        // slice; finally restores it even if the action throws, so later tests see the whole deck.
        int[] deck = Tile.g_cards;
        Tile.g_cards = deck[..6];
        try
        {
            action();
        }
        finally
        {
            Tile.g_cards = deck;
        }
    }

    /// <summary>
    /// The given types fill playerList from index 0, and the entries after them keep their
    /// defaults; CopyTo throws if more seats are given than the list holds.
    /// </summary>
    private static PlayerController seat(params PlayerController.playerTypes[] seats)
    {
        PlayerController players = new GameObject("Players").AddComponent<PlayerController>();
        seats.CopyTo(players.playerList, 0);
        return players;
    }

    [Fact]
    public void starting_a_game_seats_four_robots_lays_the_fixed_tiles_and_deals_the_first_hand()
    {
        // A scene loaded again, with the static component tables already filled, starts its own game
        start();
        Program p = start();
        // With no seats named, four robots take seats 0 to 3 and the other four of the eight seats
        // stay NONE.
        Assert.Equal(new[] { ROBOT, ROBOT, ROBOT, ROBOT, NONE, NONE, NONE, NONE }, p.game.players.playerList);
        // Columns 0 and 5 hold fixed tiles in all seven rows, each with its own hex and rotation.
        for (int y = 0; y < 7; y++)
        {
            Assert.Equal(new[] { 0x32, 1 }, new[] { p.game.theGame.getTileAt(0, y).getHex(), p.game.theGame.getTileAt(0, y).GetRotation() });
            Assert.Equal(new[] { 0x54, 0 }, new[] { p.game.theGame.getTileAt(5, y).getHex(), p.game.theGame.getTileAt(5, y).GetRotation() });
        }
        Assert.Equal(0, p.current_seat());
        for (int i = 0; i < 3; i++)
        {
            // The harness numbers hand tiles from 1, while playerHand counts from 0.
            Assert.Equal(p.game.players.playerHand[0][i].getHex(), p.hand_tile(i + 1).Hex);
        }
    }

    [Fact]
    public void a_robot_lays_its_hand_on_its_path_and_slides_then_the_turn_passes_on()
    {
        Program p = start();
        // The hand is read before the robot's frame lays it.
        int[] hand = Array.ConvertAll(p.game.players.playerHand[0], t => t.getHex());
        // Moves are worked out on a clone, leaving the live board as it is. Each move is [hand
        // index, x, y, rotation], and the test relies on the robot choosing these same moves in
        // its frame.
        int[][] moves = AI.suggest_moves(p.game.theGame.Clone(), 0, p.game.players);
        p.frame();
        // After one frame, seat 0's avatar has left its slot.
        Assert.Equal(0, p.game.theAvatarSlots[0].transform.childCount);
        // Marks the playable cells of seat 0's path, so isPlayable below checks each laid cell
        // against that path.
        p.game.theGame.evalGameBoard(0);
        foreach (int[] move in moves)
        {
            Assert.True(p.game.theGame.isPlayable(move[1], move[2]));
            Assert.Contains(p.game.theGame.getTileAt(move[1], move[2]).getHex(), hand);
        }
        // The last move stands as the robot picked it; an earlier one may lie under a later one
        Tile last = p.game.theGame.getTileAt(moves[2][1], moves[2][2]);
        Assert.Equal(new[] { hand[moves[2][0]], moves[2][3] }, new[] { last.getHex(), last.GetRotation() });
        // The loop runs while current_seat is negative during the slide; the 10000-frame cap makes
        // a stuck slide fail the next assertion instead of hanging.
        for (int frames = 0; p.current_seat() < 0 && frames < 10000; frames++)
        {
            p.frame();
        }
        Assert.Equal(1, p.current_seat());
        Assert.Equal(1, p.game.theAvatarSlots[0].transform.childCount);
    }

    [Fact]
    public void a_person_lays_a_dragged_and_rotated_tile_and_a_tile_dropped_off_the_board_goes_back()
    {
        Program p = start("HUMAN");
        int laid = p.hand_tile(1).Hex;
        TileController dropped = p.hand_tile(2);
        // Tile 1 is dragged to cell (1,0) and rotated once, and tile 2 is dropped at (9,9), off
        // the board.
        run(p, "drag 1 1 0", "rotate 1", "drag 2 9 9");
        // The dropped tile is back on its hand slot's position.
        Assert.Equal(dropped.transform.parent.position, dropped.transform.position);
        run(p, "next");
        Assert.Equal(new[] { laid, 1 }, new[] { p.game.theGame.getTileAt(1, 0).getHex(), p.game.theGame.getTileAt(1, 0).GetRotation() });
        // The dropped tile is still second in the hand.
        Assert.Equal(dropped.Hex, p.game.players.playerHand[0][1].getHex());
        Assert.Equal(0, p.current_seat());
    }

    [Fact]
    public void a_round_ends_with_each_seat_scoring_its_path_and_the_round_button_keeps_the_scores()
    {
        Program p = null;
        // p is set inside the lambda, so the game starts with the six-card deck, and run_frames
        // plays on to the end of the round.
        with_short_deck(() => p = start());
        p.run_frames();
        Assert.Equal("Round 2", p.round_button.GetComponent<Text>().text);
        int[] scores = new int[4];
        for (int s = 0; s < 4; s++)
        {
            scores[s] = p.game.theGame.evalGameBoard(s);
            // An avatar with a string to slide along has left its slot
            Assert.Equal(scores[s] > 0 ? 0 : 1, p.game.theAvatarSlots[s].transform.childCount);
            Assert.Equal(scores[s].ToString(), Program.score_text(p.score_slots[s]));
        }
        // The next round also uses the short deck, and each score slot then shows the old score
        // plus the new board's value for that seat.
        with_short_deck(() => run(p, "round"));
        for (int s = 0; s < 4; s++)
        {
            Assert.Equal((scores[s] + p.game.theGame.evalGameBoard(s)).ToString(), Program.score_text(p.score_slots[s]));
        }
    }

    [Fact]
    public void a_seat_reaching_thirty_wins_in_its_colour_and_playing_again_clears_the_scores()
    {
        Program p = null;
        with_short_deck(() => p = start());
        // Seat 2 is brought to thirty before the frames run.
        p.game.update_score(2, 30);
        p.run_frames();
        Assert.True(p.final_win.activeInHierarchy);
        Assert.Equal(PlayerController.player_colors[2], p.final_win.GetComponent<Graphic>().color);
        p.command(new[] { "again" });
        Assert.False(p.final_win.activeInHierarchy);
        // Every score slot reads "0" once playing again.
        Assert.All(p.score_slots, slot => Assert.Equal("0", Program.score_text(slot)));
    }

    [Fact]
    public void a_click_during_a_slide_ends_it_and_passes_the_turn_on()
    {
        Program p = start();
        // One frame starts robot 0's slide, during which current_seat reads -1.
        p.frame();
        Assert.Equal(-1, p.current_seat());
        // The click ends the slide with no frames run, and the avatar is back in its slot.
        p.command(new[] { "click" });
        Assert.Equal(1, p.current_seat());
        Assert.Equal(1, p.game.theAvatarSlots[0].transform.childCount);
    }

    [Fact]
    public void the_colour_picker_sets_the_level_of_the_band_clicked_and_ignores_white_and_outside()
    {
        Program p = start();
        // Band b is clicked at y = 65 + 10 * b, so y 65 gives level 0 and y 105 gives level 5,
        // with level 4 skipped.
        int[] levels = { 0, 1, 2, 3, 5, 6, 7 };
        for (int band = 0; band < levels.Length; band++)
        {
            p.command(new[] { "pick", "1000", (65 + 10 * band).ToString() });
            Assert.Equal(levels[band], p.palette.slider.value);
        }
        // Neither click moves the slider, which keeps level 7 from the click at y 125.
        p.command(new[] { "pick", "1000", "135" });
        p.command(new[] { "pick", "1100", "65" });
        Assert.Equal(7, p.palette.slider.value);
    }

    [Fact]
    public void a_tile_turns_its_ends_clockwise_and_finds_its_neighbours_and_the_pond()
    {
        // The expected ends are those after the tile is turned once.
        Tile t = new Tile(0x6241, 1);
        Assert.Equal(new[] { 2, 7 }, t.GetStringEnds(0));
        Assert.Equal(new[] { 4, 8 }, t.GetStringEnds(1));
        Assert.Equal(4, t.GetOtherEnd(8));
        // End 1 is not among the tile's ends, and GetOtherEnd gives 0 for it.
        Assert.Equal(0, t.GetOtherEnd(1));
        // The result is [x, y, end] of the cell across the given end: end 8 of (2,2) meets end 5
        // of (3,2), and end 3 meets end 6 of (2,1).
        Assert.Equal(new[] { 3, 2, 5 }, Tile.GetAdjacentString(2, 2, 8));
        Assert.Equal(new[] { 2, 1, 6 }, Tile.GetAdjacentString(2, 2, 3));
        // For these two ends the third entry is 0.
        Assert.Equal(0, Tile.GetAdjacentString(5, 2, 1)[2]);
        Assert.Equal(0, Tile.GetAdjacentString(2, 6, 7)[2]);
        // Of these calls, only end 7 of (2,6) is the pond.
        Assert.True(Tile.is_the_pond(2, 6, 7));
        Assert.False(Tile.is_the_pond(2, 5, 7));
        Assert.False(Tile.is_the_pond(2, 6, 8));
    }

    [Fact]
    public void a_seats_path_counts_its_strings_and_marks_its_cells_and_open_end()
    {
        // Seat 2 is the only seat; its empty path scores 0 and leaves (2,0) open.
        Gameboard g = new Gameboard(seat(NONE, NONE, HUMAN));
        Assert.Equal(0, g.evalGameBoard(2));
        Assert.True(g.isPlayable(2, 0));
        // With this tile the score stays 0 and (2,0) stays open to be laid over.
        g.setTile(new Tile(0x21), 2, 0);
        Assert.Equal(0, g.evalGameBoard(2));
        Assert.True(g.isPlayable(2, 0));
        // setTile replaces the tile at (2,0); the path then counts two strings and marks (2,0),
        // (2,1) and its open end at (3,1), but not (2,2).
        g.setTile(new Tile(0x7352), 2, 0);
        g.setTile(new Tile(0x21), 2, 1);
        Assert.Equal(2, g.evalGameBoard(2));
        Assert.Equal(new[] { true, true, true, false }, new[] { g.isPlayable(2, 0), g.isPlayable(2, 1), g.isPlayable(3, 1), g.isPlayable(2, 2) });
        // Seat 3's score is untouched by seat 2's tiles.
        Assert.Equal(0, g.evalGameBoard(3));
    }

    [Fact]
    public void the_board_takes_a_tile_only_on_the_current_path_in_the_inner_columns()
    {
        Gameboard g = new Gameboard(seat(HUMAN));
        g.setTile(new Tile(0x32, 1), 0, 0);
        g.setTile(new Tile(0x43), 1, 0);
        g.evalGameBoard(0);
        Assert.True(g.isPlayable(0, 0));
        // The move is legal only at a playable cell outside column 0: (0,0) is marked playable but
        // refused, and (2,1) is not on the path.
        Assert.True(g.isLegalMove(new Tile(0x21), 1, 0));
        Assert.False(g.isLegalMove(new Tile(0x21), 0, 0));
        Assert.False(g.isLegalMove(new Tile(0x21), 2, 1));
    }

    [Fact]
    public void a_clone_keeps_its_own_tiles_and_marks()
    {
        Gameboard g = new Gameboard(seat(HUMAN));
        g.evalGameBoard(0);
        // The copy gets its own tiles and marks: it keeps (1,0) from the original's evaluation,
        // while its new tile and mark leave the original unchanged.
        Gameboard copy = g.Clone();
        copy.setTile(new Tile(0x73), 1, 0);
        copy.setPlayable(true, 3, 3);
        Assert.True(copy.isPlayable(1, 0));
        Assert.Null(g.getTileAt(1, 0));
        Assert.False(g.isPlayable(3, 3));
    }

    [Fact]
    public void a_dead_end_source_tile_marks_its_own_cell_for_a_person_to_lay_over()
    {
        Program p = start("NONE", "NONE", "HUMAN");
        p.game.theGame.setTile(new Tile(0x21), 2, 0);
        // The marks are refreshed through the harness after the tile is set, so its own cell stays
        // legal and (3,0) is left unmarked.
        p.game.show_current_sluice_path();
        Assert.True(p.game.theGame.isLegalMove(new Tile(0x73), 2, 0));
        Assert.False(p.game.theGame.isPlayable(3, 0));
    }

    [Fact]
    public void the_robot_picks_three_different_tiles_the_first_on_its_path_and_keeps_its_hand_turned()
    {
        PlayerController players = seat(ROBOT, ROBOT);
        // Eight hands, of which only seat 1's is filled.
        players.playerHand = new Tile[8][];
        players.playerHand[1] = new[] { new Tile(0x7352, 2), new Tile(0x865421, 1), new Tile(0x8342, 3) };
        Gameboard g = new Gameboard(players);
        g.setTile(new Tile(0x73), 1, 0);
        int[][] moves = AI.suggest_moves(g.Clone(), 1, players);
        // The three moves use three different hand tiles.
        Assert.Equal(3, new[] { moves[0][0], moves[1][0], moves[2][0] }.Distinct().Count());
        g.evalGameBoard(1);
        Assert.True(g.isPlayable(moves[0][1], moves[0][2]));
        // The hand tiles keep the rotations they had before suggest_moves ran.
        Assert.Equal(new[] { 2, 1, 3 }, Array.ConvertAll(players.playerHand[1], t => t.GetRotation()));
    }
}
