using UnityEngine;

// On each "Tile BG" graphic: the tile's hex, the cell it was moved to, and the moves that a robot
// or a person makes with it
public class TileController : MonoBehaviour
{
    // The deck of this game, shuffled
    public static int[] tile_set;
    private static GameController game_controller;

    public int Hex;
    public int X_Coord;
    public int Y_Coord;

    public static void setGameController(GameController controller)
    {
        game_controller = controller;
    }

    public static void Shuffle()
    {
        for (int i = tile_set.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            int temp = tile_set[i];
            tile_set[i] = tile_set[j];
            tile_set[j] = temp;
        }
    }

    // r quarter turns clockwise, as clicked_next reads it back
    public void ai_rotate(int r)
    {
        transform.rotation = Quaternion.Euler(0, 0, -90 * r);
    }

    // Onto cell (x, y), still a child of its hand position, shown as a preview
    public void ai_move(int x, int y)
    {
        transform.position = GameController.visualTopLeft + new Vector3(GameController.visualTileSize * x, -GameController.visualTileSize * y, 0);
        X_Coord = x;
        Y_Coord = y;
        game_controller.setTempTile(x, y, Hex, transform);
        game_controller.setBounce();
    }

    // A person holds the tile: it follows the mouse
    public void drag()
    {
        transform.position = Input.mousePosition;
        game_controller.mark_all_tiles();
    }

    // Lands on the inner cell under it, or goes back to its hand position
    public void drop()
    {
        game_controller.unmark_all_tiles();
        Vector3 offset = transform.position - GameController.visualTopLeft;
        int x = (int)Mathf.Floor(offset.x / GameController.visualTileSize + 0.5F);
        int y = (int)Mathf.Floor(-offset.y / GameController.visualTileSize + 0.5F);
        if ((x >= 1) && (x <= 4) && (y >= 0) && (y <= 6))
        {
            ai_move(x, y);
        }
        else
        {
            transform.localPosition = Vector3.zero;
            game_controller.setTempTile(-1, -1, Hex, transform);
        }
    }

    // The rotate handle: a quarter turn clockwise, previewed again when it lies on the board
    public void rotate()
    {
        transform.Rotate(0, 0, -90);
        if (transform.position != transform.parent.position)
        {
            game_controller.setTempTile(X_Coord, Y_Coord, Hex, transform);
        }
    }
}
