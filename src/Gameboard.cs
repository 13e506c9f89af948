/**
 * The 6 x 7 board: x 0..5, with the fixed tiles in columns 0 and 5, and y 0..6 from the top.
 * Each cell holds a tile and a playable flag.
 */
public class Gameboard
{
    private PlayerController players;
    private Tile[,] tiles = new Tile[6, 7];
    private bool[,] playable = new bool[6, 7];

    public Gameboard(PlayerController players)
    {
        this.players = players;
    }

    private static bool on_board(int x, int y)
    {
        return (x >= 0) && (x < 6) && (y >= 0) && (y < 7);
    }

    public Tile getTileAt(int x, int y)
    {
        return on_board(x, y) ? tiles[x, y] : null;
    }

    public void setTile(Tile t, int x, int y)
    {
        if (on_board(x, y))
        {
            tiles[x, y] = t;
        }
    }

    // The same tiles, with a copy of the playable flags of its own
    public Gameboard Clone()
    {
        Gameboard copy = new Gameboard(players);
        copy.tiles = (Tile[,])tiles.Clone();
        copy.playable = (bool[,])playable.Clone();
        return copy;
    }

    public void resetPlayable()
    {
        playable = new bool[6, 7];
    }

    public void setPlayable(bool b, int x, int y)
    {
        if (on_board(x, y))
        {
            playable[x, y] = b;
        }
    }

    public bool isPlayable(int x, int y)
    {
        return on_board(x, y) && playable[x, y];
    }

    /// <summary>
    /// Walks seat p's path from its source tile as make_path_green does, marks its cells and the
    /// cell that its open end faces as playable, and returns the number of strings on it.
    /// </summary>
    public int evalGameBoard(int p)
    {
        resetPlayable();
        if (players.playerList[p] == PlayerController.playerTypes.NONE)
        {
            return 0;
        }
        int x = (p / 2) + 1;
        int y = 0;
        int end = (p + 1) % 2 + 2;
        int strings = 0;
        while (true)
        {
            // An empty cell, or a tile with no string at this end, is where the path stops
            int other = (tiles[x, y] == null) ? 0 : tiles[x, y].GetOtherEnd(end);
            setPlayable(true, x, y);
            if (other == 0)
            {
                return strings;
            }
            strings++;
            int[] n = Tile.GetAdjacentString(x, y, other);
            if (n[2] == 0)
            {
                return strings;
            }
            x = n[0];
            y = n[1];
            end = n[2];
        }
    }

    // The board takes a tile at an inner cell that is on the current seat's path or at its open end
    public bool isLegalMove(Tile t, int x, int y)
    {
        return (x >= 1) && (x <= 4) && isPlayable(x, y);
    }
}
