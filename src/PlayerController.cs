using UnityEngine;

// The seats: who sits in each of the eight, and their hands
public class PlayerController : MonoBehaviour
{
    public enum playerTypes
    {
        NONE,
        HUMAN,
        ROBOT
    }

    public static Color[] player_colors = new Color[]
    {
        new Color(0.9F, 0.2F, 0.2F), new Color(0.2F, 0.4F, 0.9F), new Color(0.2F, 0.7F, 0.3F), new Color(0.9F, 0.8F, 0.2F),
        new Color(0.7F, 0.3F, 0.8F), new Color(0.2F, 0.8F, 0.8F), new Color(0.9F, 0.5F, 0.1F), new Color(0.5F, 0.5F, 0.5F)
    };

    public playerTypes[] playerList = new playerTypes[8];
    public Tile[][] playerHand;
}
