// A plain stand-in for the game engine (not the engine itself): its value types, its mesh, animator and
// sprite components, which only hold what is set on them, and its UI and event types.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float aX, float aY)
		{
			x = aX;
			y = aY;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float aX, float aY, float aZ)
		{
			x = aX;
			y = aY;
			z = aZ;
		}

		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float aR, float aG, float aB, float aA = 1f)
		{
			r = aR;
			g = aG;
			b = aB;
			a = aA;
		}

		public static Color red { get { return new Color(1, 0, 0); } }
		public static Color green { get { return new Color(0, 1, 0); } }
		public static Color blue { get { return new Color(0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0); } }

		public static Color Lerp(Color aFrom, Color aTo, float aT)
		{
			return new Color(Mathf.Lerp(aFrom.r, aTo.r, aT), Mathf.Lerp(aFrom.g, aTo.g, aT), Mathf.Lerp(aFrom.b, aTo.b, aT), Mathf.Lerp(aFrom.a, aTo.a, aT));
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float aX, float aY, float aWidth, float aHeight)
		{
			x = aX;
			y = aY;
			width = aWidth;
			height = aHeight;
		}
	}

	public struct Quaternion
	{
		public static Quaternion identity { get { return new Quaternion(); } }
	}

	public static class Mathf
	{
		public static int Abs(int aValue)
		{
			return Math.Abs(aValue);
		}

		public static float Lerp(float aFrom, float aTo, float aT)
		{
			aT = Math.Clamp(aT, 0f, 1f);
			return aFrom + (aTo - aFrom) * aT;
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random();

		public static int Range(int aMin, int aMax)
		{
			return random.Next(aMin, aMax);
		}
	}

	public class Mesh
	{
		public Vector3[] vertices;
		public Color[] colors;
		public Vector2[] uv;
		public int[] triangles;

		public void Clear()
		{
			vertices = null;
			colors = null;
			uv = null;
			triangles = null;
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which computes normals from the mesh's triangles.
		/// </summary>
		public void RecalculateNormals()
		{
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which computes bounds from the vertices.
		/// </summary>
		public void RecalculateBounds()
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class MeshRenderer : Component
	{
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
	}

	public class Animator : Component
	{
		public string State;
		public float NormalizedTime;

		/// <summary>
		/// Only records the state and time here; nothing plays, unlike Unity.
		/// </summary>
		public void Play(string aState, int aLayer, float aNormalizedTime)
		{
			State = aState;
			NormalizedTime = aNormalizedTime;
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which advances the animator by the given time.
		/// </summary>
		public void Update(float aDeltaTime)
		{
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = string.Empty;
		private Color textColor = Color.black;

		// As in the engine, a destroyed text refuses a change of colour.
		public Color color
		{
			get { return textColor; }
			set
			{
				if (!this && !value.Equals(textColor))
				{
					throw new InvalidOperationException("The Text has been destroyed");
				}
				textColor = value;
			}
		}
	}

	public class Button : Component
	{
		public bool interactable = true;
		public Action onClick;
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}
}
