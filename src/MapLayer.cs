/*
 * Builds and rebuilds, every frame, a flat quad mesh for one layer of the parent Map: one quad per
 * tile in the visible range, with vertex colours from the map's lighting grid and UVs that select
 * the tile's cell in a texture atlas. Start finds the Map on the parent object and creates the
 * mesh, and Update calls UpdateMesh each frame. UpdateMesh fills cached arrays through two shared
 * cursors, index and triIndex, which the Add helpers read. Every helper for a tile must run before
 * index moves on by 4 to the next quad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof (MeshRenderer))]
public class MapLayer : MonoBehaviour
{
	/// <summary>
	/// Selects which slice of map.map's third dimension supplies tile ids. For the Logic layer no
	/// colour array is allocated.
	/// </summary>
	public Map.MapLayers Layer;
	private Mesh mesh;
	private Map map;
	/// <summary>
	/// First vertex of the quad being written. It is reset to 0 at the start of each UpdateMesh and
	/// read by every array-writing helper.
	/// </summary>
	private int index;
	/// <summary>
	/// Next free slot in triangles. It advances by 6 per quad, but only inside AddTriangles2.
	/// </summary>
	private int triIndex;

	
	/// <summary>
	/// Cached between frames with four entries per tile, or six per tile for triangles. They are
	/// replaced only when the visible tile count changes.
	/// </summary>
	private Vector3[] vertices;
	private Color[] colors;
	private int[] triangles;
	private Vector3[] normals;
	private Vector2[] uvs;
	void Start () {
		// The Map must sit on the parent transform; UpdateMesh reads all its sizes and grids from
		// it.
		map = transform.parent.gameObject.GetComponent<Map> ();
		MeshFilter mf = GetComponent<MeshFilter>();

		mf.sharedMesh = new Mesh ();
		mesh = mf.sharedMesh;
		UpdateMesh (map.TileWidth, map.TileHeight, map.TileGridWidth, map.TileGridHeight);
	}

	void Update () {
		UpdateMesh (map.TileWidth, map.TileHeight, map.TileGridWidth, map.TileGridHeight);
	}

	/// <summary>
	/// Neighbours outside the grid count as black, so smooth lighting darkens the corners of border
	/// tiles.
	/// </summary>
	private Color GetLighting(int aX, int aY)
	{
		if(aX < 0)
		{
			return Color.black;
		}
		
		if(aX >= map.TileGridWidth)
		{
			return Color.black;
		}
		
		if(aY < 0)
		{
			return Color.black;
		}
		
		if(aY >= map.TileGridHeight)
		{
			return Color.black;
		}
		
		return map.mapLighting[aX, aY];
	}
	
	void UpdateMesh (int tileWidth, int tileHeight, int gridWidth, int gridHeight){
		// Fraction of the atlas one tile spans; e.g. a 512 px atlas of 32 px tiles gives 1/16 =
		// 0.0625.
		float TextureXOffset = 1f / ((float)map.TextureWidth/map.TileTextureWidth);
		float TextureYOffset = 1f / ((float)map.TextureHeight/map.TileTextureHeight);
		// Same fraction for a tile shrunk by its padding. In the following subtraction, a 512 px
		// atlas of 32 px tiles with 2 px padding gives 0.0625 - 30/512 = 2/512, so each UV edge is
		// pulled in by the full padding on both sides.
		float TexturePaddingXOffset = 1f / ((float)map.TextureWidth/(map.TileTextureWidth-map.TileTexturePaddingX));
		TexturePaddingXOffset = TextureXOffset-TexturePaddingXOffset;
		float TexturePaddingYOffset = 1f / ((float)map.TextureHeight/(map.TileTextureHeight-map.TileTexturePaddingY));
		TexturePaddingYOffset = TextureYOffset-TexturePaddingYOffset;
		
		int startXTile = 0;
		int startYTile = 0;
		int endXTile = gridWidth;
		int endYTile = gridHeight;
		
		// ClipRect x and y are divided by the tile size, but width and height are taken directly
		// as tile counts. For example, x = 100 with 30 px tiles starts at column 3, and a width of
		// 20 ends at column 23, clamped to the grid width. The end row is not clamped.
		if (map.Clip) {
						startXTile = (int)(map.ClipRect.x/tileWidth);
						startYTile = (int)(map.ClipRect.y/tileHeight);
						if (startXTile < 0) {
								startXTile = 0;
						}
		
						if (startYTile < 0) {
								startYTile = 0;
						}
		
						int cameraWidthTile = (int)map.ClipRect.width;
						int cameraHeightTile = (int)map.ClipRect.height;
		
						endXTile = startXTile + cameraWidthTile;
						endYTile = startYTile + cameraHeightTile;
		
						if (endXTile > map.TileGridWidth) {
								endXTile = map.TileGridWidth;
						}
				}
				
		// The vertices are shifted by ClipRect even when Clip is off. Y is negated, so grid rows
		// run downward in world space.
		int xOffset = (int)map.ClipRect.x;
		int yOffset = (int)map.ClipRect.y;
		index = 0;
		triIndex = 0;
		bool init = false;
		// Only the vertex count is compared, so a range that moves but keeps its size reuses the
		// arrays and the triangles already written.
		if(vertices == null || vertices.Length != (endXTile-startXTile)*(endYTile-startYTile)*4)
		{
			init = true;
			// Clearing first keeps the mesh's old triangle indices from pointing past a new,
			// smaller vertex array.
			mesh.Clear();
			int numTiles = 0;
			for(int y=startYTile;y<endYTile;y++){
				for(int x=startXTile;x<endXTile;x++)
				{
					numTiles++;
				}
			}
			// Arrays are sized for the tile range visible now, and again whenever that range
			// changes size.
			vertices = new Vector3[numTiles*4];
			if(Layer != Map.MapLayers.Logic)
				colors = new Color[numTiles*4];
			triangles = new int[numTiles*6];
			normals = new Vector3[numTiles*4];
			uvs = new Vector2[numTiles*4];
		}
		
		for (int y = startYTile; y < endYTile; y++) {
			for (int x = startXTile; x < endXTile;x++){
				AddVertices3(tileWidth, tileHeight, (x*tileWidth)-xOffset, (-y*tileHeight)+yOffset);
				// Triangle indices depend only on quad order, so they are written when the arrays
				// are sized; other frames only rewrite positions, colours and UVs.
				if(init)
				AddTriangles2();
				// Rows past the grid bottom can occur because endYTile is not clamped. They get
				// the fixed tile index 4 and no colour write.
				if(y < map.TileGridHeight)
				{
					if(colors != null)
					{
						// Flat mode gives all four corners the tile's own light. Smooth mode
						// passes the 3x3 neighbourhood so each corner can blend its neighbours.
						if(map.SmoothLighting == false)
						{
							AddColors(map.mapLighting[x,y]);
						}
						else
						{
							AddColors2(
								GetLighting(x-1,y-1),
								 GetLighting(x,y-1),
								 GetLighting(x+1,y-1),
								 GetLighting(x-1,y),
								 GetLighting(x,y),
								 GetLighting(x+1,y),
								 GetLighting(x-1,y+1),
								 GetLighting(x,y+1),
								 GetLighting(x+1,y+1));
						}
					}
					
					int tile = map.map[x,y,(int)Layer];
					AddUvs2(tile, TextureXOffset, TextureYOffset, TexturePaddingXOffset, TexturePaddingYOffset);
				}
				else
				{
					int tile = 4;
					AddUvs2(tile, TextureXOffset, TextureYOffset, TexturePaddingXOffset, TexturePaddingYOffset);
				}
				// The increment must come after every helper for this tile, because they all index
				// from the quad's first vertex.
				index+=4;
			}
		}
		
		// The arrays keep their length between frames, so the existing triangles stay valid
		// without being reassigned.
		mesh.vertices = vertices;
		mesh.colors = colors;
		mesh.uv = uvs;
		// Normals and bounds are computed only when the topology is set; bounds are not
		// refreshed when the clip offset moves the vertices.
		if(init)
		{
			init = false;
			mesh.triangles = triangles;
			mesh.RecalculateNormals();
			//recalculate bounds
			mesh.RecalculateBounds();
		}
    }	

	private void AddColors(Color aColor)
	{
		int i = index;
		colors[i++] = aColor;
		colors[i++] = aColor;
		colors[i++] = aColor;
		colors[i] = aColor;
	}

	/// <summary>
	/// Each corner chains Lerps from its diagonal neighbour, through its two edge neighbours, to
	/// the centre. With blend 0.5 the weights are centre 0.5, the last edge 0.25, and the first
	/// edge and diagonal 0.125 each.
	/// </summary>
	private void AddColors2(Color aColor1, Color aColor2, Color aColor3, 
	                       Color aColor4, Color aColor5, Color aColor6, 
	                       Color aColor7, Color aColor8, Color aColor9)
	{
		int i = index;
		
		float blend = map.blend;
		
		Color blended1 = Color.Lerp(aColor1, aColor2,blend);
		blended1 = Color.Lerp(blended1, aColor4, blend);
		blended1 = Color.Lerp(blended1, aColor5, blend);
		
		Color blended2 = Color.Lerp(aColor3, aColor2, blend);
		blended2 = Color.Lerp(blended2, aColor6, blend);
		blended2 = Color.Lerp(blended2, aColor5, blend);
		
		Color blended3 = Color.Lerp(aColor7, aColor8, blend);
		blended3 = Color.Lerp(blended3, aColor4, blend);
		blended3 = Color.Lerp(blended3, aColor5, blend);
		
		Color blended4 = Color.Lerp(aColor9, aColor8, blend);
		blended4 = Color.Lerp(blended4, aColor6, blend);
		blended4 = Color.Lerp(blended4, aColor5, blend);

		// The order matches AddVertices3's corners: bottom-left (row y+1, x-1), bottom-right,
		// top-right, then top-left (row y-1).
		colors[i++] = blended3;
		colors[i++] = blended4;
		colors[i++] = blended2;
		colors[i] = blended1;
	}

	/// <summary>
	/// Appends the same four corners as AddVertices3 to a collection instead of writing the cached
	/// array.
	/// </summary>
	private void AddVertices2(int tileWidth, int tileHeight, int x, int y, ICollection<Vector3> vertices) {
		vertices.Add (new Vector3 (x, y, 0));
		vertices.Add (new Vector3 (x + tileWidth, y, 0));
		vertices.Add (new Vector3 (x + tileWidth, y + tileHeight, 0));
		vertices.Add (new Vector3 (x, y + tileHeight, 0));
	}

	/// <summary>
	/// Writes the corners counter-clockwise from bottom-left: (x,y), (x+w,y), (x+w,y+h), (x,y+h).
	/// </summary>
	private void AddVertices3(int tileWidth, int tileHeight, int x, int y)
	{
		int i = index;
		vertices[i].x = x;
		vertices[i].y = y;
		vertices[i].z = 0;
		i++;

		vertices[i].x = x + tileWidth;
		vertices[i].y = y;
		vertices[i].z = 0;
		i++;

		vertices[i].x = x + tileWidth;
		vertices[i].y = y + tileHeight;
		vertices[i].z = 0;
		i++;

		vertices[i].x = x;
		vertices[i].y = y + tileHeight;
		vertices[i].z = 0;
	}

	/// <summary>
	/// Splits the quad along its 0–2 diagonal into triangles 2-1-0 and 0-3-2, both with the same
	/// winding.
	/// </summary>
	private void AddTriangles2() {
		int i = triIndex;

		triangles[i] = index+2;
		i++;
		triangles[i] = index+1;
		i++;
		triangles[i] = index;
		i++;
		triangles[i] = index;
		i++;
		triangles[i] = index+3;
		i++;
		triangles[i] = index+2;
		i++;		

		triIndex+=6;
	}
	
	/// <summary>
	/// This is the collection form of AddTriangles2. It returns the first vertex of the next quad.
	/// </summary>
	private int AddTriangles(int index, ICollection<int> triangles) {
		triangles.Add (index + 2);
		triangles.Add (index + 1);
		triangles.Add (index);
		triangles.Add (index);
		triangles.Add (index + 3);
		triangles.Add (index + 2);
		index += 4;
		return index;
	}
	
	private void AddNormals(ICollection<Vector3> normals) {
		normals.Add(Vector3.forward);
		normals.Add(Vector3.forward);
		normals.Add(Vector3.forward);
		normals.Add(Vector3.forward);
	}
	
	private void AddNormals2() {
	}

	private void AddUvs(int tile, float TextureXOffset, float TextureYOffset, float TexturePaddingXOffset, float TexturePaddingYOffset, ICollection<Vector2> uvs) {
		int tileXOffset = tile % (map.TextureWidth /map.TileTextureWidth);
		int tileYOffset = tile / (map.TextureWidth /map.TileTextureWidth);
		float a = (tileXOffset) * TextureXOffset;
		a += TexturePaddingXOffset;
		float b = (tileXOffset + 1) * TextureXOffset;
		b -= TexturePaddingXOffset;
		float c = tileYOffset * TextureYOffset;
		c += TexturePaddingYOffset;
		float d = (tileYOffset + 1) * TextureYOffset;
		d -= TexturePaddingYOffset;
		uvs.Add (new Vector2 (a, c));
		uvs.Add (new Vector2 (b, c));
		uvs.Add (new Vector2 (b, d));
		uvs.Add (new Vector2 (a, d));
	}

	/// <summary>
	/// The atlas column is tile % tilesPerRow and the row is tile / tilesPerRow, with tilesPerRow
	/// taken from the texture width. For 16 per row, tile 35 is column 3, row 2, and u runs from
	/// 3*0.0625 plus padding to 4*0.0625 minus padding. Row 0 sits at v = 0, the bottom of a Unity
	/// texture.
	/// </summary>
	private void AddUvs2(int tile, float TextureXOffset, float TextureYOffset, float TexturePaddingXOffset, float TexturePaddingYOffset) {
		int tileXOffset = tile % (map.TextureWidth /map.TileTextureWidth);
		int tileYOffset = tile / (map.TextureWidth /map.TileTextureWidth);
		float a = (tileXOffset) * TextureXOffset;
		a += TexturePaddingXOffset;
		float b = (tileXOffset + 1) * TextureXOffset;
		b -= TexturePaddingXOffset;
		float c = tileYOffset * TextureYOffset;
		c += TexturePaddingYOffset;
		float d = (tileYOffset + 1) * TextureYOffset;
		d -= TexturePaddingYOffset;

		int i = index;
		
		uvs[i].x = a;
		uvs[i].y = c;
		
		i++;
		uvs[i].x = b;
		uvs[i].y = c;
		
		i++;
		uvs[i].x = b;
		uvs[i].y = d;
		
		i++;
		uvs[i].x = a;
		uvs[i].y = d;		

	}
}
