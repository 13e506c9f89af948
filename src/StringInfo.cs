// Where a path ends: the last tile, its open end, and whether that end reaches the pond
public class StringInfo
{
    public int end_x;
    public int end_y;
    public int end_pos;
    public bool is_connected;
}
