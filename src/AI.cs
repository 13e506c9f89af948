/*
 * Picks a three-tile play for one player by exhaustive search over the game board. suggest_moves
 * asks the recursive pick_moves for the best first tile, places it on g and sets that tile's
 * rotation, then searches the two remaining tiles, then the last one, so each search sees the
 * earlier placements. pick_moves tries every tile, playable cell and rotation on cloned boards and
 * scores only when the hand is used up. Rotations of the player's hand tiles change during the
 * search and are restored at the end.
 */
using UnityEngine;

/**
 * This file will be responsible for ai and cleaning up for the project.
 * 
 * 
 * NOTE: the value of g and my_player_num should not change, but get passed in every time
 */
public class AI
{
    public AI()
    {

    }

    /// <summary>
    /// Returns the best final score reachable by playing every tile index in remaining_hand. At
    /// depth 0 it writes the best first move into result as tile index, row, column and rotation;
    /// deeper calls pass null and never write it. If no cell is playable, it returns the -100000000
    /// start value and leaves result untouched.
    /// </summary>
    private static int pick_moves(Gameboard g, int[] remaining_hand, int my_player_num, PlayerController players, int[] result, int depth)
    {
        int points = 0;
        // The leaf score weights this player's board value tenfold against the sum of the three
        // opponents' values: own 5 and opponents 3, 2 and 4 give 50 - 9 = 41.
        if (remaining_hand.Length < 1)
        {
            //opponent has less points
            for (int p = 0; p < 4; p++)
            {
                if (p != my_player_num)
                {
                    points -= g.evalGameBoard(p);
                }
            }
            //i have more points
            points += 10*g.evalGameBoard(my_player_num);

            return points;
        }
        else
        {
            g.evalGameBoard(my_player_num);
        }
        int my_points = -100000000;
        // Rebuilt for each choice of t to hold the hand minus that tile, so each recursion level
        // has one tile fewer.
        int[] new_hand = new int[remaining_hand.Length-1];
        for (int t = 0; t < remaining_hand.Length; t++)
        {
            int i = remaining_hand[t];
            Tile tile = players.playerHand[my_player_num][i];
            int c = 0;
            for (int other = 0; other < remaining_hand.Length; other++)
            {
                if (other!=t)
                {
                    new_hand[c++] = remaining_hand[other];
                }
            }
            for (int col = 0; col < 7; col++)
            {
                for (int row = 1; row < 5; row++)
                {
                    if (!g.isPlayable(row, col))
                        continue;

                    //make a copy of our current state
                    Gameboard new_g = g.Clone();

                    // One clone per cell is reused for all four rotations, so each recursive call
                    // sees g plus this tile. The rotation is set on the hand tile itself before it
                    // is placed.
                    for (int rot = 0; rot < 4; rot++)
                    {
                        tile.SetRotation(rot);

                        new_g.setTile(tile, row, col);

                        int move_points = pick_moves(new_g, new_hand, my_player_num, players, null, depth+1);
                        if (move_points > my_points)
                        {
                            my_points = move_points;
                            if (depth == 0)
                            {
                                result[0] = i;
                                result[1] = row;
                                result[2] = col;
                                result[3] = rot;
                            }
                            //debug
                            if (depth == 0)
                            {

                                Debug.Log(new_g.evalGameBoard(my_player_num));

                            }
                        }
                    }
                    
                }
            }
		}
        return my_points;
    }

    public static int[][] suggest_moves(Gameboard g, int my_player_num, PlayerController players)
    {
        //stores rotation of current cards
        int[] original_rotations = new int[players.playerHand[my_player_num].Length];
        for (int i = 0; i < players.playerHand[my_player_num].Length; i++)
        {
            if (players.playerHand[my_player_num][i] == null)
            {
                Debug.LogError("There is something wrong here, I should have cards in my hand");
            }
            original_rotations[i] = players.playerHand[my_player_num][i].GetRotation();
        }



        // Assumes a hand of three tiles indexed 0 to 2. The three searches are greedy in turn, and
        // each commits its pick before the next search over the rest.
        int[][] results = { new int[4], new int[4], new int[4] };
        int[] remaining_hand =  { 0, 1, 2 };
        pick_moves(g, remaining_hand, my_player_num, players, results[0], 0);
        // Places the pick on g itself. The chosen rotation is then reapplied because the search
        // left the tile at the last rotation it tried.
        g.setTile(players.playerHand[my_player_num][results[0][0]], results[0][1], results[0][2]);
        players.playerHand[my_player_num][results[0][0]].SetRotation(results[0][3]);


        //Get remaining_hand
        int[] new_hand = new int[2];
        int c = 0;
        for (int i = 0; i < remaining_hand.Length; i++)
        {
            if (results[0][0] != remaining_hand[i])
            {
                new_hand[c++] = remaining_hand[i];
            }
        }
        pick_moves(g, new_hand, my_player_num, players, results[1], 0);
        g.setTile(players.playerHand[my_player_num][results[1][0]], results[1][1], results[1][2]);
        players.playerHand[my_player_num][results[1][0]].SetRotation(results[1][3]);


        //get the remaining hand right after second pick_moves
        int[] third_hand = new int[1];
        c = 0;
        for (int i = 0; i < new_hand.Length; ++i)
		{
			if (results[1][0] != new_hand[i])
			{
				third_hand[c++] = new_hand[i];
			}
		}
        pick_moves(g, third_hand, my_player_num, players, results[2], 0);





        // A search that finds no playable cell leaves its result at zeros, so tile 0 can appear
        // twice and raise these exceptions.
        if (results[0][0] == results[1][0])
        {
            throw new UnityException("played same tile twice! (0)");
        }
        if (results[0][0] == results[2][0])
        {
            throw new UnityException("played same tile twice! (1)");
        }
        if (results[1][0] == results[2][0])
        {
            throw new UnityException("played same tile twice! (2)");
        }



        //reset rotations of current counters
        for (int i = 0; i < players.playerHand[my_player_num].Length; i++)
        {
            // Puts each hand tile back to the rotation recorded before the search. The chosen
            // rotations are returned only in results.
            players.playerHand[my_player_num][i].SetRotation(original_rotations[i]);
        }

        return results;
    }

}
