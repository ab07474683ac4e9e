using System.Collections.Generic;

/// <summary>
/// Finds a path over the map's tiles: open tiles (no block) are passable, and so is the goal itself.
/// </summary>
public class AStar
{
	public class SearchNode
	{
		public int X;
		public int Y;
		public int Cost;
		public SearchNode parent;
		public SearchNode next;

		public SearchNode(int aX, int aY, int aCost, SearchNode aParent)
		{
			X = aX;
			Y = aY;
			Cost = aCost;
			parent = aParent;
		}
	}

	private static int[] StepX = { 1, -1, 0, 0 };
	private static int[] StepY = { 0, 0, 1, -1 };

	/// <summary>
	/// Gives the first node of the path from the start to the goal, linked by next, or null when there is none.
	/// </summary>
	public static SearchNode FindPath(Map aMap, int aStartX, int aStartY, int aEndX, int aEndY)
	{
		bool[,] closed = new bool[aMap.TileGridWidth, aMap.TileGridHeight];
		List<SearchNode> open = new List<SearchNode>();
		open.Add(new SearchNode(aStartX, aStartY, 0, null));
		while (open.Count > 0)
		{
			int best = 0;
			for (int i = 1; i < open.Count; i++)
			{
				if (Estimate(open[i], aEndX, aEndY) < Estimate(open[best], aEndX, aEndY))
				{
					best = i;
				}
			}
			SearchNode node = open[best];
			open.RemoveAt(best);
			if (node.X == aEndX && node.Y == aEndY)
			{
				while (node.parent != null)
				{
					node.parent.next = node;
					node = node.parent;
				}
				return node;
			}
			if (closed[node.X, node.Y])
			{
				continue;
			}
			closed[node.X, node.Y] = true;
			for (int d = 0; d < 4; d++)
			{
				int x = node.X + StepX[d];
				int y = node.Y + StepY[d];
				if (x < 0 || y < 0 || x >= aMap.TileGridWidth || y >= aMap.TileGridHeight || closed[x, y])
				{
					continue;
				}
				if (aMap.map[x, y, (int)Map.MapLayers.Blocks] > 0 && (x != aEndX || y != aEndY))
				{
					continue;
				}
				open.Add(new SearchNode(x, y, node.Cost + 1, node));
			}
		}
		return null;
	}

	private static int Estimate(SearchNode aNode, int aEndX, int aEndY)
	{
		return aNode.Cost + System.Math.Abs(aEndX - aNode.X) + System.Math.Abs(aEndY - aNode.Y);
	}
}
