using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * A tile: its strings are the non-zero bytes of its hex, read from the low byte up; byte 0xAB is a
 * string between ends A and B. Ends 1..8 run counter-clockwise round the tile: 1 right-upper,
 * 2 top-right, 3 top-left, 4 left-upper, 5 left-lower, 6 bottom-left, 7 bottom-right, 8 right-lower.
 */
public class Tile
{
    // The deck
    public static int[] g_cards = new int[]
    {
        0x8465, 0x41863275, 0x765341, 0x7564, 0x41726385, 0x857431, 0x865421, 0x867421, 0x856243,
        0x635421, 0x736421, 0x31428576, 0x61748352, 0x51724386, 0x51628374, 0x7352, 0x61328574, 0x867251,
        0x64317285, 0x8342, 0x7451, 0x42865173, 0x64725183, 0x7251, 0x21847365, 0x827651, 0x5143,
        0x846321, 0x846352, 0x765231, 0x6241, 0x21438675, 0x6531, 0x847652, 0x8521, 0x764231
    };

    public Transform myGraphic;
    // A tile previewed over this cell's tile links the one under it here
    public Tile m_pNext;
    private int hex;
    private int rotation;
    private List<int> strings = new List<int>();

    public Tile(int hex) : this(hex, 0)
    {
    }

    public Tile(int hex, int rotation)
    {
        this.hex = hex;
        this.rotation = rotation;
        for (int num = hex; num > 0; num >>= 8)
        {
            if ((num & 0xFF) > 0)
            {
                strings.Add(num & 0xFF);
            }
        }
    }

    public int getHex()
    {
        return hex;
    }

    // Quarter turns clockwise
    public void SetRotation(int rotation)
    {
        this.rotation = rotation;
    }

    public int GetRotation()
    {
        return rotation;
    }

    public int GetStringCount()
    {
        return strings.Count;
    }

    // The two ends of string j after rotation, high nibble first
    public int[] GetStringEnds(int j)
    {
        return new int[] { turned(strings[j] >> 4), turned(strings[j] & 0xF) };
    }

    // The far end of the string that has this end, after rotation; 0 when no string has it
    public int GetOtherEnd(int end)
    {
        for (int j = 0; j < strings.Count; j++)
        {
            int[] ends = GetStringEnds(j);
            if (ends[0] == end)
            {
                return ends[1];
            }
            if (ends[1] == end)
            {
                return ends[0];
            }
        }
        return 0;
    }

    // Each clockwise quarter turn moves end e to e - 2
    private int turned(int end)
    {
        return ((end - 1 - 2 * rotation) % 8 + 8) % 8 + 1;
    }

    // The neighbouring cell across that end's side and the end that faces it there; the end is 0
    // when that cell is off the board. Ends 1/8 face +x, 2/3 face -y, 4/5 face -x and 6/7 face +y.
    public static int[] GetAdjacentString(int x, int y, int end)
    {
        int[] dx = { 0, 1, 0, 0, -1, -1, 0, 0, 1 };
        int[] dy = { 0, 0, -1, -1, 0, 0, 1, 1, 0 };
        int[] facing = { 0, 4, 7, 6, 1, 8, 3, 2, 5 };
        int nx = x + dx[end];
        int ny = y + dy[end];
        if ((nx < 0) || (nx > 5) || (ny < 0) || (ny > 6))
        {
            return new int[] { nx, ny, 0 };
        }
        return new int[] { nx, ny, facing[end] };
    }

    // Path nodes on a string's graphic: the shorter way round the ends from a to b, plus two
    public static int GetPathLength(int a, int b)
    {
        int d = Math.Abs(a - b);
        return Math.Min(d, 8 - d) + 2;
    }

    // The path leaves the board at the bottom, where the water reaches the pond
    public static bool is_the_pond(int x, int y, int end)
    {
        return (y == 6) && ((end == 6) || (end == 7));
    }
}
