// Stands in for the Unity engine's Transform: the hierarchy, local and world placement, and Find by
// relative path (inactive children too; a path no child holds is made as a placeholder).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World = 0,
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get { return _parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform value, bool worldPositionStays)
		{
			if (ReferenceEquals(value, _parent))
				return;
			var pos = position;
			var rot = rotation;
			var scale = lossyScale;
			if (_parent != null)
				_parent.children.Remove(this);
			_parent = value;
			if (value != null)
				value.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = value != null ? value.lossyScale : new Vector3(1f, 1f, 1f);
				localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
		}

		static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.localToWorldMatrix.MultiplyPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.worldToLocalMatrix.MultiplyPoint(value); }
		}

		internal Quaternion rotation
		{
			get { return _parent == null ? localRotation : Quaternion.Multiply(_parent.rotation, localRotation); }
			set { localRotation = _parent == null ? value : Quaternion.Multiply(Quaternion.Inverse(_parent.rotation), value); }
		}

		internal Vector3 lossyScale
		{
			get
			{
				var s = localScale;
				for (var p = _parent; p != null; p = p._parent)
					s = new Vector3(s.x * p.localScale.x, s.y * p.localScale.y, s.z * p.localScale.z);
				return s;
			}
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				var local = Matrix4x4.TRS(localPosition, localRotation, localScale);
				return _parent == null ? local : Matrix4x4.Multiply(_parent.localToWorldMatrix, local);
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				var local = Matrix4x4.InverseTRS(localPosition, localRotation, localScale);
				return _parent == null ? local : Matrix4x4.Multiply(local, _parent.worldToLocalMatrix);
			}
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			// relativeTo is ignored, so the move is always along world axes, unlike Unity, where
			// Space.Self moves along the object's own rotated axes.
			position = position + translation;
		}

		// Turns the object's position and rotation by angle degrees about the axis through point.
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			var q = Quaternion.AngleAxis(angle, axis);
			position = point + Quaternion.Rotate(q, position - point);
			rotation = Quaternion.Multiply(q, rotation);
		}

		public Transform Find(string n)
		{
			var parts = n.Split('/');
			var t = this;
			int i = 0;
			for (; i < parts.Length; i++)
			{
				var next = t.children.Find(c => c.name == parts[i]);
				if (next == null)
					break;
				t = next;
			}
			// Unity's Find gives null for a path no child holds; here every name from the first
			// missing one on is made as a placeholder under the last child found.
			for (; i < parts.Length; i++)
				t = GameObject.Placeholder(parts[i], t).transform;
			return t;
		}
	}
}
