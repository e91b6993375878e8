/*
 * Stores a board layout as a Unity asset: a width-by-height grid of per-cell records (kind, owning
 * player, angle) kept in one flat row-major array. NewConfig and Resize allocate that array, and
 * SetGrid and GetNodeAt address it as y * width + x after a bounds check.
 */
using System;
using UnityEngine;

namespace MeridianGame
{
    [Serializable]
    public class NodeData
    {
        public NodeType type;
        public Player playerIndex;   
        public NodeAngle angle;
    }

    [CreateAssetMenu(fileName = "Meridian.asset", menuName = "TableGame/Meridian")]
    public class MeridianConfig : ScriptableObject
    {
        public int width;                   // X成分
        public int height;                  // Y成分
        public NodeData[] nodes;

        public static MeridianConfig NewConfig(int x, int y)
        {
            var cnf = ScriptableObject.CreateInstance<MeridianConfig>();

            cnf.width = x;
            cnf.height = y;
            cnf.nodes = new NodeData[x * y];

            return cnf;
        }

        public void Resize(int w, int h)
        {
            width = w;
            height = h;
            // Replaces the array, so every previously stored cell is lost.
            nodes = new NodeData[w * h];
        }

        public void SetGrid(int x, int y, NodeType type)
        {
            if (x < 0 || x >= width || y < 0 || y >= height) { return; }
            // Cells start as null and are created on first write; for width 5, cell (2, 3) lives
            // at index 3 * 5 + 2 = 17.
            if (nodes[y * width + x] == null) { nodes[y * width + x] = new NodeData(); }
            nodes[y * width + x].type = type;
        }

        public NodeData GetNodeAt(int x, int y)
        {
            if (x < 0 || x >= width || y < 0 || y >= height) { return null; }
            return nodes[y * width + x];
        }
    }
}
